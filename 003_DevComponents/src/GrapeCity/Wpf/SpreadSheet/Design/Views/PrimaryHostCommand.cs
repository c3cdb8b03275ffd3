using System;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    /// <summary>
    /// DesignerCommands.FirstCustomCommand: runs the host's PrimaryCommand, and is disabled while
    /// the host has set none.
    /// </summary>
    internal class PrimaryHostCommand : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// The host's command this one runs.
        /// </summary>
        protected virtual ICommand HostCommand
        {
            get { return DesignerCommands.PrimaryCommand; }
        }

        public bool CanExecute(object parameter)
        {
            return HostCommand != null && HostCommand.CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                HostCommand.Execute(parameter);
            }
        }
    }
}
