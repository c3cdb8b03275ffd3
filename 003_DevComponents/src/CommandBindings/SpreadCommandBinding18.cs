using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// Clears contents and formats of the selected cells.
/// </summary>
internal class SpreadCommandBinding18 : SpreadBuiltInCommandBinding
{
    public SpreadCommandBinding18()
        : base(DesignerCommands.ClearAll, BuiltInCommands.ClearAll, null, true)
    {
    }
}
