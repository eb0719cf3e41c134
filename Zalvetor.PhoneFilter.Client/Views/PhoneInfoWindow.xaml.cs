using System.Windows;
using Zalvetor.PhoneFilter.Client.Utils.PhoneSupport;
using Zalvetor.PhoneFilter.Client.ViewModels;
using Zalvetor.PhoneFilter.Data;
using Zalvetor.PhoneFilter.Data.Definition;

namespace Zalvetor.PhoneFilter.Client.Views
{
    /// <summary>
    /// A phone's details: its capabilities and its answers, with print and report buttons.
    /// </summary>
    public partial class PhoneInfoWindow : Window
    {
        public PhoneInfoWindow(Phone phone, QuestionContainer container, SupportContainer supportContainer)
        {
            InitializeComponent();
            DataContext = new PhoneInfoVM(phone, container, supportContainer);
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
