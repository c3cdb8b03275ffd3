using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// Paste: pastes everything the clipboard holds into the selection.
/// </summary>
internal class PasteCommandBinding : SpreadBuiltInCommandBinding
{
    public PasteCommandBinding()
        : base(DesignerCommands.Paste, BuiltInCommands.PasteContentFromClipboard, ManipulationOptions.All, true)
    {
    }
}
