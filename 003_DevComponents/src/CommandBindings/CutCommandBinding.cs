using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// Ctrl+X: cuts the selected cells (the built-in command's true argument means cut).
/// </summary>
internal class CutCommandBinding : SpreadBuiltInCommandBinding
{
    public CutCommandBinding()
        : base(DesignerCommands.Cut, BuiltInCommands.CutSelectedCells, true, true)
    {
    }
}
