using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// Ctrl+B and the view model's Bold: toggles bold on the selection.
/// </summary>
internal class BoldCommandBinding : SpreadBuiltInCommandBinding
{
    public BoldCommandBinding()
        : base(DesignerCommands.ToggleBold, BuiltInCommands.FontBoldCommand, null, true)
    {
    }
}
