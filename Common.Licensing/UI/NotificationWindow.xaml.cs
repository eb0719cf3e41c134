/*
 * Code-behind for the notification dialog. It limits the window height on small screens and turns
 * the close action into a dialog result.
 */
using System.Windows;
using System.Windows.Input;
using Zalvetor.Common.Services.Infrastructure.Enums;
using Common.Licensing.UI.VM;
using Zalvetor.Common.Utils.WPF.Commands;
using Common.Licensing.Notification;
using Common.Licensing.License;
using Zalvetor.Common.Services;

namespace Common.Licensing.UI
{
    /// <summary>
    /// Interaction logic for NotificationWindow.xaml
    /// </summary>
    public partial class NotificationWindow : Window
    {
        public NotificationWindow()
        {
            InitializeComponent();
            // On primary screens 480 units tall or less, content sizing is switched off and the
            // height is fixed at 420.
            if (SystemParameters.PrimaryScreenHeight <= 480) 
            {
                SizeToContent = System.Windows.SizeToContent.Manual;
                Height = 420;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            ExecutedRoutedEventArgs executedEvt = e as ExecutedRoutedEventArgs;
            if (executedEvt != null)
            {
                // When invoked as a command, a bool parameter such as true becomes the
                // DialogResult. Any other parameter, or a plain click, gives false.
                DialogResult = executedEvt.Parameter is bool ? (bool)executedEvt.Parameter : false;
            }
            else
            {
                DialogResult = false;
            }
        }
    }
}
