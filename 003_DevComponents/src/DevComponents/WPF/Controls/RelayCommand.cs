/*
 * Wraps an execute delegate and an optional can-execute predicate as a WPF command. Whenever a
 * caller passes a null parameter, both delegates get the stored default instead.
 */
using System;
using System.Windows.Input;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Command that calls the given delegates; CanExecuteChanged follows CommandManager.RequerySuggested.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _Execute;
        private readonly Predicate<object> _CanExecute;
        private readonly object _DefaultParameter;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
            : this(execute, canExecute, null)
        {
        }

        /// <summary>
        /// defaultParameter is passed to the delegates when the command is invoked without a parameter.
        /// </summary>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute, object defaultParameter)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");
            _Execute = execute;
            _CanExecute = canExecute;
            _DefaultParameter = defaultParameter;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers go straight onto the static RequerySuggested event, so bound controls
            // re-query CanExecute whenever the CommandManager raises it.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // A null predicate makes the command always executable. A non-null parameter always
            // wins over the default, so the default only stands in for a missing CommandParameter.
            return _CanExecute == null || _CanExecute(parameter ?? _DefaultParameter);
        }

        public void Execute(object parameter)
        {
            _Execute(parameter ?? _DefaultParameter);
        }
    }
}
