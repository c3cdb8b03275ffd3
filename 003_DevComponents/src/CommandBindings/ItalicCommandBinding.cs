using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// Ctrl+I and the view model's Italic: toggles italic on the selection.
/// </summary>
internal class ItalicCommandBinding : SpreadBuiltInCommandBinding
{
    public ItalicCommandBinding()
        : base(DesignerCommands.ToggleItalic, BuiltInCommands.FontItalicCommand, null, true)
    {
    }
}
