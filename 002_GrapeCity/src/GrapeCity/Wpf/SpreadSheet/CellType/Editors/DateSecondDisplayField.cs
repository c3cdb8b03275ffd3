/*
 * Formats the second part of a date for display, passing the second, the Padded flag and a width
 * of two to the base class's number formatting.
 */
using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The second.
    /// </summary>
    public class DateSecondDisplayField : DateInputDisplayField
    {
        public DateSecondDisplayField(bool padded)
            : base(padded)
        {
        }

        internal override string FormatPart(DateTime date)
        {
            return FormatNumber(date.Second, Padded, 2);
        }
    }
}
