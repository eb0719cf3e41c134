using System;
using System.Windows.Input;

namespace Zalvetor.Common.Utils.WPF.Commands
{
    /// <summary>
    /// A command that runs an action, when its optional can-execute allows. Can-execute is asked
    /// again whenever WPF requeries its commands.
    /// </summary>
    public class ActionCommand : ActionCommand<object>
    {
        public ActionCommand(Action execute, Func<bool> canExecute = null)
            : base(execute == null ? null : new Action<object>(parameter => execute()),
                   canExecute == null ? null : new Func<object, bool>(parameter => canExecute()))
        {
        }
    }

    /// <summary>
    /// A command that runs an action on its parameter. A parameter that is not a T, such as null or
    /// the placeholder WPF binds once an item's container is removed, is passed as default(T).
    /// </summary>
    public class ActionCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public ActionCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(Cast(parameter));
        }

        public void Execute(object parameter)
        {
            _execute(Cast(parameter));
        }

        private static T Cast(object parameter)
        {
            return parameter is T ? (T)parameter : default(T);
        }
    }
}
