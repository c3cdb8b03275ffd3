using System;
using System.Windows;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.UI.Commands;

/// <summary>
/// A WrapperCommand for sorting and filtering: they work on one block of cells, so the command is
/// disabled while the sheet has more than one selection range.
/// </summary>
internal class SingleSelectionCommand : WrapperCommand
{
    public SingleSelectionCommand(SpreadCommand command)
        : base(command)
    {
    }

    public override bool CanExecute(object parameter)
    {
        var args = parameter as Tuple<UIElement, object>;
        var spread = args?.Item1 as BelnoRex;
        var sheet = spread?.Workbook.ActiveSheet as Worksheet;
        return sheet != null && sheet.View.SelectionCount <= 1 && base.CanExecute(parameter);
    }
}
