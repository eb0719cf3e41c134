using System.Windows;

namespace Zalvetor.PhoneFilter.Client
{
    /// <summary>
    /// The main window; its data context is the MainVM that App creates.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
