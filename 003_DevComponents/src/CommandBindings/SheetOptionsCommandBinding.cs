/*
 * Flips one of four sheet switches, chosen by the string parameter. Gridlines or headings on
 * screen are changed through the worksheet view, and gridlines or headings in print through the
 * page setup.
 */
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Printing;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// The sheet options check boxes: the parameter names the option to toggle.
/// </summary>
internal class SheetOptionsCommandBinding : PageCommandBinding
{
    public SheetOptionsCommandBinding()
        : base(DesignerCommands.SetSheetOptions)
    {
    }

    protected override bool Apply(Worksheet worksheet, IPageSetup pageSetup, object parameter)
    {
        // A null or non-string parameter becomes null here and falls to the default case. Apply
        // then returns false because nothing was changed.
        switch (parameter as string)
        {
            case "ViewGridlines":
                worksheet.View.DisplayGridlines = !worksheet.View.DisplayGridlines;
                return true;
            case "ViewHeadings":
                worksheet.View.DisplayHeadings = !worksheet.View.DisplayHeadings;
                return true;
            case "PrintGridlines":
                pageSetup.PrintGridlines = !pageSetup.PrintGridlines;
                return true;
            case "PrintHeadings":
                pageSetup.PrintHeadings = !pageSetup.PrintHeadings;
                return true;
            default:
                return false;
        }
    }
}
