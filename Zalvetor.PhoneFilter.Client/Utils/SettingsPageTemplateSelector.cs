/*
 * Picks a settings page template named after the item's runtime type name plus Template, looked up
 * from the container's resources.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Zalvetor.PhoneFilter.Data;

namespace Zalvetor.PhoneFilter.Client.Utils
{
    public class SettingsPageTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item == null)
                return null;

            // For example, an item of type X uses the resource key XTemplate; a null item gets no
            // template.
            var typeName = item.GetType().Name;
            return GetTemplate(typeName + "Template", container);
        }

        private DataTemplate GetTemplate(String key, DependencyObject container)
        {
            FrameworkElement objContainer = (FrameworkElement)container;
            // The cast throws if the container isn't a FrameworkElement, and FindResource throws
            // if no resource with the key is found.
            return (DataTemplate)objContainer.FindResource(key);
        }
    }
}
