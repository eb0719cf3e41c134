using System.Windows;
using System.Windows.Controls;

namespace Zalvetor.PhoneFilter.Client.Views
{
    /// <summary>
    /// Interaction logic for PrintPhoneInfoView.xaml
    /// </summary>
    public partial class PrintPhoneInfoView
        : Window
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintPhoneInfoView"/> class.
        /// </summary>
        public PrintPhoneInfoView()
        {
            // Loads the XAML markup; the DocumentReader and Document fields stay null until this
            // call runs.
            InitializeComponent();
        }

        #endregion Public Constructors
    }
}
