/*
 * Checks that NumberFormatCategory.Find puts a format code in the first category that accepts it.
 * The cases cover one code for each named category, plus codes that only Custom takes. A null code
 * falls to General. The two codes with quoted text end in Custom.
 */
using GrapeCity.Wpf.SpreadSheet.Dialogs.FormatCell;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class NumberFormatCategoryTests
    {
        [Theory]
        [InlineData(null, "General")]
        [InlineData("0.00", "Number")]
        [InlineData("#,##0;(#,##0)", "Number")]
        [InlineData("$#,##0.00", "Currency")]
        [InlineData("_($* #,##0.00_);_($* (#,##0.00);_($* \"-\"??_);_(@_)", "Accounting")]
        [InlineData("yyyy-mm-dd", "Date")]
        [InlineData("h:mm:ss AM/PM", "Time")]
        [InlineData("0.00%", "Percentage")]
        [InlineData("# ?/?", "Fraction")]
        [InlineData("0.00E+00", "Scientific")]
        [InlineData("@", "Text")]
        // "m" is a month beside days, a minute beside hours; quoted text is not read as date parts.
        [InlineData("mmm", "Date")]
        [InlineData("[h]:mm", "Time")]
        [InlineData("0 \"days\"", "Custom")]
        [InlineData("[Red]0.0\"kg\"", "Custom")]
        public void CodeFallsInFirstCategoryThatAcceptsIt(string code, string category)
        {
            // Find hands back a category object and only its Name is compared, so even a null code
            // must yield a category rather than null.
            Assert.Equal(category, NumberFormatCategory.Find(code).Name);
        }
    }
}
