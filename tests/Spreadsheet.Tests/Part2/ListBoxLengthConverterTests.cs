using System;
using System.Globalization;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class ListBoxLengthConverterTests
    {
        private static ListBoxLength From(string text)
        {
            return (ListBoxLength)new ListBoxLengthConverter().ConvertFrom(null, CultureInfo.InvariantCulture, text);
        }

        [Fact]
        public void StarTextGivesAWeight()
        {
            Assert.Equal(ListBoxLengthUnitType.Star, From("2.5*").UnitType);
            Assert.Equal(2.5, From("2.5*").Value);
            Assert.Equal(1.0, From(" * ").Value);
        }

        [Fact]
        public void NamedAndPlainTexts()
        {
            Assert.Equal(ListBoxLengthUnitType.Auto, From("auto").UnitType);
            Assert.Equal(ListBoxLengthUnitType.Pixel, From("40").UnitType);
            Assert.ThrowsAny<ArgumentException>(() => From("-1"));
        }

        [Fact]
        public void UnitStarPrintsBare()
        {
            ListBoxLengthConverter converter = new ListBoxLengthConverter();
            Assert.Equal("*", converter.ConvertTo(null, CultureInfo.InvariantCulture, From("1*"), typeof(string)));
            Assert.Throws<NotSupportedException>(() => converter.ConvertTo(null, CultureInfo.InvariantCulture, From("1*"), typeof(int)));
        }
    }
}
