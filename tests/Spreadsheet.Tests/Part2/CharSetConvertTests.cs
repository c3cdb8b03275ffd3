/*
 * Checks ConvertedCharSet, which builds a set of character forms that compare equal, and its
 * enumerator over those forms.
 */
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class CharSetConvertTests
    {
        [Fact]
        public void HalfWidthKanaJoinsItsSoundMark()
        {
            // The two-character input keeps both characters. It still equals the set built from
            // the single character on the next line.
            ConvertedCharSet set = ConvertedCharSet.Create("\uFF76\uFF9E", 0);
            Assert.Equal(2, set.Characters.Length);
            Assert.Equal(ConvertedCharSet.Create("\u304C", 0), set);
        }

        [Fact]
        public void LetterFormsCompareEqual()
        {
            // Sets made from different forms of the same letter are equal; a different letter is
            // not.
            Assert.Equal(ConvertedCharSet.Create('a'), ConvertedCharSet.Create('\uFF21'));
            Assert.NotEqual(ConvertedCharSet.Create('a'), ConvertedCharSet.Create('b'));
        }

        [Fact]
        public void KanaEnumeratorListsEveryForm()
        {
            ElementEnumerator e = ConvertedCharSet.Create('\u3083').CreateEnumerator();
            string all = "";
            while (e.MoveNext())
            {
                all += new string(e.Current) + "|";
            }
            // The six forms come out in a fixed order, each followed by the separator the loop
            // adds.
            Assert.Equal("\u3083|\u3084|\u30E3|\u30E4|\uFF6C|\uFF94|", all);
        }
    }
}
