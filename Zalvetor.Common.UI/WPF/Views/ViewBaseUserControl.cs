/*
 * Abstract base for views: while loaded, each instance is registered with the IViewsInputManager
 * obtained from ServiceManager, and it exposes Tag and its MouseDown and MouseUp events through
 * IView. Subclasses supply the identity members and hit testing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zalvetor.Common.Interfaces;
using Zalvetor.Common.Services.Infrastructure;

namespace Zalvetor.Common.UI.WPF.Views
{
    /// <summary>
    /// Base user control that registers itself with the views input manager while loaded.
    /// </summary>
    public abstract class ViewBaseUserControl : UserControl, IView
    {
        public abstract string UniqueName { get; }

        /// <summary>
        /// Hides FrameworkElement.Name; code holding a FrameworkElement reference still reads the
        /// original property.
        /// </summary>
        public abstract new string Name { get; }

        public abstract IEnumerable<object> HitTest(Point pScreen);

        public ViewBaseUserControl()
        {
            // Passing true for handledEventsToo makes these handlers run even if another handler
            // marked Loaded or Unloaded as handled.
            this.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(OnLoaded), true);
            this.AddHandler(FrameworkElement.UnloadedEvent, new RoutedEventHandler(OnUnloaded), true);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Any failure to reach the manager or to register is swallowed, so loading the control
            // never fails because of it; a null manager just skips registration.
            try
            {
                IViewsInputManager inputManager = ServiceManager.Get<IViewsInputManager>();
                if (inputManager != null)
                {
                    inputManager.RegisterView(this);
                }
            }
            catch (Exception)
            {
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                IViewsInputManager inputManager = ServiceManager.Get<IViewsInputManager>();
                if (inputManager != null)
                {
                    inputManager.UnregisterView(this);
                }
            }
            catch (Exception)
            {
            }
        }

        object IView.Tag
        {
            get { return this.Tag; }
        }

        event MouseButtonEventHandler IView.MouseDown
        {
            add { this.MouseDown += value; }
            remove { this.MouseDown -= value; }
        }

        event MouseButtonEventHandler IView.MouseUp
        {
            add { this.MouseUp += value; }
            remove { this.MouseUp -= value; }
        }
    }
}
