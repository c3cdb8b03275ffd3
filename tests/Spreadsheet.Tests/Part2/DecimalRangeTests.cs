/*
 * Checks DecimalRange, whose Contains accepts partly typed numbers that could still grow into a
 * value within the bounds. Its out overload says which bound a rejected value misses.
 */
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class DecimalRangeTests
    {
        [Fact]
        public void PrefixesOfValuesInRangeAreAcceptedWhileTyping()
        {
            DecimalRange range = new DecimalRange(12.5m, 345.75m);
            // 3, 34 and 345.7 each lead to a value in range, such as 345.75, and 0 is accepted
            // too. 345.8 already passes the maximum, and no further digit brings it back.
            Assert.True(range.Contains(3m));
            Assert.True(range.Contains(34m));
            Assert.True(range.Contains(345.7m));
            Assert.True(range.Contains(0m));
            Assert.False(range.Contains(345.8m));
        }

        [Fact]
        public void RejectedValuesSayWhichBoundTheyMiss()
        {
            DecimalRange range = new DecimalRange(12.5m, 345.75m);
            // 400 is past the maximum, so only above is set.
            Assert.False(range.Contains(400m, out bool below, out bool above));
            Assert.False(below);
            Assert.True(above);
            // -5 falls short of the minimum, so only below is set.
            Assert.False(range.Contains(-5m, out below, out above));
            Assert.True(below);
            Assert.False(above);
        }

        [Fact]
        public void NegativeRangesMatchOnMagnitudes()
        {
            // The bounds are given as -12, then -345, but MinValue reads -345. -3 is accepted
            // because its magnitude can still grow into the range.
            DecimalRange range = new DecimalRange(-12m, -345m);
            Assert.Equal(-345m, range.MinValue);
            Assert.True(range.Contains(-3m));
            // A positive value is above a range that lies wholly below zero.
            Assert.False(range.Contains(5m, out bool below, out bool above));
            Assert.True(above);
        }

        [Fact]
        public void RangesAcrossZeroKeepTheirBounds()
        {
            DecimalRange range = new DecimalRange(-10m, 20m);
            Assert.True(range.Contains(-10m));
            // Across zero the bounds are kept as they are: -11 is below -10 and is not treated as
            // a prefix.
            Assert.False(range.Contains(-11m, out bool below, out bool above));
            Assert.True(below);
            // Lowering MaxValue takes effect at once, so 6 is now rejected.
            range.MaxValue = 5m;
            Assert.False(range.Contains(6m));
        }
    }
}
