namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// What kind of day a date is for the drop-down calendar.
    /// </summary>
    public enum DayType
    {
        Workday,
        WeeklyHoliday,
        Holiday,
        /// <summary>
        /// A holiday that falls on a weekly holiday.
        /// </summary>
        OverriddenHoliday,
        ForcedHoliday,
        ForcedWorkday,
    }
}
