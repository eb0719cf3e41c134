using System.Windows;
using Zalvetor.PhoneFilter.Client.ViewModels;
using Zalvetor.PhoneFilter.Data;
using Zalvetor.PhoneFilter.Data.Matching;

namespace Zalvetor.PhoneFilter.Client
{
    /// <summary>
    /// The can't-find-phone report: with the current answers (from the matcher) or for a phone
    /// known only by its TAC. Closes once the report is saved.
    /// </summary>
    public partial class CantFindPhoneWindow : Window
    {
        public CantFindPhoneWindow(PhoneMatcher matcher)
            : this(new CantFindPhoneVM(matcher))
        {
        }

        public CantFindPhoneWindow(Phone phone)
            : this(new CantFindPhoneVM(phone))
        {
        }

        private CantFindPhoneWindow(CantFindPhoneVM vm)
        {
            InitializeComponent();
            vm.Close += (s, e) => Close();
            DataContext = vm;
        }
    }
}
