using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// Ctrl+C: copies the selected cells; the workbook is unchanged.
/// </summary>
internal class CopyCommandBinding : SpreadBuiltInCommandBinding
{
    public CopyCommandBinding()
        : base(DesignerCommands.Copy, BuiltInCommands.CopySelectedCells, null, false)
    {
    }
}
