/*
 * Checks TextFilter.Check, which reads from the text at index and returns the admitted characters,
 * possibly converted, or an empty string when they are refused, moving index past what it read.
 * The Check helper starts index at 0 for single-character cases.
 */
using System;
using GrapeCity.Windows.Text.Filters;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class TextFilterTests
    {
        private static string Check(CharacterFilter filter, string text)
        {
            int index = 0;
            return filter.Check(text, ref index);
        }

        [Fact]
        public void CaretFormatExcludesTheListedKinds()
        {
            // A leading caret makes the format a list of excluded kinds: the upper-case A and the
            // digit are refused, while lower-case b, in neither kind, passes.
            TextFilter filter = new TextFilter { Format = "^A9" };
            Assert.Equal("", Check(filter, "A"));
            Assert.Equal("", Check(filter, "7"));
            Assert.Equal("b", Check(filter, "b"));
        }

        [Fact]
        public void WidthIsPartOfTheKind()
        {
            // A full-width keyword admits only full-width characters, so the half-width B is
            // refused.
            TextFilter filter = new TextFilter { Format = "Ａ" };
            Assert.Equal("Ｂ", Check(filter, "Ｂ"));
            Assert.Equal("", Check(filter, "B"));
        }

        [Fact]
        public void AutoConvertFindsTheAllowedForm()
        {
            // With AutoConvert, the half-width lower-case b is changed into the form the format
            // admits, which is a full-width upper-case letter.
            TextFilter filter = new TextFilter { Format = "Ａ", AutoConvert = true };
            Assert.Equal("Ｂ", Check(filter, "b"));
        }

        [Fact]
        public void AutoConvertTurnsKanaIntoFullWidthKatakana()
        {
            TextFilter filter = new TextFilter { Format = "\uFF2B", AutoConvert = true };
            int index = 0;
            // Two half-width input characters combine into one full-width character, so index
            // moves by 2 and the third character is left for the next call; a kana character from
            // the other script is converted too, but only when AutoConvert is on.
            Assert.Equal("\u30AC", filter.Check("\uFF76\uFF9Ex", ref index));
            Assert.Equal(2, index);
            Assert.Equal("\u30AC", Check(filter, "\u304C"));
            Assert.Equal("", Check(new TextFilter { Format = "\uFF2B" }, "\u304C"));
        }

        [Fact]
        public void LargeKanaFormatRefusesSmallKana()
        {
            TextFilter filter = new TextFilter { Format = "\uFF2E" };
            // A large-kana format admits the large character and refuses its small counterpart.
            Assert.Equal("\u30A2", Check(filter, "\u30A2"));
            Assert.Equal("", Check(filter, "\u30A1"));
        }

        [Fact]
        public void BadFormatThrowsAndKeepsTheOldOne()
        {
            TextFilter filter = new TextFilter { Format = "9" };
            // An unknown keyword throws, and so does a caret anywhere but the start; in both cases
            // the setter keeps the earlier format.
            Assert.Throws<ArgumentException>(() => filter.Format = "9q");
            Assert.Throws<ArgumentException>(() => filter.Format = "A^9");
            Assert.Equal("9", filter.Format);
        }
    }
}
