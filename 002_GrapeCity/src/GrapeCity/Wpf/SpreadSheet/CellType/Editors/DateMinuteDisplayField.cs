/*
 * Formats the minute part of a date for display, passing the minute, the Padded flag and a width
 * of two to the base class's number formatting.
 */
using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The minute.
    /// </summary>
    public class DateMinuteDisplayField : DateInputDisplayField
    {
        public DateMinuteDisplayField(bool padded)
            : base(padded)
        {
        }

        internal override string FormatPart(DateTime date)
        {
            return FormatNumber(date.Minute, Padded, 2);
        }
    }
}
