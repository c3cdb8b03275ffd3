using System;
using System.Globalization;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class CultureAwareComparerTests
    {
        [Fact]
        public void TextSortsByCultureAndCaseOtherValuesByTheirOwnOrder()
        {
            var comparer = new CultureAwareComparer(CultureInfo.InvariantCulture);
            // Culture order puts "a" before "B" (ordinal order would not); case still counts.
            Assert.True(comparer.Compare("a", "B") < 0);
            Assert.NotEqual(0, comparer.Compare("a", "A"));
            Assert.True(comparer.Compare(2.5, 10.0) < 0);
            Assert.Throws<ArgumentException>(() => comparer.Compare(new object(), new object()));
        }
    }
}
