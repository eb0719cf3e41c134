using System.Windows;
using System.Windows.Controls;
using Zalvetor.Common.Interfaces;
using Zalvetor.Common.Services.Infrastructure;

namespace Zalvetor.Common.UI.Services.DataTemplates
{
    public class DefaultTemplateSelector<T> : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // T is the first key and the item's runtime type is the second, so a null item has no
            // template.
            if (item == null)
                return null;
            return ServiceManager.Get<IDataTemplatesManager>().GetTemplate(typeof(T), item.GetType());
        }
    }
}
