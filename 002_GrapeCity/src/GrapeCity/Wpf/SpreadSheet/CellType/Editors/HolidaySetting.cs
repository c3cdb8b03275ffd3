using System;
using System.Collections.ObjectModel;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The holidays and weekly holidays a drop-down calendar marks; by default Saturday and Sunday
    /// are weekly holidays and there are no named holidays.
    /// </summary>
    public class HolidaySetting
    {
        private readonly Collection<IHoliday> _holidays = new Collection<IHoliday>();
        private readonly Collection<DayOfWeek> _weeklyHolidays = new Collection<DayOfWeek> { DayOfWeek.Sunday, DayOfWeek.Saturday };
        private readonly Collection<DateTime> _forcedHolidays = new Collection<DateTime>();
        private readonly Collection<DateTime> _forcedWorkdays = new Collection<DateTime>();

        public Collection<IHoliday> Holidays
        {
            get { return _holidays; }
        }

        public Collection<DayOfWeek> WeeklyHolidays
        {
            get { return _weeklyHolidays; }
        }

        /// <summary>
        /// Days off whatever the other rules say.
        /// </summary>
        public Collection<DateTime> ForcedHolidays
        {
            get { return _forcedHolidays; }
        }

        /// <summary>
        /// Working days whatever the other rules say; they win over forced holidays.
        /// </summary>
        public Collection<DateTime> ForcedWorkdays
        {
            get { return _forcedWorkdays; }
        }

        /// <summary>
        /// The kind of day the date is, with the named holiday falling on it (or null).
        /// </summary>
        public DayType GetDayType(DateTime date, out IHoliday holiday)
        {
            date = date.Date;
            holiday = null;
            foreach (IHoliday item in _holidays)
            {
                if (item != null && item.IsHoliday(date))
                {
                    holiday = item;
                    break;
                }
            }
            if (_forcedWorkdays.Contains(date))
            {
                return DayType.ForcedWorkday;
            }
            if (_forcedHolidays.Contains(date))
            {
                return DayType.ForcedHoliday;
            }
            bool weekly = _weeklyHolidays.Contains(date.DayOfWeek);
            if (holiday != null)
            {
                return weekly ? DayType.OverriddenHoliday : DayType.Holiday;
            }
            return weekly ? DayType.WeeklyHoliday : DayType.Workday;
        }
    }
}
