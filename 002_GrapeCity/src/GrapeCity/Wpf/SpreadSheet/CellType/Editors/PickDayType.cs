namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Kind of day button in a month page.
    /// </summary>
    public enum PickDayType
    {
        NormalDay,
        TrailingDay,
    }
}
