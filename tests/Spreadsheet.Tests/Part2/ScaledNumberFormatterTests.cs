/*
 * Checks the scaled number formatter, which is built from pattern text and reports IsValid before
 * Format turns a decimal into text. Bracketed digits after the digit pattern shift the value down,
 * and the text after the colon is added as a suffix.
 */
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class ScaledNumberFormatterTests
    {
        [Fact]
        public void BracketDigitsScaleAndRoundHalfAway()
        {
            ScaledNumberFormatter formatter = new ScaledNumberFormatter("0[000:K]");
            Assert.True(formatter.IsValid);
            Assert.Equal("12K", formatter.Format(12345m));
            // 12500 scales to 12.5, which rounds away from zero to 13, and -12500 rounds to -13.
            Assert.Equal("13K", formatter.Format(12500m));
            Assert.Equal("-13K", formatter.Format(-12500m));
        }

        [Fact]
        public void PointInTheSuffixIsNoDecimalPoint()
        {
            ScaledNumberFormatter formatter = new ScaledNumberFormatter("0[000:K.]");
            Assert.True(formatter.IsValid);
            Assert.Equal("12K.", formatter.Format(12345m));
        }

        [Fact]
        public void GroupSeparatorFollowsThePattern()
        {
            ScaledNumberFormatter formatter = new ScaledNumberFormatter("#,##0[000:K]");
            // 1234567 scales to 1234.567, rounds to 1235, and is grouped as the pattern's comma
            // shows.
            Assert.Equal("1,235K", formatter.Format(1234567m));
            Assert.Equal("-123K", formatter.Format(-123000m));
            // Changing GroupSeparator after construction affects later Format calls.
            formatter.GroupSeparator = " ";
            Assert.Equal("1 235K", formatter.Format(1234567m));
        }

        [Fact]
        public void PatternWithoutColonInBracketsIsInvalid()
        {
            // Each pattern breaks one rule: it lacks the colon and suffix, lacks the scale digits,
            // or has text after the closing bracket.
            Assert.False(new ScaledNumberFormatter("0[000]").IsValid);
            Assert.False(new ScaledNumberFormatter("0[:K]").IsValid);
            Assert.False(new ScaledNumberFormatter("0[000:K]x").IsValid);
        }
    }
}
