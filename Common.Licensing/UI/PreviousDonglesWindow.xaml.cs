/*
 * Code-behind for the dongle history window: it loads the view model's text before setting it as
 * the data context, since that text raises no change notification, and closes on the close button.
 */
using System.Windows;

namespace Common.Licensing.UI
{
    /// <summary>
    /// Interaction logic for PreviousDonglesWindow.xaml
    /// </summary>
    public partial class PreviousDonglesWindow
    {
        public PreviousDonglesWindow()
        {
            InitializeComponent();

            PreviousDonglesVM viewModel = new PreviousDonglesVM();
            viewModel.LoadData();

            DataContext = viewModel;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
