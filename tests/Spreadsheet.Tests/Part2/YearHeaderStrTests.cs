/*
 * Checks YearHeaderStr.GetText, which formats a year header from a year, a month, a pattern, a
 * calendar mode and a flag.
 */
using GrapeCity.Windows.InputMan.Internal;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class YearHeaderStrTests
    {
        [Fact]
        public void EraAndEraYearUseTheMonthEnd()
        {
            // The era and the era year come from the end of the given month: May 2019 gives R01
            // and April 2019 gives H31.
            Assert.Equal("R01", YearHeaderStr.GetText(2019, 5, "gee", CalendarMode.Year, false));
            Assert.Equal("H31", YearHeaderStr.GetText(2019, 4, "gee", CalendarMode.Year, false));
        }

        [Fact]
        public void KeywordsOutsideTheModeStayLiteral()
        {
            // In Year mode MM stays literal while yyyy prints the year; with the flag set, yy
            // stays literal and MM prints the month; in Day mode both are formatted.
            Assert.Equal("2024.MM", YearHeaderStr.GetText(2024, 3, "yyyy.MM", CalendarMode.Year, false));
            Assert.Equal("yy03", YearHeaderStr.GetText(2024, 3, "yyMM", CalendarMode.Year, true));
            Assert.Equal("2024.03", YearHeaderStr.GetText(2024, 3, "yyyy.MM", CalendarMode.Day, false));
        }

        [Fact]
        public void OutOfRangeYearSkipsTheEra()
        {
            // Year 10000 has no era, so the pattern yields just the plain year.
            Assert.Equal("10000", YearHeaderStr.GetText(10000, 1, "ge", CalendarMode.Year, false));
        }
    }
}
