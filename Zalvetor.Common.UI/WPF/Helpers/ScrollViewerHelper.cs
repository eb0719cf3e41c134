using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zalvetor.Common.UI.WPF.Helpers
{
    public static class ScrollViewerHelper
    {
        /// <summary>
        /// The element itself when it is a ScrollViewer, else the first ScrollViewer in its visual
        /// tree, depth first; null when there is none (as before the template is applied).
        /// </summary>
        public static ScrollViewer GetScrollViewer(this DependencyObject element)
        {
            var scrollViewer = element as ScrollViewer;
            if (scrollViewer != null)
                return scrollViewer;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                scrollViewer = GetScrollViewer(VisualTreeHelper.GetChild(element, i));
                if (scrollViewer != null)
                    return scrollViewer;
            }
            return null;
        }
    }
}
