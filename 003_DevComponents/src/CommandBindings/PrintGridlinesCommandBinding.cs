using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Printing;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// Print gridlines on or off: a bool parameter sets it, anything else toggles it.
/// </summary>
internal class PrintGridlinesCommandBinding : PageCommandBinding
{
    public PrintGridlinesCommandBinding()
        : base(DesignerCommands.PrintGridLine)
    {
    }

    protected override bool Apply(Worksheet worksheet, IPageSetup pageSetup, object parameter)
    {
        pageSetup.PrintGridlines = parameter is bool ? (bool)parameter : !pageSetup.PrintGridlines;
        return true;
    }
}
