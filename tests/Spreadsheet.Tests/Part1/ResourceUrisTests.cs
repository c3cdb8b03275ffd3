using System.Globalization;
using GrapeCity.Wpf.SpreadSheet.Resources;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class ResourceUrisTests
    {
        [Fact]
        public void LocalizedCopiesComeFirstThenThePathAsGiven()
        {
            var candidates = ResourceUris.Candidates("/A;component/Res/x.png", new CultureInfo("ja-JP"));
            Assert.Equal(new[] { "/A;component/Res/ja-JP/x.png", "/A;component/Res/ja/x.png", "/A;component/Res/x.png" }, candidates);
            Assert.Equal(new[] { "x.png" }, ResourceUris.Candidates("x.png", CultureInfo.InvariantCulture));
        }

    }
}
