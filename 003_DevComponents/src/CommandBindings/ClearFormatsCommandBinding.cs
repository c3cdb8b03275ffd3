using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// Clears the formats of the selected cells and keeps their contents.
/// </summary>
internal class ClearFormatsCommandBinding : SpreadBuiltInCommandBinding
{
    public ClearFormatsCommandBinding()
        : base(DesignerCommands.ClearFormats, BuiltInCommands.ClearFormat, null, true)
    {
    }
}
