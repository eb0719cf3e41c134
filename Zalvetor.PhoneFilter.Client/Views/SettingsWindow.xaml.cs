using System.Windows;

namespace Zalvetor.PhoneFilter.Client.Views
{
    /// <summary>
    /// The settings pages; MainVM sets the SettingsWindowVM as data context and closes the window
    /// when the view model asks.
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();
        }
    }
}
