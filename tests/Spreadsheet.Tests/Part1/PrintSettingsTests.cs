using GrapeCity.Wpf.SpreadSheet.Printing;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class PrintSettingsTests
    {
        [Fact]
        public void PageLimitsAreInclusiveAndMinusOneMeansNone()
        {
            var all = new PrintSettings();
            Assert.True(all.IncludesPage(1) && all.IncludesPage(500));

            var some = new PrintSettings { FromPage = 2, ToPage = 3 };
            Assert.Equal(new[] { false, true, true, false }, new[] { some.IncludesPage(1), some.IncludesPage(2), some.IncludesPage(3), some.IncludesPage(4) });

            var from = new PrintSettings { FromPage = 4 };
            Assert.False(from.IncludesPage(3));
            Assert.True(from.IncludesPage(99));
        }
    }
}
