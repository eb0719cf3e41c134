/*
 * Code-behind that builds the window and sets a NetDongleConfigurationViewModel as its data
 * context, passing a callback that closes this window.
 */
using System.Windows;

namespace Common.Licensing.UI
{
    /// <summary>
    /// Interaction logic for NetDongleConfigurationWindow.xaml
    /// </summary>
    public partial class NetDongleConfigurationWindow : Window
    {
        public NetDongleConfigurationWindow()
        {
            InitializeComponent();
            DataContext = new NetDongleConfigurationViewModel(() => this.Close());
        }
    }
}
