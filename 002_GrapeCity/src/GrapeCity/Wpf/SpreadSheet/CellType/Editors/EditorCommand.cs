using System;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A command of the editors' dialogs. Every such command asks CanExecute again when
    /// <see cref="OnCommandCanExecutedChanged"/> is called, which the dialogs do whenever the state
    /// their commands test has changed.
    /// </summary>
    public class EditorCommand : ICommand
    {
        private static event EventHandler CommandCanExecutedChanged;

        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public EditorCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { EditorCommand.CommandCanExecutedChanged += value; }
            remove { EditorCommand.CommandCanExecutedChanged -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return this.canExecute == null || this.canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            if (this.CanExecute(parameter))
            {
                this.execute(parameter);
            }
        }

        public static void OnCommandCanExecutedChanged()
        {
            EventHandler handler = EditorCommand.CommandCanExecutedChanged;
            if (handler != null)
            {
                handler(null, EventArgs.Empty);
            }
        }
    }
}
