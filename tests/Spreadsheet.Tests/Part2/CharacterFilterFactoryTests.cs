/*
 * Checks that CharacterFilterFactory.CreateFilter makes a filter from a pattern and returns null
 * when the pattern cannot be used.
 */
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class CharacterFilterFactoryTests
    {
        [Fact]
        public void PatternGivesItsFilterAndAnInvalidPatternNone()
        {
            var digits = CharacterFilterFactory.CreateFilter("9");
            Assert.True(digits.Accepts('4'));
            Assert.False(digits.Accepts('x'));
            // An empty pattern still gives a filter, while "^9^a" and null give none.
            Assert.NotNull(CharacterFilterFactory.CreateFilter(string.Empty));
            Assert.Null(CharacterFilterFactory.CreateFilter("^9^a"));
            Assert.Null(CharacterFilterFactory.CreateFilter(null));
        }
    }
}
