using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// Clears the formats of the selected cells and keeps their contents.
/// </summary>
internal class SpreadCommandBinding19 : SpreadBuiltInCommandBinding
{
    public SpreadCommandBinding19()
        : base(DesignerCommands.ClearFormats, BuiltInCommands.ClearFormat, null, true)
    {
    }
}
