/*
 * Lists two ways a weekday can be written: its abbreviated name or its full name.
 */
namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    public enum WeekdayPattern
    {
        AbbreviatedWeekdayName,
        WeekdayName,
    }
}
