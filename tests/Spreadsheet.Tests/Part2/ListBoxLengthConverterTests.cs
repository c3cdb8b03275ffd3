/*
 * Exercises ListBoxLengthConverter and ListBoxLength: parsing text into a length with an Auto,
 * Pixel or Star unit, printing it back as a string, and reading a length from XML. From runs the
 * converter with the invariant culture and no type descriptor context, so every parse here is
 * independent of culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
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
        public void NamedAndPlainTexts()
        {
            Assert.Equal(ListBoxLengthUnitType.Auto, From("auto").UnitType);
            Assert.Equal(ListBoxLengthUnitType.Pixel, From("40").UnitType);
            // A negative pixel count is expected to be refused with some ArgumentException
            // subtype, hence ThrowsAny rather than Throws.
            Assert.ThrowsAny<ArgumentException>(() => From("-1"));
        }

        [Fact]
        public void UnitStarPrintsBare()
        {
            Assert.Equal(2.5, From("2.5*").Value);
            ListBoxLengthConverter converter = new ListBoxLengthConverter();
            // Surrounding spaces are trimmed and a lone star means a star of value 1, which prints
            // back as a bare star with no number.
            Assert.Equal("*", converter.ConvertTo(null, CultureInfo.InvariantCulture, From(" * "), typeof(string)));
            // Only string is a supported target type, so asking for int must fail.
            Assert.Throws<NotSupportedException>(() => converter.ConvertTo(null, CultureInfo.InvariantCulture, From("1*"), typeof(int)));
        }

        [Fact]
        public void ReadXmlSkipsUnknownContentAndStopsOnItsEndTag()
        {
            XmlReader reader = XmlReader.Create(new StringReader(
                "<list><length unitValue=\"2\" unitType=\"2\"><extra><x/></extra></length><next/></list>"));
            // ReadXml starts with the reader on the length start element; unitType 2 is expected
            // to mean Star.
            reader.ReadToDescendant("length");
            ListBoxLength length = new ListBoxLength();
            length.ReadXml(reader);
            Assert.Equal(ListBoxLengthUnitType.Star, length.UnitType);
            // After ReadXml the reader must rest on the length end tag, with the unknown extra
            // subtree skipped, so the caller's next Read reaches the sibling.
            Assert.Equal(XmlNodeType.EndElement, reader.NodeType);
            reader.Read();
            Assert.Equal("next", reader.Name);
        }
    }
}
