using System;
using System.Windows;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.UI.Commands;

/// <summary>
/// Lets a ribbon control raise a spread command on the spread: the control's parameter is a
/// Tuple of the target element and the command's own argument. Its state is re-read on every
/// requery and whenever InvalidateState is called.
/// </summary>
internal class WrapperCommand : ICommand, IInvokableCanExecuteChanged
{
    protected readonly SpreadCommand command;
    private EventHandler canExecuteChanged;

    public WrapperCommand(SpreadCommand command)
    {
        this.command = command;
    }

    public event EventHandler CanExecuteChanged
    {
        add
        {
            canExecuteChanged += value;
            CommandManager.RequerySuggested += value;
        }
        remove
        {
            canExecuteChanged -= value;
            CommandManager.RequerySuggested -= value;
        }
    }

    public void InvalidateState()
    {
        canExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public virtual bool CanExecute(object parameter)
    {
        var args = parameter as Tuple<UIElement, object>;
        var spread = args?.Item1 as BelnoRex;
        return spread != null && command.CanExecute(args.Item2, spread);
    }

    public virtual void Execute(object parameter)
    {
        var args = parameter as Tuple<UIElement, object>;
        var spread = args?.Item1 as BelnoRex;
        if (spread != null)
        {
            command.Execute(args.Item2, spread);
        }
    }
}
