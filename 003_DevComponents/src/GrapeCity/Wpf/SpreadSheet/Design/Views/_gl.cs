using System;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
    /// <summary>
    /// DesignerCommands.SecondCustomCommand: runs the host's SecondaryCommand, and is disabled while
    /// the host has set none.
    /// </summary>
    internal class _gl : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return DesignerCommands.SecondaryCommand != null && DesignerCommands.SecondaryCommand.CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                DesignerCommands.SecondaryCommand.Execute(parameter);
            }
        }
    }
}
