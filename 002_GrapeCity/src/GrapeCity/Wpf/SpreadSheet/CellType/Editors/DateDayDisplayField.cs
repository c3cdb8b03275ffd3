/*
 * Formats the date's day of the month through the base FormatNumber, passing Padded and a width of
 * 2.
 */
using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The day of the month.
    /// </summary>
    public class DateDayDisplayField : DateInputDisplayField
    {
        public DateDayDisplayField(bool padded)
            : base(padded)
        {
        }

        internal override string FormatPart(DateTime date)
        {
            return FormatNumber(date.Day, Padded, 2);
        }
    }
}
