/*
 * Base view model for a tree node that also listens to mouse events of the TreeViewItem it is
 * bound to. Setting the attached IsConnectVM property on a TreeViewItem to true finds the item's
 * DataContext model and subscribes it through one weak event manager per mouse event name; setting
 * it to false removes those listeners. Each delivered event arrives in ReceiveWeakEvent, which
 * drops events that came from a nested TreeViewItem and dispatches the rest by name to virtual
 * handlers that do nothing unless overridden. The model also carries bindable state, arbitrary
 * Data, and a parent and children hierarchy maintained by AddChild and RemoveChild.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Zalvetor.Common.Interfaces;

namespace Zalvetor.Common.UI.WPF.Views.TreeView
{
    public abstract class TreeViewItemModelBase : DependencyObject
        , IViewModel, IWeakEventListener
    {
        #region Tag
        /// <summary>
        /// Free slot for caller data, null by default; as a dependency property it can be bound or
        /// styled.
        /// </summary>
        public static readonly DependencyProperty TagProperty =
            DependencyProperty.Register("Tag", typeof(object), typeof(TreeViewItemModelBase),
            new UIPropertyMetadata(null));
        public object Tag
        {
            get { return GetValue(TagProperty); }
            set { SetValue(TagProperty, value); }
        }
        #endregion

        #region Subscribe/Unsubscribe TreeViewItem

        #region Static Events PropertyChanged Methods

        /// <summary>
        /// Attached to a TreeViewItem; WPF calls the change callback only when the value actually
        /// changes, so setting true twice does not subscribe twice, and with the default of false
        /// nothing is connected until it is set true.
        /// </summary>
        public static readonly DependencyProperty IsConnectVMProperty =
            DependencyProperty.RegisterAttached("IsConnectVM", typeof(Boolean), typeof(TreeViewItemModelBase),
            new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnConnectDisconnect)));
        public static bool GetIsConnectVM(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsConnectVMProperty);
        }
        public static void SetIsConnectVM(DependencyObject obj, bool value)
        {
            obj.SetValue(IsConnectVMProperty, value);
        }
        /// <summary>
        /// A new value of true connects the item's model and false disconnects it; the element is
        /// treated as a TreeViewItem.
        /// </summary>
        private static void OnConnectDisconnect(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool bIsConnect = (bool)e.NewValue;
            if (bIsConnect)
            {
                SubscribeRelevantVM(d as System.Windows.Controls.TreeViewItem);
            }
            else
            {
                UnsubscribeRelevantVM(d as System.Windows.Controls.TreeViewItem);
            }
        }

        private static void SubscribeRelevantVM(System.Windows.Controls.TreeViewItem treeViewItem)
        {
            // The model is the item's DataContext at the moment of connecting; items whose
            // DataContext is not a TreeViewItemModelBase are ignored.
            TreeViewItemModelBase vm = treeViewItem.DataContext as TreeViewItemModelBase;
            if (vm == null)
                return;

            vm.Subscribe(treeViewItem);
        }
        private static void UnsubscribeRelevantVM(System.Windows.Controls.TreeViewItem treeViewItem)
        {
            // DataContext is read again here, so the model that subscribed is reached only if the
            // DataContext has not changed since connecting.
            TreeViewItemModelBase vm = treeViewItem.DataContext as TreeViewItemModelBase;
            if (vm == null)
                return;

            vm.Unsubscribe(treeViewItem);
        }
        #endregion

        #region IsEnabled
        /// <summary>
        /// Defaults: IsEnabled starts true, IsExpanded and IsSelected below start false and
        /// Visibility starts Visible; as dependency properties, their changes notify bindings.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool), typeof(TreeViewItemModelBase),
            new UIPropertyMetadata(true));
        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }
        #endregion

        #region IsExpanded
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(TreeViewItemModelBase),
                new UIPropertyMetadata(false));
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }
        #endregion

        #region IsSelected

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(TreeViewItemModelBase),
                new UIPropertyMetadata(false));
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
        #endregion

        #region Visibility
        public static readonly DependencyProperty VisibilityProperty =
            DependencyProperty.Register("Visibility", typeof(Visibility), typeof(TreeViewItemModelBase),
                new UIPropertyMetadata(Visibility.Visible));
        public Visibility Visibility
        {
            get { return (Visibility)GetValue(VisibilityProperty); }
            set { SetValue(VisibilityProperty, value); }
        }  
        #endregion
        #endregion

        #region Children
        /// <summary>
        /// Protected so subclasses can fill it directly, but items added that way skip AddChild and
        /// keep whatever Parent they had.
        /// </summary>
        protected ObservableCollection<TreeViewItemModelBase> _Children = new ObservableCollection<TreeViewItemModelBase>();
        public ObservableCollection<TreeViewItemModelBase> Children
        {
            get { return _Children; }
        }
        #endregion

        private TreeViewItemModelBase _parentModel;
        /// <summary>
        /// Set by AddChild and RemoveChild; null for a root or a detached node.
        /// </summary>
        public TreeViewItemModelBase Parent
        {
            get { return _parentModel; }
            internal set { _parentModel = value; }
        }

        /// <summary>
        /// Insert accepts idx from 0 to Count inclusive, so with three children idx 3 appends and
        /// idx 4 throws ArgumentOutOfRangeException before Parent is touched. Parent is assigned
        /// after the insert, so Children's CollectionChanged handlers still see the old Parent.
        /// </summary>
        public void AddChild(TreeViewItemModelBase childModel, int idx)
        {
            _Children.Insert(idx,childModel);
            childModel.Parent = this;
        }

        public bool RemoveChild(TreeViewItemModelBase childModel)
        {
            // Parent is cleared first, so it ends up null even when Remove returns false because
            // the model was not a child; with a duplicate entry only the first occurrence is
            // removed.
            childModel.Parent = null;
            return _Children.Remove(childModel);
        }

        #region Data

        protected object _Data;
        /// <summary>
        /// Virtual so subclasses can add behavior; the base stores the value in a plain field
        /// without change notification.
        /// </summary>
        public virtual object Data
        {
            get { return _Data; }
            set { _Data = value; }
        }
        #endregion

        #region Unsubscribe
        /// <summary>
        /// Be sure to unsubscribe to everything when the view closes! Otherwise you will have memory leaks and potential bugs, since
        /// the event listeners might still get called even if the view was already closed.
        /// </summary>
        private void Unsubscribe(System.Windows.Controls.TreeViewItem TreeViewItem)
        {
            // Removes this model from every manager created by Subscribe, then empties the list so
            // a later Subscribe starts from nothing.
            foreach (IWeakEventsManager _EventsManager in _EventsManagers)
            {
                _EventsManager.RemoveListener(TreeViewItem, this);
            }
            _EventsManagers.Clear();
        }
        #endregion

        #region Subscribe

        private void Subscribe(System.Windows.Controls.TreeViewItem TreeViewItem)
        {
            // For each event that we want to listen to on the view, create an instance of the relevant WeakEvent Manager, which 
            // attaches a listener to the view and register THIS object to get notified.
            IWeakEventsManager _EventsManager;
            // Each entry gets its own manager instance, because a manager is bound to a single
            // event name through its constructor; with the 18 names registered below, one item
            // gets 18 managers.
            foreach (var kv in s_EventNameToEventManager)
            {
                // CreateInstance passes the event name to the manager's constructor that takes a
                // string, so every mapped type needs such a constructor and must implement
                // IWeakEventsManager.
                _EventsManager = Activator.CreateInstance(kv.Value, kv.Key) as IWeakEventsManager;
                _EventsManager.AddListener(TreeViewItem, this);
                _EventsManagers.Add(_EventsManager);
            }
        }

        #endregion

        #region EventsManagers
        /// <summary>
        /// Maps the event name to an IWeakEventsManager.
        /// </summary>
        private static Dictionary<string, Type> s_EventNameToEventManager = new Dictionary<string, Type>();
        /// <summary>
        /// List of IWeakEventsManagers, solely for unsubscribing.
        /// </summary>
        private List<IWeakEventsManager> _EventsManagers = new List<IWeakEventsManager>();
        #endregion

        /// <summary>
        /// Keys must be the exact public CLR event names on the TreeViewItem, since the managers
        /// look the event up by reflection and skip names they cannot find. Events using
        /// MouseEventHandler map to MouseEventsManager and those using MouseButtonEventHandler to
        /// MouseButtonEventsManager; a mismatch makes AddEventHandler throw. A new name also needs
        /// a case in ReceiveWeakEvent, or its events are received but ignored.
        /// </summary>
        static TreeViewItemModelBase()
        {
            s_EventNameToEventManager.Add("MouseDoubleClick", typeof(MouseButtonEventsManager));
            s_EventNameToEventManager.Add("MouseDown", typeof(MouseButtonEventsManager));
            s_EventNameToEventManager.Add("MouseEnter", typeof(MouseEventsManager));
            s_EventNameToEventManager.Add("MouseLeave", typeof(MouseEventsManager));
            s_EventNameToEventManager.Add("MouseLeftButtonDown", typeof(MouseButtonEventsManager));
            s_EventNameToEventManager.Add("MouseLeftButtonUp", typeof(MouseButtonEventsManager));
            s_EventNameToEventManager.Add("MouseMove", typeof(MouseEventsManager));
            s_EventNameToEventManager.Add("MouseRightButtonDown", typeof(MouseButtonEventsManager));
            s_EventNameToEventManager.Add("MouseRightButtonUp", typeof(MouseButtonEventsManager));
            s_EventNameToEventManager.Add("MouseUp", typeof(MouseButtonEventsManager));
            s_EventNameToEventManager.Add("PreviewMouseDoubleClick", typeof(MouseButtonEventsManager));
            s_EventNameToEventManager.Add("PreviewMouseDown", typeof(MouseButtonEventsManager));
            s_EventNameToEventManager.Add("PreviewMouseLeftButtonDown", typeof(MouseButtonEventsManager));
            s_EventNameToEventManager.Add("PreviewMouseLeftButtonUp", typeof(MouseButtonEventsManager));
            s_EventNameToEventManager.Add("PreviewMouseMove", typeof(MouseEventsManager));
            s_EventNameToEventManager.Add("PreviewMouseRightButtonDown", typeof(MouseButtonEventsManager));
            s_EventNameToEventManager.Add("PreviewMouseRightButtonUp", typeof(MouseButtonEventsManager));
            s_EventNameToEventManager.Add("PreviewMouseUp", typeof(MouseButtonEventsManager));
        }

        /// <summary>
        /// Only subclasses construct models; DefaultTreeViewItemModel below is the ready-made one.
        /// </summary>
        protected TreeViewItemModelBase()
        {
        }

        /// <summary>
        /// Each handler below is a no-op hook called from ReceiveWeakEvent for the event of the
        /// same name; override the ones a node needs.
        /// </summary>
        protected virtual void TreeViewItem_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {

        }

        protected virtual void TreeViewItem_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        protected virtual void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        protected virtual void TreeViewItem_PreviewMouseMove(object sender, MouseEventArgs e)
        {

        }

        protected virtual void TreeViewItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        protected virtual void TreeViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        protected virtual void TreeViewItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        protected virtual void TreeViewItem_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        protected virtual void TreeViewItem_MouseUp(object sender, MouseButtonEventArgs e)
        {

        }

        protected virtual void TreeViewItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        protected virtual void TreeViewItem_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// The move, enter and leave handlers get MouseEventArgs, since those events carry no
        /// button information; the rest get MouseButtonEventArgs.
        /// </summary>
        protected virtual void TreeViewItem_MouseMove(object sender, MouseEventArgs e)
        {

        }

        protected virtual void TreeViewItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        protected virtual void TreeViewItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        protected virtual void TreeViewItem_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        protected virtual void TreeViewItem_MouseEnter(object sender, MouseEventArgs e)
        {

        }

        protected virtual void TreeViewItem_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        protected virtual void TreeViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

        }

        #region IWeakEventListener Members

        /// <summary>
        /// The args arrive from the two mouse managers as wrappers holding the event name and the
        /// original routed event arguments, which is why both casts succeed for events from those
        /// managers.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs args)
        {
            ICustomMouseEventArgs mouseEventArgs = (ICustomMouseEventArgs)args;
            RoutedEventArgs routedEventArgs = (RoutedEventArgs)mouseEventArgs.Args;

            var parentOfSource = routedEventArgs.OriginalSource as DependencyObject;
            var target = sender as DependencyObject;
            // Bubbling and tunneling events pass through every TreeViewItem on their route, so an
            // ancestor's model would otherwise react to input on its descendants. When
            // TryFindParent yields a TreeViewItem from the original source that differs from the
            // sender, the event belongs to a nested item and is skipped. Example: a click inside a
            // grandchild reaches the root item's handler with the root as sender; if TryFindParent
            // yields the grandchild, the root model ignores it.
            var parentTreeViewItem = parentOfSource.TryFindParent<System.Windows.Controls.TreeViewItem>();

            //Do not accept mouse click on Child TreeViewItem
            if (parentTreeViewItem != null && target != null && parentTreeViewItem != target)
                return true;

            // Each name casts Args to the type its manager wraps: button events to
            // MouseButtonEventArgs, enter, leave and the move events to MouseEventArgs. An
            // unlisted name falls through without a call.
            switch (mouseEventArgs.EventName)
            {
                case "MouseDoubleClick":
                    TreeViewItem_MouseDoubleClick(sender, (MouseButtonEventArgs)mouseEventArgs.Args);
                    break;
                case "MouseDown":
                    TreeViewItem_MouseDown(sender, (MouseButtonEventArgs)mouseEventArgs.Args);
                    break;
                case "MouseEnter":
                    TreeViewItem_MouseEnter(sender, (MouseEventArgs)mouseEventArgs.Args);
                    break;
                case "MouseLeave":
                    TreeViewItem_MouseLeave(sender, (MouseEventArgs)mouseEventArgs.Args);
                    break;
                case "MouseLeftButtonDown":
                    TreeViewItem_MouseLeftButtonDown(sender, (MouseButtonEventArgs)mouseEventArgs.Args);
                    break;
                case "MouseLeftButtonUp":
                    TreeViewItem_MouseLeftButtonUp(sender, (MouseButtonEventArgs)mouseEventArgs.Args);
                    break;
                case "MouseMove":
                    TreeViewItem_MouseMove(sender, (MouseEventArgs)mouseEventArgs.Args);
                    break;
                case "MouseRightButtonDown":
                    TreeViewItem_MouseRightButtonDown(sender, (MouseButtonEventArgs)mouseEventArgs.Args);
                    break;
                case "MouseRightButtonUp":
                    TreeViewItem_MouseRightButtonUp(sender, (MouseButtonEventArgs)mouseEventArgs.Args);
                    break;
                case "MouseUp":
                    TreeViewItem_MouseUp(sender, (MouseButtonEventArgs)mouseEventArgs.Args);
                    break;
                case "PreviewMouseDoubleClick":
                    TreeViewItem_PreviewMouseDoubleClick(sender, (MouseButtonEventArgs)mouseEventArgs.Args);
                    break;
                case "PreviewMouseDown":
                    TreeViewItem_PreviewMouseDown(sender, (MouseButtonEventArgs)mouseEventArgs.Args);
                    break;
                case "PreviewMouseLeftButtonDown":
                    TreeViewItem_PreviewMouseLeftButtonDown(sender, (MouseButtonEventArgs)mouseEventArgs.Args);
                    break;
                case "PreviewMouseLeftButtonUp":
                    TreeViewItem_PreviewMouseLeftButtonUp(sender, (MouseButtonEventArgs)mouseEventArgs.Args);
                    break;
                case "PreviewMouseMove":
                    TreeViewItem_PreviewMouseMove(sender, (MouseEventArgs)mouseEventArgs.Args);
                    break;
                case "PreviewMouseRightButtonDown":
                    TreeViewItem_PreviewMouseRightButtonDown(sender, (MouseButtonEventArgs)mouseEventArgs.Args);
                    break;
                case "PreviewMouseRightButtonUp":
                    TreeViewItem_PreviewMouseRightButtonUp(sender, (MouseButtonEventArgs)mouseEventArgs.Args);
                    break;
                case "PreviewMouseUp":
                    TreeViewItem_PreviewMouseUp(sender, (MouseButtonEventArgs)mouseEventArgs.Args);
                    break;
            }

            // True is returned on every path, including skipped nested-item events and unlisted
            // names, telling the weak event manager the event was handled.
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Use this when you have no need for any specific data in each node.
    /// </summary>
    class DefaultTreeViewItemModel : TreeViewItemModelBase
    {
        /// <summary>
        /// Carries no extra state; such nodes use only the base properties, Data and Children.
        /// </summary>
        public DefaultTreeViewItemModel()
        {
        }
    }
}
