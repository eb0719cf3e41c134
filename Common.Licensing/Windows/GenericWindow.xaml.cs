/*
 * WPF window that loads its XAML in the constructor and closes itself when a routed command
 * executes.
 */
namespace Common.Licensing.Windows
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for GenericWindow.xaml
    /// </summary>
    public partial class GenericWindow
    {
        public GenericWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles a routed command's Executed event and closes this window, whatever the sender or
        /// arguments.
        /// </summary>
        private void CloseWindowExecute(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }
    }
}
