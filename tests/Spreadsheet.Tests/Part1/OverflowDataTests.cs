/*
 * Checks OverflowData's column spans: which columns a span hides and which stored span a query
 * reaches.
 */
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class OverflowDataTests
    {
        [Theory]
        [InlineData(1, false)]
        [InlineData(2, true)]
        [InlineData(4, true)]
        [InlineData(5, false)]
        public void AnOverflowHidesTheEdgesInsideItsColumnsOnly(int column, bool hidden)
        {
            var data = new OverflowData();
            // For the span 2 to 5, Contains is true for 2 and 4 and false for 1 and 5. Its start
            // column counts as inside, but its end column does not.
            data.Add(2, 5);

            Assert.Equal(hidden, data.Contains(column));
        }

        [Fact]
        public void TheIntersectedRangeIsTheFirstRangeReachingTheQuery()
        {
            var data = new OverflowData();
            data.Add(1, 3);
            data.Add(4, 6);
            data.Add(9, 12);

            // The query 5..8 overlaps 4..6 and nothing else, since 1..3 ends before 5 and 9..12
            // starts after 8.
            var range = data.GetIntersectedRange(5, 8);

            Assert.Equal(4, range.Column);
            Assert.Equal(6, range.Column2);
        }
    }
}
