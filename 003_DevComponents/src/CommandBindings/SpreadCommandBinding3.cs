using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// Ctrl+U and the view model's UnderLine: toggles underline on the selection.
/// </summary>
internal class SpreadCommandBinding3 : SpreadBuiltInCommandBinding
{
    public SpreadCommandBinding3()
        : base(DesignerCommands.ToggleUnderLine, BuiltInCommands.FontUnderlineCommand, null, true)
    {
    }
}
