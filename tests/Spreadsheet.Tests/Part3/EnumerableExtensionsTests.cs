using System.Collections;
using System.Linq;
using DevComponents.WPF.Controls;
using Xunit;

namespace Spreadsheet.Tests.Part3
{
    public class EnumerableExtensionsTests
    {
        private static IEnumerable Lazy(int n)
        {
            return Enumerable.Range(0, n).Select(i => (object)i);
        }

        [Fact]
        public void CountAndHasItemsWalkLazySequencesAndTakeNull()
        {
            Assert.Equal(3, EnumerableExtensions.Count(Lazy(3)));
            Assert.Equal(0, EnumerableExtensions.Count((IEnumerable)null));
            Assert.True(Lazy(1).HasItems());
            Assert.False(Lazy(0).HasItems());
            Assert.False(((IEnumerable)null).HasItems());
        }
    }
}
