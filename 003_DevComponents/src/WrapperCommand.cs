using System;
using System.Windows;
using System.Windows.Input;

/// <summary>
/// Lets a ribbon control raise a spread command on the spread: the control's parameter is a
/// Tuple of the target element and the command's own argument. Its state is re-read on every
/// requery and whenever InvalidateState is called.
/// </summary>
internal class WrapperCommand : ICommand, IInvokableCanExecuteChanged
{
    protected readonly RoutedCommand command;
    private EventHandler canExecuteChanged;

    public WrapperCommand(RoutedCommand command)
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
        return args != null && args.Item1 != null && command.CanExecute(args.Item2, args.Item1);
    }

    public virtual void Execute(object parameter)
    {
        var args = parameter as Tuple<UIElement, object>;
        if (args != null && args.Item1 != null)
        {
            command.Execute(args.Item2, args.Item1);
        }
    }
}
