using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The year within the Japanese era; with the first-year form, the era's first year shows as
    /// the first-year character instead of 1. A date before the first era shows nothing.
    /// </summary>
    public class DateEraYearDisplayField : DateInputDisplayField
    {
        internal const string FirstYearText = "\u5143";

        private readonly bool _showsFirstYear;

        public DateEraYearDisplayField(bool padded, bool showsFirstYear)
            : base(padded)
        {
            _showsFirstYear = showsFirstYear;
        }

        internal override string FormatPart(DateTime date)
        {
            EraCalendarBase calendar = CalendarProvider.EraCalendar;
            EraInfo era = calendar.GetEraInfo(date);
            // Dates outside every era fall in the table's row of era 0, which is no era.
            if (era == null || era.EraId == 0)
            {
                return string.Empty;
            }
            int year = calendar.GetYear(date);
            if (year == 1 && _showsFirstYear)
            {
                return FirstYearText;
            }
            return FormatNumber(year, Padded, 2);
        }
    }
}
