using System;
using System.Globalization;
using GrapeCity.Windows.InputMan.Internal;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Builds what the month page of a drop-down calendar shows: its header, the seven week titles,
    /// the six week numbers and the 42 days, six weeks from the week holding the 1st.
    /// </summary>
    internal class DayButtonGenerator
    {
        internal const string HeaderFormat = "yyyy/MM";
        private const int DaysInWeek = 7;
        private const int Weeks = 6;

        private readonly GcDropDownCalendar _owner;

        public DayButtonGenerator(GcDropDownCalendar owner)
        {
            _owner = owner;
        }

        public HeaderInfo GenerateHeaderInfo(DateTime date)
        {
            string text = MonthHeaderStr.GetText(date.Year, date.Month, HeaderFormat);
            return new HeaderInfo(text);
        }

        /// <summary>
        /// The titles from the first day of the week on, with the culture's shortest day names.
        /// </summary>
        public WeekTitleInfo[] GenerateTitles()
        {
            DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
            WeekTitleInfo[] titles = new WeekTitleInfo[DaysInWeek];
            for (int i = 0; i < DaysInWeek; i++)
            {
                DayOfWeek day = (DayOfWeek)(((int)_owner.FirstDayOfWeek + i) % DaysInWeek);
                titles[i] = new WeekTitleInfo(day, format.GetShortestDayName(day));
            }
            return titles;
        }

        /// <summary>
        /// The week of the year of each row's first day, by the culture's week rule; rows that fall
        /// outside the DateTime range get null.
        /// </summary>
        public WeekNumberInfo[] GenerateNumbers(DateTime date)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            WeekNumberInfo[] numbers = new WeekNumberInfo[Weeks];
            long first = FirstDayNumber(date);
            for (int row = 0; row < Weeks; row++)
            {
                DateTime? rowStart = FromDayNumber(first + row * DaysInWeek);
                if (rowStart.HasValue)
                {
                    numbers[row] = new WeekNumberInfo(culture.Calendar.GetWeekOfYear(rowStart.Value, culture.DateTimeFormat.CalendarWeekRule, _owner.FirstDayOfWeek));
                }
            }
            return numbers;
        }

        /// <summary>
        /// The 42 days of the page with their state; positions outside the DateTime range get null.
        /// </summary>
        public DayInfo[] GenerateDayInfos(DateTime date)
        {
            DayInfo[] infos = new DayInfo[DaysInWeek * Weeks];
            long first = FirstDayNumber(date);
            DateTime min = _owner.MinDate.Date;
            DateTime max = _owner.MaxDate.Date;
            for (int position = 0; position < infos.Length; position++)
            {
                DateTime? day = FromDayNumber(first + position);
                if (!day.HasValue)
                {
                    continue;
                }
                DateTime value = day.Value;
                bool trailing = value.Year != date.Year || value.Month != date.Month;
                DayInfo info = new DayInfo(value, trailing, value < min || value > max);
                info.IsBlackedOut = _owner.IsBlackedOutDate(value);
                info.IsSelected = _owner.QueryIsSelected(value);
                info.IsHighlighted = _owner.IsHighlightedDate(value);
                HolidaySetting setting = null;
                IHoliday holiday;
                DayType dayType = _owner.QueryDayType(value, ref setting, out holiday);
                info.Holiday = holiday;
                info.HolidaySettings = setting;
                info.IsForceWorkday = dayType == DayType.ForcedWorkday;
                info.IsOverrideHoliday = dayType == DayType.OverriddenHoliday;
                info.IsWeeklyHoliday = dayType == DayType.WeeklyHoliday;
                info.IsHoliday = dayType == DayType.ForcedHoliday || dayType == DayType.Holiday || dayType == DayType.OverriddenHoliday;
                infos[position] = info;
            }
            return infos;
        }

        /// <summary>
        /// The day number (days since 1 January of year 1) of the page's first cell: the first day
        /// of the week on or before the 1st of the month. It may be negative.
        /// </summary>
        private long FirstDayNumber(DateTime date)
        {
            DateTime firstOfMonth = new DateTime(date.Year, date.Month, 1);
            int offset = ((int)firstOfMonth.DayOfWeek - (int)_owner.FirstDayOfWeek + DaysInWeek) % DaysInWeek;
            return (long)(firstOfMonth - DateTime.MinValue).TotalDays - offset;
        }

        private static DateTime? FromDayNumber(long dayNumber)
        {
            if (dayNumber < 0 || dayNumber > (long)(DateTime.MaxValue.Date - DateTime.MinValue).TotalDays)
            {
                return null;
            }
            return DateTime.MinValue.AddDays(dayNumber);
        }
    }
}
