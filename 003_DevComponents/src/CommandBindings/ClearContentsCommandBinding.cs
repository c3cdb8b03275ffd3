using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// Clears the contents of the selected cells and keeps their formats.
/// </summary>
internal class ClearContentsCommandBinding : SpreadBuiltInCommandBinding
{
    public ClearContentsCommandBinding()
        : base(DesignerCommands.ClearContents, BuiltInCommands.Delete, null, true)
    {
    }
}
