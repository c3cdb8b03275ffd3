using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Printing;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// Set Print Area, Add to Print Area and Clear Print Area: the parameter is { "Set", reference },
/// { "Add", reference } or { "Clear", Reference.Empty }. A print area is one block, so adding
/// widens it to hold the reference too.
/// </summary>
internal class PrintAreaCommandBinding : PageCommandBinding
{
    public PrintAreaCommandBinding()
        : base(DesignerCommands.SetPageArea)
    {
    }

    protected override bool Apply(Worksheet worksheet, IPageSetup pageSetup, object parameter)
    {
        object[] args = parameter as object[];
        if (args == null || args.Length != 2 || !(args[1] is Reference))
        {
            return false;
        }
        switch (args[0] as string)
        {
            case "Set":
                pageSetup.PrintArea = (Reference)args[1];
                return true;
            case "Add":
                Reference added = (Reference)args[1];
                pageSetup.PrintArea = pageSetup.PrintArea.Union(added.Row, added.Column, added.Row2, added.Column2);
                return true;
            case "Clear":
                pageSetup.PrintArea = Reference.Empty;
                return true;
            default:
                return false;
        }
    }
}
