using System;
using System.Windows.Input;

namespace MVVM.Core
{
    /// <summary>
    /// Wraps caller-supplied delegates so a view model can expose an action as an ICommand.
    /// </summary>
    public class RelayCommand : ICommand
    {
        #region Ctor
        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Determines whether this <see cref="RelayCommand"/> can execute in its current state.
        /// </summary>
        /// <param name="parameter">
        /// Data used by the command. 
        /// If the command does not require data to be passed, this object can be set to a null reference
        /// </param>
        public bool CanExecute(object parameter)
        {
            // Without a canExecute delegate the command is always enabled.
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>
        /// Executes the <see cref="RelayCommand"/> on the current command target.
        /// </summary>
        /// <param name="parameter">
        /// Data used by the command. If the command does not require data to be passed, this object can be set to a null reference.
        /// </param>
        public void Execute(object parameter)
        {
            _execute(parameter);
        }
        #endregion

        #region Event
        /// <summary>
        /// Occurs when changes occur that affect whether the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Forwarding to CommandManager.RequerySuggested lets WPF ask CanExecute again on its
            // own triggers, such as focus or input changes. This class never raises the event
            // itself.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        #endregion

        #region Data
        Action<object> _execute;
        Func<object, bool> _canExecute;
        #endregion
    }
}
