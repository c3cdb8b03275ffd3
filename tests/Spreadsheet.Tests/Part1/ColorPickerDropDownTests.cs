using GrapeCity.Wpf.SpreadSheet.Res.Dialogs;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class ColorPickerDropDownTests
    {
        [Fact]
        public void DesignerClassReadsItsEmbeddedResx()
        {
            Assert.Equal("Automatic", ColorPickerDropDown.ColorPickerDropDown_Automatic);
            Assert.Equal("No Color", CustomColorPicker.CustomColorPicker_NoColor);
        }
    }
}
