using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Printing;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// The scale spinner: the parameter is the print scale in percent, 10 to 400; printing at a scale
/// turns fit-to-pages off.
/// </summary>
internal class PrintScaleCommandBinding : PageCommandBinding
{
    public PrintScaleCommandBinding()
        : base(DesignerCommands.SetPagePrintScale)
    {
    }

    protected override bool Apply(Worksheet worksheet, IPageSetup pageSetup, object parameter)
    {
        if (!(parameter is int) || (int)parameter < 10 || (int)parameter > 400)
        {
            return false;
        }
        pageSetup.Zoom = (int)parameter;
        pageSetup.FitToPages = false;
        return true;
    }
}
