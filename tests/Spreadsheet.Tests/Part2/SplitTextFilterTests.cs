/*
 * Checks SplitTextFilter, whose format is split at the caret into allowed kinds and excluded
 * kinds; a character must match the first part and not the second, so 9^5 admits 6 but refuses 5
 * and refuses a letter.
 */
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
    }
}
