using System.Globalization;
using GrapeCity.Spreadsheet;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class NumberFormatTests
    {
        [Fact]
        public void NegativeValuesTakeTheSecondSectionAndItsColor()
        {
            var formatter = new NumberFormat("#,##0.00;[Red](#,##0.00)").GetFormatter(CultureInfo.InvariantCulture);

            var negative = formatter.Format(-1234.5, FormatOptions.None);
            var positive = formatter.Format(1234.5, FormatOptions.None);

            Assert.Equal("(1,234.50)", negative.Text);
            Assert.Equal(FormatColorEnum.Red, negative.Color);
            Assert.Equal("1,234.50", positive.Text);
            Assert.Equal(FormatColorEnum.NonUsed, positive.Color);
            Assert.True(formatter.IsFormattedColorForNegativeValues());
            Assert.Equal(2, formatter.GetDecimalPartLength(0));
        }

        [Fact]
        public void TextAndLogicalValuesKeepTheirOwnAlignmentClass()
        {
            var formatter = new NumberFormat("0.00").GetFormatter(CultureInfo.InvariantCulture);

            Assert.Equal(DisplayValueStyle.Normal, formatter.Format((object)"abc", FormatOptions.None).DisplayStyle);
            Assert.Equal(DisplayValueStyle.ForceRight, formatter.Format((object)true, FormatOptions.None).DisplayStyle);
            Assert.Equal(DisplayValueStyle.ConvertedToNumber, formatter.Format((object)3, FormatOptions.None).DisplayStyle);
        }
    }
}
