/*
 * An attached property that scrolls a control's ScrollViewer to the top each time the property's
 * value changes, so binding it to changing content restarts scrolling at the top. The viewer is
 * found through GetScrollViewer and cached per control.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using Zalvetor.Common.UI.WPF.Helpers;
using System.Windows;

namespace Zalvetor.PhoneFilter.Client.Utils
{
    public class ScrollToTopOnPropertyChanged : DependencyObject
    {
        /// <summary>
        /// The callback runs on every value change, including the first change away from the null
        /// default.
        /// </summary>
        public static readonly DependencyProperty BindingProperty = DependencyProperty.RegisterAttached
            (
            "Binding", typeof(object), typeof(ScrollToTopOnPropertyChanged),
                new UIPropertyMetadata(null, OnBindingPropertyChangedCallback)
            );

        /// <summary>
        /// Found viewers are cached per control, so the visual tree is searched once per control.
        /// The cache holds its controls weakly, so closed views can be collected.
        /// </summary>
        private static readonly ConditionalWeakTable<Control, ScrollViewer> _controlToScrollViewer = new ConditionalWeakTable<Control, ScrollViewer>();

        public static object GetBinding(Control obj)
        {
            return obj.GetValue(BindingProperty);
        }

        public static void SetBinding(Control obj, object value)
        {
            obj.SetValue(BindingProperty, value);
        }

        private static void OnBindingPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (Control)d;

            ScrollViewer scrollViewer;
            // When no viewer is found, nothing is cached, so the search repeats on the next
            // change.
            if (!_controlToScrollViewer.TryGetValue(control, out scrollViewer))
            {
                scrollViewer = control.GetScrollViewer();
                if (scrollViewer == null)
                    return;
                _controlToScrollViewer.Add(control, scrollViewer);
            }

            // Runs on every change, whether or not the viewer was already at the top.
            scrollViewer.ScrollToTop();
        }
    }
}
