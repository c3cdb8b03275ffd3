using System;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class LiteralSegmentTests
    {
        [Fact]
        public void LineBreaksAreRefused()
        {
            LiteralSegment segment = new LiteralSegment("/");
            Assert.Equal("/", segment.Text);
            Assert.Throws<ArgumentException>(() => segment.LiteralText = "a\nb");
            Assert.Equal("/", segment.LiteralText);
        }
    }
}
