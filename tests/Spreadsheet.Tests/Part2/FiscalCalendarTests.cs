/*
 * Checks FiscalCalendar with the fiscal year starting in a given month. Months before the start
 * month belong to the fiscal year before.
 */
using System;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class FiscalCalendarTests
    {
        [Fact]
        public void MonthsBeforeTheFirstBelongToTheYearBefore()
        {
            FiscalCalendar calendar = new FiscalCalendar();
            // With April as the first month, February 2024 is in fiscal year 2023, while April 1,
            // 2024 starts fiscal year 2024.
            Assert.Equal(2023, calendar.GetFiscalYear(4, new DateTime(2024, 2, 10)));
            Assert.Equal(2024, calendar.GetFiscalYear(4, new DateTime(2024, 4, 1)));
            // Month 2 of fiscal year 2023, which starts in April, falls in calendar year 2024.
            Assert.Equal(2024, calendar.GetAdjustedFiscalYear(2023, 4, 2));
        }

        [Fact]
        public void FirstMonthOutOfRangeThrows()
        {
            FiscalCalendar calendar = new FiscalCalendar();
            Assert.Throws<ArgumentOutOfRangeException>(() => calendar.GetFiscalYear(13, DateTime.Today));
        }
    }
}
