/*
 * Formats the year part of a date for display, as all its digits or as its last two. It also
 * reports the prompt length that matches.
 */
using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The year: all its digits (padded to four) or the last two (padded to two).
    /// </summary>
    public class DateYearDisplayField : DateInputDisplayField
    {
        private readonly YearDigitType _digitType;

        public DateYearDisplayField(bool padded, YearDigitType digitType)
            : base(padded)
        {
            _digitType = digitType;
        }

        public YearDigitType DigitType
        {
            get { return _digitType; }
        }

        internal override int PromptLength
        {
            // Any value other than FourDigitYear counts as two digits, which matches the branch
            // FormatPart takes.
            get { return _digitType == YearDigitType.FourDigitYear ? 4 : 2; }
        }

        internal override string FormatPart(DateTime date)
        {
            if (_digitType == YearDigitType.TwoDigitYear)
            {
                // Keeps the last two digits: a year of 1234 gives 34, and 1205 gives 5 before the
                // width-two formatting.
                return FormatNumber(date.Year % 100, Padded, 2);
            }
            return FormatNumber(date.Year, Padded, 4);
        }
    }
}
