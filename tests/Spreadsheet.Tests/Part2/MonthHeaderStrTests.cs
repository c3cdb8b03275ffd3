/*
 * Checks MonthHeaderStr.GetText, where the era shown is the one in force at the end of the given
 * month, and a backslash makes the next y literal, so the remaining yyyy prints the full year.
 */
using GrapeCity.Windows.InputMan.Internal;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class MonthHeaderStrTests
    {
        [Fact]
        public void EraOfTheMonthEndIsShown()
        {
            Assert.Equal("\u5e731/01", MonthHeaderStr.GetText(1989, 1, "gge/MM"));
            Assert.Equal("y2024", MonthHeaderStr.GetText(2024, 6, "\\yyyyy"));
        }
    }
}
