using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// Ctrl+U and the view model's UnderLine: toggles underline on the selection.
/// </summary>
internal class UnderlineCommandBinding : SpreadBuiltInCommandBinding
{
    public UnderlineCommandBinding()
        : base(DesignerCommands.ToggleUnderLine, BuiltInCommands.FontUnderlineCommand, null, true)
    {
    }
}
