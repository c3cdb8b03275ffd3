using System;
using System.Windows;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.UI.Commands;
using GrapeCity.Wpf.SpreadSheet.Dialogs;

/// <summary>
/// Custom Sort: available where the spread's command says sorting and filtering can be set up,
/// and opens the Sort dialog for the active sheet.
/// </summary>
internal class CustomSortWrapperCommand : WrapperCommand
{
    public CustomSortWrapperCommand(SpreadCommand command)
        : base(command)
    {
    }

    public override void Execute(object parameter)
    {
        var args = parameter as Tuple<UIElement, object>;
        var spread = args?.Item1 as BelnoRex;
        if (spread == null || !CanExecute(parameter))
        {
            return;
        }
        IDialog dialog = BuiltInDialogs.Sort(spread, spread.Workbook.ActiveSheet.Name, true, false);
        // A sort made with OK changes the workbook.
        if (dialog != null && dialog.ShowDialog(double.NaN, double.NaN))
        {
            SelectionUtilities.ExecuteOnWindow(spread);
        }
    }
}
