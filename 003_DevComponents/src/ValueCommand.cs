using System;
using System.Windows;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.UI.Commands;

/// <summary>
/// Raises a spread command with a value on one fixed target. A Tuple of element and argument is
/// unwrapped to its argument; a value the command refuses runs nothing. With focusTarget the
/// target takes the keyboard focus afterwards, so typing goes on in the sheet.
/// </summary>
internal class ValueCommand : ICommand
{
    private readonly SpreadCommand command;
    private readonly BelnoRex target;
    private readonly bool focusTarget;

    public ValueCommand(SpreadCommand command, BelnoRex target, bool focusTarget)
    {
        this.command = command;
        this.target = target;
        this.focusTarget = focusTarget;
    }

    public event EventHandler CanExecuteChanged
    {
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }

    public bool CanExecute(object parameter)
    {
        return target != null && command.CanExecute(Unwrap(parameter), target);
    }

    public void Execute(object parameter)
    {
        // Callers run it without asking CanExecute (a combo box's Enter with no entry picked may
        // give null), so a command that refuses the value is skipped here.
        if (!CanExecute(parameter))
        {
            return;
        }
        command.Execute(Unwrap(parameter), target);
        if (focusTarget)
        {
            Keyboard.Focus(target);
        }
    }

    private static object Unwrap(object parameter)
    {
        var args = parameter as Tuple<UIElement, object>;
        return args != null ? args.Item2 : parameter;
    }
}
