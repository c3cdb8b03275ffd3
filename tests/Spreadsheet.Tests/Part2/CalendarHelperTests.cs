/*
 * Checks CalendarHelper's date stepping, period ranges and differences between dates. Some calls
 * take a CalendarMode directly. The others need a level from ToCalendarLevel, and Day mode has
 * none.
 */
using System;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class CalendarHelperTests
    {
        [Fact]
        public void StepsClampAtTheEndsOfTheDateRange()
        {
            // Three decades back from 2015-06-15 is 1985-06-15; the month and day stay the same.
            Assert.Equal(new DateTime(1985, 6, 15), CalendarHelper.AddUnits(new DateTime(2015, 6, 15), CalendarMode.Decade, -3));
            // A month after 9999-12-05 would pass the last date, so the result is clamped to
            // DateTime.MaxValue.Date, which is 9999-12-31.
            Assert.Equal(DateTime.MaxValue.Date, CalendarHelper.AddUnits(new DateTime(9999, 12, 5), CalendarMode.Month, 1));
            // TryAddUnits does not clamp. Stepping one month back from January of year 1 returns
            // null.
            Assert.Null(CalendarHelper.TryAddUnits(new DateTime(1, 1, 10), CalendarHelper.ToCalendarLevel(CalendarMode.Month), -1));
        }

        [Fact]
        public void DecadeRangeOfTheFirstYearsStartsAtYearOne()
        {
            // 2017 falls in the decade 2010 to 2019, running from its first day to its last.
            DateRange range = CalendarHelper.GetPeriodRange(new DateTime(2017, 3, 1), CalendarHelper.ToCalendarLevel(CalendarMode.Decade));
            Assert.Equal(new DateTime(2010, 1, 1), range.Start);
            Assert.Equal(new DateTime(2019, 12, 31), range.End);
            // The decade containing year 5 would begin at year 0, which DateTime lacks, so it
            // starts at year 1.
            Assert.Equal(new DateTime(1, 1, 1), CalendarHelper.GetPeriodRange(new DateTime(5, 1, 1), CalendarHelper.ToCalendarLevel(CalendarMode.Decade)).Start);
        }

        [Fact]
        public void YearDifferenceCountsFromTheStartMonth()
        {
            // With 4 as the start month, 2023-05 and 2024-02 fall in the same year that began in
            // April 2023, so the difference is 0. 2024-04 opens the next year, so it gives 1.
            Assert.Equal(0, CalendarHelper.GetDifference(new DateTime(2024, 2, 1), new DateTime(2023, 5, 1), CalendarMode.Year, 4));
            Assert.Equal(1, CalendarHelper.GetDifference(new DateTime(2024, 4, 1), new DateTime(2023, 5, 1), CalendarMode.Year, 4));
            // Month mode counts calendar months only: January 2023 to February 2024 is 13, even
            // though the day goes from 31 to 1.
            Assert.Equal(13, CalendarHelper.GetDifference(new DateTime(2024, 2, 1), new DateTime(2023, 1, 31), CalendarMode.Month, 1));
        }

        [Fact]
        public void DayModeHasNoPeriodLevel()
        {
            Assert.Throws<NotSupportedException>(() => CalendarHelper.GetDifference(DateTime.Today, DateTime.Today, CalendarMode.Day, 1));
        }
    }
}
