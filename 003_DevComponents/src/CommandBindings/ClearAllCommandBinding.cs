using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// Clears contents and formats of the selected cells.
/// </summary>
internal class ClearAllCommandBinding : SpreadBuiltInCommandBinding
{
    public ClearAllCommandBinding()
        : base(DesignerCommands.ClearAll, BuiltInCommands.ClearAll, null, true)
    {
    }
}
