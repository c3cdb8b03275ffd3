using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.UI.Commands;

/// <summary>
/// For a group of alignment toggle buttons: the parameter is a Tuple of the spread, the button,
/// the value the button stands for and the group's default. A button that is checked applies its
/// value; unchecking it goes back to the default.
/// </summary>
internal class GroupToggleButtonCommand : ICommand
{
    private readonly SpreadCommand command;

    public GroupToggleButtonCommand(SpreadCommand command)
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
        var args = parameter as Tuple<UIElement, UIElement, object, object>;
        var spread = args?.Item1 as BelnoRex;
        return spread != null && command.CanExecute(ValueOf(args), spread);
    }

    public void Execute(object parameter)
    {
        var args = parameter as Tuple<UIElement, UIElement, object, object>;
        var spread = args?.Item1 as BelnoRex;
        if (spread != null)
        {
            command.Execute(ValueOf(args), spread);
        }
    }

    private static object ValueOf(Tuple<UIElement, UIElement, object, object> args)
    {
        var button = args.Item2 as ToggleButton;
        return button == null || button.IsChecked == true ? args.Item3 : args.Item4;
    }
}
