using System;
using System.Globalization;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Shared calendar instances of the date editors: the Gregorian one, the Japanese era one, and
    /// the Japanese names built on it.
    /// </summary>
    internal static class CalendarProvider
    {
        private static readonly FiscalCalendarBase _defaultInstance = new FiscalCalendarBase();
        private static readonly JapaneseCalendar _japaneseInstance = new JapaneseCalendar();
        private static CalendarNames _japaneseNames;
        private static readonly System.Globalization.Calendar _gregorianCalendar = new GregorianCalendar();

        /// <summary>
        /// Digits of a four-digit year.
        /// </summary>
        public const int YearDigits = 4;

        public static FiscalCalendarBase DefaultInstance
        {
            get
            {
                return _defaultInstance;
            }
        }

        public static JapaneseCalendar JapaneseInstance
        {
            get
            {
                return _japaneseInstance;
            }
        }

        /// <summary>
        /// The Japanese era calendar when the current culture counts years in eras, otherwise the
        /// Gregorian one.
        /// </summary>
        public static EraCalendarBase Current
        {
            get
            {
                if (CultureInfo.CurrentCulture.DateTimeFormat.Calendar is System.Globalization.JapaneseCalendar)
                {
                    return _japaneseInstance;
                }
                return _defaultInstance;
            }
        }

        /// <summary>
        /// Calendar of the era year fields.
        /// </summary>
        public static EraCalendarBase EraCalendar
        {
            get
            {
                return _japaneseInstance;
            }
        }

        /// <summary>
        /// Calendar of the plain year fields.
        /// </summary>
        public static EraCalendarBase YearCalendar
        {
            get
            {
                return _defaultInstance;
            }
        }

        /// <summary>
        /// Era and month names of the Japanese calendar, used by the calendar headers.
        /// </summary>
        public static CalendarNames JapaneseCalendarNames
        {
            get
            {
                if (_japaneseNames == null)
                {
                    _japaneseNames = new JapaneseNames(_japaneseInstance);
                }
                return _japaneseNames;
            }
        }

        /// <summary>
        /// The framework Gregorian calendar the date model counts in.
        /// </summary>
        public static System.Globalization.Calendar SystemGregorianCalendar
        {
            get
            {
                return _gregorianCalendar;
            }
        }

        public static string FormatDateTime(DateTime value)
        {
            return value.ToString(CultureInfo.CurrentCulture);
        }
    }
}
