using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Printing;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// Insert Page Break, Remove Page Break and Reset All Page Breaks: the parameter is "Insert",
/// "Remove" or "Reset". Breaks go above the active cell's row and left of its column; none goes
/// above the first row or left of the first column.
/// </summary>
internal class PageBreakCommandBinding : PageCommandBinding
{
    public PageBreakCommandBinding()
        : base(DesignerCommands.SetPageBreak)
    {
    }

    protected override bool Apply(Worksheet worksheet, IPageSetup pageSetup, object parameter)
    {
        IRange cell = worksheet.ActiveCell;
        switch (parameter as string)
        {
            case "Insert":
                if (cell == null)
                {
                    return false;
                }
                worksheet.AddPageBreak(cell.Row, cell.Column);
                return true;
            case "Remove":
                if (cell == null)
                {
                    return false;
                }
                worksheet.RemovePageBreak(cell.Row, cell.Column);
                return true;
            case "Reset":
                worksheet.ResetAllPageBreaks();
                return true;
            default:
                return false;
        }
    }
}
