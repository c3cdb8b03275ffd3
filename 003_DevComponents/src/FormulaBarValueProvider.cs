using GrapeCity.Wpf.SpreadSheet.Design.Views;

/// <summary>
/// The designer's formula bar, filed in AppServices' SpreadContext once it has loaded.
/// </summary>
internal class FormulaBarValueProvider
{
    public FormulaBarValueProvider(FormulaBar formulaBar)
    {
        FormulaBar = formulaBar;
    }

    public FormulaBar FormulaBar { get; }
}
