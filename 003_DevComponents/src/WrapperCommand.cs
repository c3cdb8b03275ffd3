using System;
using System.Windows;
using System.Windows.Input;

/// <summary>
/// Lets a ribbon control raise a spread command on the spread: the control's parameter is a
/// Tuple of the target element and the command's own argument.
/// </summary>
internal class WrapperCommand : ICommand
{
    private readonly RoutedCommand command;

    public WrapperCommand(RoutedCommand command)
    {
        this.command = command;
    }

    public event EventHandler CanExecuteChanged
    {
        add { CommandManager.RequerySuggested += value; }
        remove { CommandManager.RequerySuggested -= value; }
    }

    public bool CanExecute(object parameter)
    {
        var args = parameter as Tuple<UIElement, object>;
        return args != null && args.Item1 != null && command.CanExecute(args.Item2, args.Item1);
    }

    public void Execute(object parameter)
    {
        var args = parameter as Tuple<UIElement, object>;
        if (args != null && args.Item1 != null)
        {
            command.Execute(args.Item2, args.Item1);
        }
    }
}
