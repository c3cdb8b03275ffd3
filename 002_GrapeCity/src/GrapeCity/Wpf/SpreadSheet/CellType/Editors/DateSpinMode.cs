namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// What the spin keys change in a date editor.
    /// </summary>
    public enum DateSpinMode
    {
        Field,
        Value,
    }
}
