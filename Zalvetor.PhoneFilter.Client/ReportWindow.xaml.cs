using System.Windows;
using Zalvetor.PhoneFilter.Client.ViewModels;
using Zalvetor.PhoneFilter.Data;

namespace Zalvetor.PhoneFilter.Client
{
    /// <summary>
    /// A report about a phone (an error in its details); closes once the report is saved.
    /// </summary>
    public partial class ReportWindow : Window
    {
        public ReportWindow(Phone phone, ReportVM.ReportType type)
        {
            InitializeComponent();
            var vm = new ReportVM(phone, type);
            vm.Close += (s, e) => Close();
            DataContext = vm;
        }
    }
}
