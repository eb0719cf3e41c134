/*
 * Code-behind for the deactivation dialog: it binds a new SoftLicenseDeactivationVM as its data
 * context and closes on the close/cancel button, whose label the view model changes after a
 * successful deactivation.
 */
using System.Windows;
using System.Windows.Threading;

namespace Common.Licensing.UI
{
    /// <summary>
    /// Interaction logic for SoftLicenseDeactivationWindow.xaml
    /// </summary>
    public partial class SoftLicenseDeactivationWindow
    {
        public SoftLicenseDeactivationWindow()
        {
            InitializeComponent();
            SoftLicenseDeactivationVM viewModel = new SoftLicenseDeactivationVM();
            DataContext = viewModel;
        }

        private void CloseCancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
