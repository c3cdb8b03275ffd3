/*
 * Checks DoubleWithAutoTypeConverter, which maps the word auto to NaN and back, and otherwise
 * converts doubles using the culture it is given.
 */
using System;
using System.Globalization;
using DevComponents.WPF.Controls;
using Xunit;

namespace Spreadsheet.Tests.Part3
{
    public class DoubleWithAutoTypeConverterTests
    {
        [Fact]
        public void AutoStandsForNaNBothWays()
        {
            var converter = new DoubleWithAutoTypeConverter();
            // Parsing ignores case and trims spaces; NaN prints back as Auto with a capital A.
            Assert.True(double.IsNaN((double)converter.ConvertFrom(null, CultureInfo.InvariantCulture, " auto ")));
            Assert.Equal("Auto", converter.ConvertTo(null, CultureInfo.InvariantCulture, double.NaN, typeof(string)));
        }

        [Fact]
        public void NumbersFollowTheCulture()
        {
            var converter = new DoubleWithAutoTypeConverter();
            // A cloned culture with a comma for decimals shows that ConvertFrom uses the culture
            // argument: 1,5 reads as 1.5.
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            Assert.Equal(1.5, converter.ConvertFrom(null, comma, "1,5"));
            Assert.Equal("2.25", converter.ConvertTo(null, CultureInfo.InvariantCulture, 2.25, typeof(string)));
            // Text that is neither a number nor auto throws FormatException.
            Assert.Throws<FormatException>(() => converter.ConvertFrom(null, CultureInfo.InvariantCulture, "wide"));
        }
    }
}
