namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// How many dates a calendar lets the user select.
    /// </summary>
    public enum CalendarSelectionMode
    {
        SingleDate,
        SingleRange,
        MultipleRange,
        None,
    }
}
