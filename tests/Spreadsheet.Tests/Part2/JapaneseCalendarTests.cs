/*
 * Checks JapaneseCalendar's era numbers and years within an era, converting them to and from
 * Gregorian years. JapaneseFiscalCalendar does the same for fiscal years.
 */
using System;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class JapaneseCalendarTests
    {
        [Fact]
        public void EraYearsCountFromTheEraStart()
        {
            JapaneseCalendar calendar = new JapaneseCalendar();
            Assert.Equal(5, calendar.GetEra(new DateTime(2019, 6, 1)));
            // June 2019 is year 1 of era 5, while April 30, 2019 is still year 31 of era 4.
            Assert.Equal(1, calendar.GetYear(new DateTime(2019, 6, 1)));
            Assert.Equal(31, calendar.GetYear(new DateTime(2019, 4, 30)));
            Assert.Equal(2019, calendar.ToGregorianYear(31, 4));
        }

        [Fact]
        public void DatesBeforeMeijiHaveNoEraYear()
        {
            JapaneseCalendar calendar = new JapaneseCalendar();
            // A date before the first era has no era year, so GetYear returns -1.
            Assert.Equal(-1, calendar.GetYear(new DateTime(1868, 1, 1)));
            // Era 9 is outside the eras the calendar knows, so the conversion throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => calendar.ToGregorianYear(1, 9));
        }

        [Fact]
        public void YearPastTheEraEndPassesOnlyUnchecked()
        {
            JapaneseCalendar calendar = new JapaneseCalendar();
            // Era 4 has no year 32, so the checked conversion throws. With checking off the year
            // is simply counted on, giving 2020.
            Assert.Throws<ArgumentOutOfRangeException>(() => calendar.ToGregorianYear(32, 4));
            Assert.Equal(2020, calendar.ToGregorianYear(32, 4, false));
            // Even without checking, year 0 is still rejected.
            Assert.Throws<ArgumentOutOfRangeException>(() => calendar.ToGregorianYear(0, 4, false));
        }

        [Fact]
        public void FiscalYearBeforeTheFirstMonthBelongsToTheOldEra()
        {
            JapaneseFiscalCalendar calendar = new JapaneseFiscalCalendar();
            // With April as the first month, February 1989 belongs to the fiscal year before. That
            // is year 63 of the era in force then, while the era GetEraFiscalYear returns for it
            // is 3.
            Assert.Equal(63, calendar.GetFiscalYearForDate(4, new DateTime(1989, 2, 1)));
            Assert.Equal(3, calendar.GetEraFiscalYear(4, new DateTime(1989, 2, 1)));
            // February 2019 belongs to fiscal 2018, which is year 30 of era 4.
            Assert.Equal(30, calendar.GetFiscalYearForDate(4, new DateTime(2019, 2, 1)));
        }
    }
}
