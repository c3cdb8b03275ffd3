using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Printing;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// The view model's FreezePanes: freezes the rows above and the columns left of the active cell,
/// or unfreezes the panes when they are frozen.
/// </summary>
internal class FreezePanesCommandBinding : PageCommandBinding
{
    public FreezePanesCommandBinding()
        : base(DesignerCommands.FreezePanes)
    {
    }

    protected override bool Apply(Worksheet worksheet, IPageSetup pageSetup, object parameter)
    {
        bool freeze = !worksheet.View.FreezePanes;
        IRange cell = worksheet.ActiveCell;
        worksheet.View.Split = false;
        worksheet.View.SplitRow = freeze && cell != null ? cell.Row : 0;
        worksheet.View.SplitColumn = freeze && cell != null ? cell.Column : 0;
        worksheet.View.FreezePanes = freeze && (worksheet.View.SplitRow > 0 || worksheet.View.SplitColumn > 0);
        return true;
    }
}
