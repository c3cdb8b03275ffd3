/*
 * Checks how MaskedSegment.SetText takes characters through its filter and hands back the
 * unconsumed remainder through the ref argument.
 */
using GrapeCity.Windows.Text;
using GrapeCity.Windows.Text.Filters;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class MaskedSegmentTests
    {
        [Fact]
        public void RejectedCharEndsTheSegmentOnceTheMinimumIsMet()
        {
            // Minimum 1, maximum 3, digits only: from 12a4 the segment takes 12 and stops at the
            // refused a, and it succeeds because 2 meets the minimum; unfilled places show as
            // underscores.
            MaskedSegment segment = new MaskedSegment(1, 3, new TextFilter { Format = "9" });
            string text = "12a4";
            Assert.Equal(OperationResult.Success, segment.SetText(ref text));
            Assert.Equal("12", segment.Text.TrimEnd('_'));
            Assert.Equal("a4", text);
        }

        [Fact]
        public void RejectedCharBelowTheMinimumWipesTheSegment()
        {
            // With a minimum of 3, stopping after one digit misses the minimum, so the result is
            // HasInvalid and the segment is left empty.
            MaskedSegment segment = new MaskedSegment(3, 3, new TextFilter { Format = "9" });
            string text = "1a";
            Assert.Equal(OperationResult.HasInvalid, segment.SetText(ref text));
            Assert.Equal(0, segment.CurrentLength);
        }
    }
}
