/*
 * Checks DatePatternFormatter.Parse: an empty pattern gives null, and a pattern with a badly
 * formed section throws.
 */
using System;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class DatePatternFormatterTests
    {
        [Fact]
        public void AnEmptyPatternHasNoFormatter()
        {
            Assert.Null(DatePatternFormatter.Parse(""));
            Assert.NotNull(DatePatternFormatter.Parse("{*[yyyy]}"));
        }

        [Fact]
        public void APatternTakesOneFillerAndAFillerOneFieldSection()
        {
            // Two braced sections in one pattern raise a FormatException.
            Assert.Throws<FormatException>(() => DatePatternFormatter.Parse("{*}{-}"));
            // Two bracketed fields inside one section raise an ArgumentException instead.
            Assert.Throws<ArgumentException>(() => DatePatternFormatter.Parse("{[yy][MM]}"));
        }
    }
}
