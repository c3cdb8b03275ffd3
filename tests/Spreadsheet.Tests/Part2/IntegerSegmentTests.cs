/*
 * Checks how IntegerSegment.SetText reads digits from the front of a string and hands back what it
 * did not use through the ref argument.
 */
using System;
using GrapeCity.Windows.Text;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class IntegerSegmentTests
    {
        [Fact]
        public void SetTextTakesItsDigitsAndLeavesTheRest()
        {
            IntegerSegment segment = new IntegerSegment(2, 1, 12);
            string text = "073";
            // From "073" it reads "07" as 7 and leaves "3" in text for the caller.
            Assert.Equal(OperationResult.Success, segment.SetText(ref text));
            Assert.Equal(7, segment.Value);
            Assert.Equal("3", text);
        }

        [Fact]
        public void OutOfRangeOrNonDigitTextFails()
        {
            IntegerSegment segment = new IntegerSegment(2, 1, 12);
            string tooBig = "13";
            string letter = "1x";
            // 13 is past the upper bound of 12, and "1x" holds a letter, so both calls fail.
            Assert.Equal(OperationResult.Fail, segment.SetText(ref tooBig));
            Assert.Equal(OperationResult.Fail, segment.SetText(ref letter));
            // A failed call leaves the ref string as it was.
            Assert.Equal("13", tooBig);
        }
    }
}
