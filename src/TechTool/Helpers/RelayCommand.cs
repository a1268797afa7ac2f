/*
 * Lets a view model hand a delegate to WPF command bindings: Execute passes the command parameter
 * straight to the action, and nothing ever disables the command.
 */
using System;
using System.Windows.Input;

namespace TechTool.Helpers
{
    /// <summary>
    /// A command that runs an action; it can always execute.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> mExecute;

        public RelayCommand(Action<object> execute)
        {
            mExecute = execute;
        }

        /// <summary>
        /// No handlers are kept, since CanExecute never changes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            mExecute(parameter);
        }
    }
}
