/*
 * Routes keyboard and mouse input from registered views to subscribers and keeps track of which
 * view is active. RegisterView attaches WPF class handlers once per view type. Each handler
 * forwards its event only when the sender is a registered view, and the mouse-down handler first
 * makes that view active and publishes ActiveViewChangedEvent. The registered-view set, the active
 * view and the default view are shared by registration, unregistration and the handlers. An
 * Unloaded event on a view unregisters it.
 */
using Zalvetor.Common.Interfaces;
using Zalvetor.Common.UI.Utils;
using System;
using System.Linq;
using System.Windows;

using System.Windows.Input;



namespace Zalvetor.Common.UI.Services.ViewsInput 
{
    class ViewsInputsManager : IViewsInputManager
    {
        /// <summary>
        /// Views whose events get forwarded; a class handler fires for every instance of its type,
        /// so this set is what filters instances.
        /// </summary>
        readonly System.Collections.Generic.HashSet<IView> _Views = new System.Collections.Generic.HashSet<IView>();
        /// <summary>
        /// View types that already have class handlers; each RegisterClassHandler call adds another
        /// handler, so registering a type twice would forward every event twice.
        /// </summary>
        readonly System.Collections.Generic.HashSet<Type> _RegisteredViewTypes = new System.Collections.Generic.HashSet<Type>();
        /// <summary>
        /// _ActiveView is set only by a mouse down on a registered view; _DefaultActiveView is the
        /// most recently registered view and stands in while no view has been clicked.
        /// </summary>
        IView _ActiveView;
        IView _DefaultActiveView;
        
        /// <summary>
        /// Each backing delegate starts as an empty delegate, so the handlers invoke it without a
        /// null check, even when no subscriber was ever added or all have been removed.
        /// </summary>
        MouseButtonEventHandler _ViewMouseDown = delegate { };
        MouseEventHandler _ViewMouseEnter = delegate { };
        MouseEventHandler _ViewMouseLeave = delegate { };
        MouseButtonEventHandler _ViewMouseLeftButtonDown = delegate { };
        MouseButtonEventHandler _ViewMouseLeftButtonUp = delegate { };
        MouseEventHandler _ViewMouseMove = delegate { };
        MouseButtonEventHandler _ViewMouseRightButtonDown = delegate { };
        MouseButtonEventHandler _ViewMouseRightButtonUp = delegate { };
        MouseButtonEventHandler _ViewMouseUp = delegate { };
        MouseWheelEventHandler _ViewMouseWheel = delegate { };
        KeyEventHandler _ViewKeyDown = delegate { };
        KeyEventHandler _ViewKeyUp = delegate { };


        #region IViewsInputManager Members

        public void RegisterView(IView view)
        {
            // Registering the same view again is a no-op and leaves the default view unchanged.
            if (_Views.Contains(view))
                return;

            _Views.Add(view);
            var oldDefaultActiveView = _DefaultActiveView;
            // The newest view always becomes the default, replacing the previous one.
            _DefaultActiveView = view;
            var viewType = view.GetType();

            // HashSet.Add returns false for a type seen before, so a second view of the same type
            // reuses the handlers already attached.
            if (_RegisteredViewTypes.Add(viewType))
            {
                // The true argument makes the handler run even for events already marked Handled
                // by the view or its children.
                EventManager.RegisterClassHandler(viewType, UIElement.KeyDownEvent, new KeyEventHandler(View_KeyDown), true);
                EventManager.RegisterClassHandler(viewType, UIElement.KeyUpEvent, new KeyEventHandler(View_KeyUp), true);

                EventManager.RegisterClassHandler(viewType, UIElement.MouseDownEvent, new MouseButtonEventHandler(View_MouseDown), true);

                EventManager.RegisterClassHandler(viewType, UIElement.MouseEnterEvent, new MouseEventHandler(View_MouseEnter), true);
                EventManager.RegisterClassHandler(viewType, UIElement.MouseLeaveEvent, new MouseEventHandler(View_MouseLeave), true);

                EventManager.RegisterClassHandler(viewType, UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(View_MouseLeftButtonDown), true);
                EventManager.RegisterClassHandler(viewType, UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(View_MouseLeftButtonUp), true);

                EventManager.RegisterClassHandler(viewType, UIElement.MouseMoveEvent, new MouseEventHandler(View_MouseMove), true);

                EventManager.RegisterClassHandler(viewType, UIElement.MouseRightButtonDownEvent, new MouseButtonEventHandler(View_MouseRightButtonDown), true);
                EventManager.RegisterClassHandler(viewType, UIElement.MouseRightButtonUpEvent, new MouseButtonEventHandler(View_MouseRightButtonUp), true);

                EventManager.RegisterClassHandler(viewType, UIElement.MouseUpEvent, new MouseButtonEventHandler(View_MouseUp), true);

                EventManager.RegisterClassHandler(viewType, UIElement.MouseWheelEvent, new MouseWheelEventHandler(View_MouseWheel), true);

                // Unloaded ends a view's registration through View_Unloaded.
                EventManager.RegisterClassHandler(viewType, FrameworkElement.UnloadedEvent, new RoutedEventHandler(View_Unloaded), true);
            }


            // While no view has been clicked, ActiveView falls back to the default view, which
            // just changed, so the change is published with the previous default as the old view;
            // for the first registration that old view is null.
            if (_ActiveView is null)
                InfraEvents.ActiveViewChangedEvent.Publish(new ActiveViewChangedEventDescription(view, oldDefaultActiveView));
        }

        public void UnregisterView(IView view)
        {
            // Unregistering a view that is not in the set changes nothing: Remove returns false
            // and neither view field matches.
            _Views.Remove(view);
            if (_DefaultActiveView == view)
                _DefaultActiveView = _Views.FirstOrDefault();
            // Clearing the active view makes ActiveView fall back to the default again; no
            // ActiveViewChangedEvent is published here.
            if (_ActiveView == view)
                _ActiveView = null;
        }

        /// <summary>
        /// The clicked view wins; otherwise the newest registered view. With no views registered it
        /// returns null.
        /// </summary>
        public IView ActiveView { get { return _ActiveView ?? _DefaultActiveView; } }




        /// <summary>
        /// Subscriptions go straight into the backing delegates, which the handlers below invoke
        /// after checking the sender.
        /// </summary>
        public event MouseButtonEventHandler ViewMouseDown { add { _ViewMouseDown += value; } remove { _ViewMouseDown -= value; } }
        public event MouseEventHandler ViewMouseEnter { add { _ViewMouseEnter += value; } remove { _ViewMouseEnter -= value; } }
        public event MouseEventHandler ViewMouseLeave { add { _ViewMouseLeave += value; } remove { _ViewMouseLeave -= value; } }
        public event MouseButtonEventHandler ViewMouseLeftButtonDown { add { _ViewMouseLeftButtonDown += value; } remove { _ViewMouseLeftButtonDown -= value; } }
        public event MouseButtonEventHandler ViewMouseLeftButtonUp { add { _ViewMouseLeftButtonUp += value; } remove { _ViewMouseLeftButtonUp -= value; } }
        public event MouseEventHandler ViewMouseMove { add { _ViewMouseMove += value; } remove { _ViewMouseMove -= value; } }
        public event MouseButtonEventHandler ViewMouseRightButtonDown { add { _ViewMouseRightButtonDown += value; } remove { _ViewMouseRightButtonDown -= value; } }
        public event MouseButtonEventHandler ViewMouseRightButtonUp { add { _ViewMouseRightButtonUp += value; } remove { _ViewMouseRightButtonUp -= value; } }
        public event MouseButtonEventHandler ViewMouseUp { add { _ViewMouseUp += value; } remove { _ViewMouseUp -= value; } }
        public event MouseWheelEventHandler ViewMouseWheel { add { _ViewMouseWheel += value; } remove { _ViewMouseWheel -= value; } }
        public event KeyEventHandler ViewKeyDown { add { _ViewKeyDown += value; } remove { _ViewKeyDown -= value; } }
        public event KeyEventHandler ViewKeyUp { add { _ViewKeyUp += value; } remove { _ViewKeyUp -= value; } }



        #endregion

        void View_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // An instance whose type has handlers but which was never registered, or has been
            // unregistered, is not in the set, so its events are dropped.
            if (_Views.Contains(sender as IView))
                _ViewMouseWheel(sender, e);
        }
        void View_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_Views.Contains(sender as IView))
                _ViewMouseUp(sender, e);
        }

        void View_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_Views.Contains(sender as IView))
                _ViewMouseRightButtonUp(sender, e);
        }

        void View_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_Views.Contains(sender as IView))
                _ViewMouseRightButtonDown(sender, e);
        }

        void View_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_Views.Contains(sender as IView))
                _ViewMouseMove(sender, e);
        }

        void View_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_Views.Contains(sender as IView))
                _ViewMouseLeftButtonUp(sender, e);
        }

        void View_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_Views.Contains(sender as IView))
                _ViewMouseLeftButtonDown(sender, e);
        }

        void View_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_Views.Contains(sender as IView))
                _ViewMouseLeave(sender, e);
        }

        void View_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_Views.Contains(sender as IView))
                _ViewMouseEnter(sender, e);
        }

        void View_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_Views.Contains(sender as IView))
            {
                // Any mouse button makes the clicked view active before subscribers run, so they
                // already see it as ActiveView. A change of active view is published first.
                var oldActiveView = ActiveView;
                _ActiveView = sender as IView;
                // Example: with A active, a click on B publishes (B, A) and then calls
                // subscribers. With nothing clicked yet and B the default, clicking B finds
                // ActiveView already B, so it only pins _ActiveView to B and publishes nothing.
                if (oldActiveView != _ActiveView)
                    InfraEvents.ActiveViewChangedEvent.Publish(new ActiveViewChangedEventDescription(_ActiveView, oldActiveView));
                _ViewMouseDown(sender, e);
            }
        }

        void View_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (_Views.Contains(sender as IView))
                _ViewKeyUp(sender, e);
        }

        void View_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (_Views.Contains(sender as IView))
                _ViewKeyDown(sender, e);
        }

        /// <summary>
        /// Unloaded is raised per instance, so only the unloaded view is removed and other views of
        /// its type stay registered.
        /// </summary>
        public void View_Unloaded(object sender, RoutedEventArgs e)
        {
            UnregisterView(sender as IView);
        }
    }
}
