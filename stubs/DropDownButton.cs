// Stands in for Microsoft.Windows.Controls.DropDownButton of the WPF toolkit, which no registry here
// serves: a button that shows its DropDownContent in a popup below it while IsOpen. Only the
// members the client uses (DropDownContent, IsOpen) are here.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Microsoft.Windows.Controls
{
    public class DropDownButton : ToggleButton
    {
        public static readonly DependencyProperty DropDownContentProperty =
            DependencyProperty.Register("DropDownContent", typeof(object), typeof(DropDownButton));

        private readonly Popup _popup;

        public DropDownButton()
        {
            var content = new ContentPresenter();
            content.SetBinding(ContentPresenter.ContentProperty, new Binding("DropDownContent") { Source = this });
            _popup = new Popup { Child = content, PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false };
            _popup.SetBinding(Popup.IsOpenProperty, new Binding("IsChecked") { Source = this, Mode = BindingMode.TwoWay });
            // The popup is outside the visual tree, so the content takes the button's data context.
            _popup.SetBinding(FrameworkElement.DataContextProperty, new Binding("DataContext") { Source = this });
        }

        public object DropDownContent
        {
            get { return GetValue(DropDownContentProperty); }
            set { SetValue(DropDownContentProperty, value); }
        }

        public bool IsOpen
        {
            get { return IsChecked == true; }
            set { IsChecked = value; }
        }
    }
}
