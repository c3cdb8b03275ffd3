using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// Ctrl+I and the view model's Italic: toggles italic on the selection.
/// </summary>
internal class SpreadCommandBinding2 : SpreadBuiltInCommandBinding
{
    public SpreadCommandBinding2()
        : base(DesignerCommands.ToggleItalic, BuiltInCommands.FontItalicCommand, null, true)
    {
    }
}
