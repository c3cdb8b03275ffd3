/*
 * Pairs a day of the week with the heading text shown for it. A null text becomes an empty string,
 * so Text and ToString never return null, and the day and text are fixed once constructed.
 */
using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The day-of-week heading of one column of a month page.
    /// </summary>
    public class WeekTitleInfo
    {
        private readonly DayOfWeek _dayOfWeek;
        private readonly string _text;

        public WeekTitleInfo(DayOfWeek dayOfWeek, string text)
        {
            _dayOfWeek = dayOfWeek;
            _text = text ?? string.Empty;
        }

        public DayOfWeek DayOfWeek
        {
            get { return _dayOfWeek; }
        }

        public string Text
        {
            get { return _text; }
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
