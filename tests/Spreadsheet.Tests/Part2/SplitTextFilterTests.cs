using System;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class SplitTextFilterTests
    {
        [Fact]
        public void ExcludePartWinsOverIncludePart()
        {
            SplitTextFilter filter = new SplitTextFilter { Format = "9^5" };
            Assert.False(filter.Accepts('5'));
            Assert.True(filter.Accepts('6'));
            Assert.False(filter.Accepts('a'));
        }

        [Fact]
        public void SecondCaretThrowsAndKeepsTheFilter()
        {
            SplitTextFilter filter = new SplitTextFilter { Format = "9" };
            Assert.Throws<ArgumentException>(() => filter.Format = "^9^a");
            Assert.Equal("9", filter.Format);
            Assert.True(filter.Accepts('3'));
        }
    }
}
