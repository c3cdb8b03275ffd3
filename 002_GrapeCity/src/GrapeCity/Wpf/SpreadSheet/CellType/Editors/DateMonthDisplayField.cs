/*
 * Formats the month part of a date for display. The pattern fixed at construction chooses between
 * a number, formatted by the base class, and a name looked up in the current culture.
 */
using System;
using System.Globalization;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The month: its number, or its abbreviated or full name in the current culture.
    /// </summary>
    public class DateMonthDisplayField : DateInputDisplayField
    {
        private readonly MonthPattern _pattern;

        public DateMonthDisplayField(bool padded, MonthPattern pattern)
            : base(padded)
        {
            _pattern = pattern;
        }

        public MonthPattern Pattern
        {
            get { return _pattern; }
        }

        internal override string FormatPart(DateTime date)
        {
            // The culture is read on every call, so a change of current culture shows up in the
            // next formatted text.
            DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
            switch (_pattern)
            {
                case MonthPattern.AbbreviatedMonthName:
                    return format.GetAbbreviatedMonthName(date.Month);
                case MonthPattern.MonthName:
                    return format.GetMonthName(date.Month);
                default:
                    // Number and any other pattern value end here; the month (1 to 12) is passed
                    // with the Padded flag and a width of two.
                    return FormatNumber(date.Month, Padded, 2);
            }
        }
    }
}
