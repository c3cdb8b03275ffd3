using System;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class HolidaySettingTests
    {
        private sealed class NewYear : IHoliday
        {
            public string Name
            {
                get { return "New Year"; }
            }

            public bool IsHoliday(DateTime date)
            {
                return date.Month == 1 && date.Day == 1;
            }
        }

        [Fact]
        public void AHolidayOnAWeekendIsOverriddenAndAForcedWorkdayWins()
        {
            HolidaySetting setting = new HolidaySetting();
            setting.Holidays.Add(new NewYear());
            IHoliday holiday;
            Assert.Equal(DayType.OverriddenHoliday, setting.GetDayType(new DateTime(2023, 1, 1, 9, 0, 0), out holiday));
            Assert.Equal("New Year", holiday.Name);
            Assert.Equal(DayType.Holiday, setting.GetDayType(new DateTime(2024, 1, 1), out holiday));
            Assert.Equal(DayType.WeeklyHoliday, setting.GetDayType(new DateTime(2024, 1, 6), out holiday));
            Assert.Null(holiday);
            setting.ForcedHolidays.Add(new DateTime(2024, 1, 2));
            setting.ForcedWorkdays.Add(new DateTime(2024, 1, 2));
            Assert.Equal(DayType.ForcedWorkday, setting.GetDayType(new DateTime(2024, 1, 2), out holiday));
        }
    }
}
