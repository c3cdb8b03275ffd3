namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// What one page of a calendar shows: the days of a month, the months of a year, or the years of a decade.
    /// </summary>
    public enum CalendarMode
    {
        Day,
        Month,
        Year,
        Decade,
    }
}
