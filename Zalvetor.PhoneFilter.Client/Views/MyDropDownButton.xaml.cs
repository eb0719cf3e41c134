using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Zalvetor.PhoneFilter.Client.Views
{
    /// <summary>
    /// A drop down button that closes its menu when a menu item is clicked
    /// </summary>
    public class MyDropDownButton : Microsoft.Windows.Controls.DropDownButton
    {
        protected override void OnInitialized(EventArgs e)
        {
            // Handlers are attached once here. Menu items added later, or nested submenu items,
            // will not close the drop-down.
            var menu = DropDownContent as Menu;

            if (menu != null)
            {
                foreach (MenuItem item in menu.Items.OfType<MenuItem>())
                    item.Click += OnClick;
            }

            base.OnInitialized(e);
        }

        private void OnClick(Object sender, RoutedEventArgs e)
        {
            IsOpen = false;
        }
    }
}
