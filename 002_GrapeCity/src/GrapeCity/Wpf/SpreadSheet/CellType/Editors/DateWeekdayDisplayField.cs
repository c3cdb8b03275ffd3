/*
 * Formats the day of the week of a date as its full or abbreviated name in the current culture.
 * When there is no date it gives empty text.
 */
using System;
using System.Globalization;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The day of the week, by its abbreviated or full name in the current culture.
    /// </summary>
    public class DateWeekdayDisplayField : DateDisplayField
    {
        private readonly WeekdayPattern _pattern;

        public DateWeekdayDisplayField(WeekdayPattern pattern)
        {
            _pattern = pattern;
        }

        public WeekdayPattern Pattern
        {
            get { return _pattern; }
        }

        internal override bool IsHolder
        {
            get { return true; }
        }

        internal override string FormatDate(DateTime? date)
        {
            if (!date.HasValue)
            {
                // No date means nothing to show, whatever the pattern is.
                return string.Empty;
            }
            DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
            // Only WeekdayName gives the full name; every other pattern value gives the
            // abbreviated one.
            return _pattern == WeekdayPattern.WeekdayName ? format.GetDayName(date.Value.DayOfWeek) : format.GetAbbreviatedDayName(date.Value.DayOfWeek);
        }
    }
}
