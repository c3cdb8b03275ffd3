/*
 * HeaderText.IndexToLetter turns a one-based column number into letters where A–Z are 1–26 and
 * there is no zero digit. So 27 is AA, 702 is ZZ, 703 is AAA and 16384 is XFD, while 0 gives an
 * empty string.
 */
using GrapeCity.Wpf.SpreadSheet;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class HeaderTextTests
    {
        [Theory]
        [InlineData(1, "A")]
        [InlineData(26, "Z")]
        [InlineData(27, "AA")]
        [InlineData(52, "AZ")]
        [InlineData(702, "ZZ")]
        [InlineData(703, "AAA")]
        [InlineData(16384, "XFD")]
        [InlineData(0, "")]
        public void ColumnNumbersBecomeHeaderLetters(int number, string letters)
        {
            Assert.Equal(letters, HeaderText.IndexToLetter(number));
        }
    }
}
