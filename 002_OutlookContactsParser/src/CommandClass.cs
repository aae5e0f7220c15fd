using System;
using System.Windows.Input;

namespace OutlookContactsParser
{
    /// <summary>
    /// ICommand that always allows execution and never raises CanExecuteChanged.
    /// </summary>
    public class CommandClass : ICommand
    {
        public Action<object> callback;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // When the control interacts, the callback is executed
            var handle = callback;
            // Copied to a local so a concurrent reassignment of callback cannot null it between
            // check and call.
            if (handle != null) handle(parameter);
        }

        public CommandClass(Action<object> action)
        {
            // Save the action to execute
            callback = action;
        }
    }
}
