namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// What the editor does with a value out of its range.
    /// </summary>
    public enum ValueProcessAction
    {
        Keep,
        AdjustToMinMax,
        Restore,
        Clear,
    }
}
