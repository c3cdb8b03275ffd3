using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The hour on the 12-hour clock; the mode says whether noon and midnight show as 12 or 0.
    /// </summary>
    public class DateShortHourDisplayField : DateInputDisplayField
    {
        private readonly Hour12Mode _mode;

        public DateShortHourDisplayField(bool padded, Hour12Mode mode)
            : base(padded)
        {
            _mode = mode;
        }

        public Hour12Mode Mode
        {
            get { return _mode; }
        }

        internal override string FormatPart(DateTime date)
        {
            int hour = date.Hour % 12;
            if (hour == 0 && _mode == Hour12Mode.Hour0As12)
            {
                hour = 12;
            }
            return FormatNumber(hour, Padded, 2);
        }
    }
}
