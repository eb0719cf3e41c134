/*
 * Searches up the WPF visual tree from a child for the nearest ancestor of type TParent. The child
 * itself is never checked, and null is returned when the top is reached with no match.
 */
using System.Windows;
using System.Windows.Media;

namespace Zalvetor.Common.UI
{
    public static class Extensions
    {
        public static TParent TryFindParent<TParent>(this DependencyObject child) where TParent : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            while ((parentObject != null) && !(parentObject is TParent))
            {
                parentObject = VisualTreeHelper.GetParent(parentObject);
            }
            return parentObject as TParent;  //We've reached the end of the tree
        }
    }
}
