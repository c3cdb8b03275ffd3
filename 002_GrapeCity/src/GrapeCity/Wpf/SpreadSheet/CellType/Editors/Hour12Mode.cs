namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// How a 12-hour field shows the hour after midnight and noon.
    /// </summary>
    public enum Hour12Mode
    {
        Hour0As0,
        Hour0As12,
    }
}
