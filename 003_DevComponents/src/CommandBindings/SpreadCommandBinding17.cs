using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Printing;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// Fit to pages: the parameter is { pages wide, pages tall }, where 0 means automatic for that
/// direction. Both automatic turns fit-to-pages off.
/// </summary>
internal class SpreadCommandBinding17 : PageCommandBinding
{
    public SpreadCommandBinding17()
        : base(DesignerCommands.SetPrintHeight)
    {
    }

    protected override bool Apply(Worksheet worksheet, IPageSetup pageSetup, object parameter)
    {
        int[] pages = parameter as int[];
        if (pages == null || pages.Length != 2 || pages[0] < 0 || pages[1] < 0)
        {
            return false;
        }
        pageSetup.FitToPagesWide = pages[0];
        pageSetup.FitToPagesTall = pages[1];
        pageSetup.FitToPages = pages[0] > 0 || pages[1] > 0;
        return true;
    }
}
