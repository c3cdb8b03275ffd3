/*
 * Checks LiteralTextFilter with formats that mix keyword characters and literal characters.
 */
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class LiteralTextFilterTests
    {
        [Fact]
        public void OtherCharactersAreLiterals()
        {
            // In the format 9- the 9 admits any digit and the dash, not being a keyword, admits
            // itself; a letter matches neither.
            LiteralTextFilter filter = new LiteralTextFilter { Format = "9-" };
            Assert.True(filter.Accepts('-'));
            Assert.True(filter.Accepts('5'));
            Assert.False(filter.Accepts('a'));
        }

        [Fact]
        public void EscapedLetterAloneAdmitsOnlyItself()
        {
            // The backslash escapes the 9, so it no longer stands for any digit.
            LiteralTextFilter filter = new LiteralTextFilter { Format = "\\9" };
            Assert.True(filter.Accepts('9'));
            Assert.False(filter.Accepts('8'));
        }
    }
}
