using System;
using System.Windows;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.UI.Commands;

/// <summary>
/// For a group of alignment toggle buttons: the parameter is a Tuple of the spread, the button,
/// the value the button stands for and the group's default. A click applies the button's value, or
/// the default when the active cell already has that value. It is read from the cell, not the
/// toggle: the ribbon leaves all three toggles indeterminate for any other alignment (General, for
/// one), and a click flips an indeterminate toggle to unchecked.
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
        // As a ValueCommand: a command that refuses (a cell being edited) runs nothing.
        if (CanExecute(parameter))
        {
            var args = (Tuple<UIElement, UIElement, object, object>)parameter;
            command.Execute(ValueOf(args), (BelnoRex)args.Item1);
        }
    }

    private static object ValueOf(Tuple<UIElement, UIElement, object, object> args)
    {
        var sheet = ((BelnoRex)args.Item1).Workbook.ActiveSheet as Worksheet;
        IRange cell = sheet?.ActiveCell;
        if (cell == null)
        {
            return args.Item3;
        }
        Alignment alignment = sheet.GetStyleFormat(cell.Row, cell.Column, false).Alignment;
        object current = args.Item3 is GrapeCity.Spreadsheet.HorizontalAlignment ? (object)alignment.HAlignment : alignment.VAlignment;
        return Equals(current, args.Item3) ? args.Item4 : args.Item3;
    }
}
