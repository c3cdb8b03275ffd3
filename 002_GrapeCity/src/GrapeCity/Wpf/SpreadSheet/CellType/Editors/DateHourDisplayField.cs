using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The hour on the 24-hour clock, 0 to 23; with midnight as 24, a time of 0 o'clock shows 24.
    /// </summary>
    public class DateHourDisplayField : DateInputDisplayField
    {
        private readonly bool _midnightAs24;

        public DateHourDisplayField(bool padded, bool midnightAs24)
            : base(padded)
        {
            _midnightAs24 = midnightAs24;
        }

        internal override string FormatPart(DateTime date)
        {
            int hour = date.Hour;
            if (hour == 0 && _midnightAs24)
            {
                hour = 24;
            }
            return FormatNumber(hour, Padded, 2);
        }
    }
}
