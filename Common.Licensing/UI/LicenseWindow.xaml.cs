/*
 * Code-behind for the license window: it limits the height on small screens, binds a new LicenseVM
 * as its data context, and handles the close, support and sales buttons by closing the window or
 * opening web pages with the default handler.
 */
using System.Diagnostics;
using System.Windows;

namespace Common.Licensing.UI
{
    /// <summary>
    /// Interaction logic for LicenseWindow.xaml
    /// </summary>
    public partial class LicenseWindow
    {
        public LicenseWindow()
        {
            InitializeComponent();

            // On primary screens 480 units high or less, automatic sizing is turned off and the
            // height is fixed at 420 so the window fits.
            if (SystemParameters.PrimaryScreenHeight <= 480)
            {
                SizeToContent = SizeToContent.Manual;
                Height = 420;
            }

            DataContext = new LicenseVM();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SupportButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.vendor.example/mobile-forensics/support");
        }

        private void SalesButton_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("http://www.vendor.example/forensic-sales-inquiry");
        }
    }
}
