/*
 * WPF user control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace Common.Licensing.Views
{
    public partial class CorruptedLicenseView : UserControl
    {
        public CorruptedLicenseView()
        {
            InitializeComponent();
        }
    }
}
