using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Common.Licensing.UI.MVVM
{
    /// <summary>
    /// A behavior used to bind a command from the VM to the UI. The VM's related property should return an ICommand
    /// </summary>
    class ActionCommandBindingBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// Gets or sets the command
        /// </summary>
        ICommand _command;

        /// <summary>
        /// Gets or sets the command binding
        /// </summary>
        CommandBinding _commandBinding;

        /// <summary>
        /// The command name property
        /// </summary>
        public static readonly DependencyProperty CommandNameProperty =
            DependencyProperty.Register("CommandName", typeof(string), typeof(ActionCommandBindingBehavior), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets an instance of the parent element of the host.
        /// This is just to make retrieval of the framework element easier, since the minute the host element is loaded
        /// it must be a framework element.
        /// </summary>
        FrameworkElement Parent { get { return (FrameworkElement)AssociatedObject; } }
        
        /// <summary>
        /// Gets or sets the command name
        /// </summary>
        public string CommandName
        {
            // CommandName must match both the RoutedCommand's Name and the name of an ICommand
            // property on the DataContext.
            get { return (string)GetValue(CommandNameProperty); }
            set { SetValue(CommandNameProperty, value); }
        }

        /// <summary>
        /// Uses to detach the behavior
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Handlers are unhooked before the DataContext handler is removed, so a later
            // rebinding cannot reach a stale command.
            UnInitializeCommand();
            ((FrameworkElement)AssociatedObject).DataContextChanged -= AssociatedObject_DataContextChanged;
        }

        /// <summary>
        /// Called when the behaviour attached with an associted object
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            var frameWork = AssociatedObject as FrameworkElement;
            // A host that is not a FrameworkElement is ignored and never gets a binding.
            if (frameWork == null)
                return;
            frameWork.DataContextChanged += AssociatedObject_DataContextChanged;
        }

        /// <summary>
        /// Called when the data context is changed.
        /// </summary>
        void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Clear data and unbind commands
            if (e.OldValue != null)
                UnInitializeCommand();

            // And rebind
            bool success = false;
            // Binding happens only when the DataContext changes, so the matching CommandBinding
            // must already be on the element by then. The first match whose property exists wins.
            // A property that is not an ICommand yields null and leaves the binding unhooked.
            FrameworkElement parent = Parent;
            for (var index = 0; index < AssociatedObject.CommandBindings.Count; index++)
            {
                // Search for the command binding that is suitable
                var command = AssociatedObject.CommandBindings[index].Command as RoutedCommand;
                if (command != null && !string.IsNullOrEmpty(command.Name) &&
                    command.Name == CommandName)
                {
                    // A null DataContext stops the search with nothing bound.
                    if (Parent.DataContext == null)
                        return;
                    // Once found, do a reflection to find the command from the VM.
                    // Note that here we're using a fixed standard - that the VM property has to return an ICommand
                    PropertyInfo commandInfo = parent.DataContext.GetType().GetProperty(CommandName);
                    if (commandInfo != null)
                    {
                        var vmCommand = commandInfo.GetValue(parent.DataContext, null) as ICommand;
                        InitializeCommand(AssociatedObject.CommandBindings[index], vmCommand);
                        success = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Used to uninitialize the command
        /// </summary>
        void UnInitializeCommand()
        {
            // Handlers are detached only while a command is held. The binding reference itself is
            // kept.
            if (_command != null)
            {
                if (_commandBinding != null)
                {
                    _commandBinding.CanExecute -= commandBinding_CanExecute;
                    _commandBinding.Executed -= commandBinding_Executed;
                }
                _command = null;
            }
        }

        /// <summary>
        /// Used to initialize a command
        /// </summary>
        /// <param name="commandBinding"></param>
        /// <param name="vmCommand"></param>
        void InitializeCommand(CommandBinding commandBinding, ICommand vmCommand)
        {
            if (vmCommand != null)
            {
                _command = vmCommand;
                _commandBinding = commandBinding;
                commandBinding.CanExecute += commandBinding_CanExecute;
                commandBinding.Executed += commandBinding_Executed;
            }
        }

        /// <summary>
        /// Used to execute the command.
        /// notice that it sets the Handled property of the RoutedEventArgs to true in order to prevent double execution of the command
        /// and complete reference to the VM
        /// </summary>
        void commandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            _command.Execute(e.Parameter);
            // Marking the event handled stops further routing, so the command does not run twice.
            e.Handled = true;
        }

        /// <summary>
        /// Used to take care of the command to know if it can execute
        /// </summary>
        void commandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute is delegated to the view model command with the same parameter.
            e.CanExecute = _command.CanExecute(e.Parameter);
        }
    }
}
