using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// Ctrl+C: copies the selected cells; the workbook is unchanged.
/// </summary>
internal class SpreadCommandBinding5 : SpreadBuiltInCommandBinding
{
    public SpreadCommandBinding5()
        : base(DesignerCommands.Copy, BuiltInCommands.CopySelectedCells, null, false)
    {
    }
}
