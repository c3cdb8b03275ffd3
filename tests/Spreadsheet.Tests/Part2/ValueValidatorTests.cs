using System;
using System.ComponentModel;
using GrapeCity.Wpf.SpreadSheet.CellType;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class ValueValidatorTests
    {
        [Fact]
        public void MinimumIsAllowedAndBelowIsRefused()
        {
            ValueValidator._chg(-1, -1, "DefaultActiveFieldIndex");
            var error = Assert.Throws<ArgumentOutOfRangeException>(() => ValueValidator._chg(-2, -1, "DefaultActiveFieldIndex"));
            Assert.Equal("DefaultActiveFieldIndex", error.ParamName);
        }

        [Fact]
        public void UndefinedEnumValueIsRefused()
        {
            ValueValidator._chh(typeof(HighlightText), HighlightText.Field, "HighlightText");
            Assert.Throws<InvalidEnumArgumentException>(() => ValueValidator._chh(typeof(HighlightText), (HighlightText)42, "HighlightText"));
        }
    }
}
