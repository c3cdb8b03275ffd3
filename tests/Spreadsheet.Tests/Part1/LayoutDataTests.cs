/*
 * Checks the format LayoutData.CreateRowData gives a row for drawing. One test uses a header row
 * of the sheet. The other uses a solid row fill read from a file written with ClosedXML.
 */
using System.Globalization;
using System.IO;
using ClosedXML.Excel;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Views;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class LayoutDataTests
    {
        private static Worksheet NewSheet()
        {
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            return (Worksheet)((Workbook)set.Workbooks.Add()).ActiveSheet;
        }

        [Fact]
        public void AHeaderRowTakesItsOwnersNormalStyle()
        {
            var sheet = NewSheet();
            var layout = new LayoutData(sheet, 100, double.MaxValue);

            // A row of the row header is drawn with the workbook's Normal style font.
            var data = layout.CreateRowData(sheet.RowHeader, 4);

            Assert.True(sheet.Workbook.Styles.NormalStyle.Font == data.Format.Font);
        }

        [Fact]
        public void ASolidFillFromAFileIsItsOpaqueColourWithNoPatternColour()
        {
            // The temp file is deleted right after Open, so the workbook must be fully read during
            // Open.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xlsx");
            using (var xl = new XLWorkbook())
            {
                var fill = xl.AddWorksheet("Sheet1").Row(3).Style.Fill;
                fill.PatternType = XLFillPatternValues.Solid;
                // The colour's alpha byte is zero. Row(3) in ClosedXML is one-based, which is
                // model row 2 below.
                fill.BackgroundColor = XLColor.FromArgb(0x00DDEBF7);
                xl.SaveAs(path);
            }
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            var sheet = (Worksheet)((Workbook)set.Workbooks.Open(path)).ActiveSheet;
            File.Delete(path);

            var data = new LayoutData(sheet, 100, double.MaxValue).CreateRowData(sheet, 2);

            Assert.Equal(PatternType.Solid, data.Format.Fill.PatternType);
            // Once read, the solid fill has no pattern colour, and its background is the opaque
            // RGB despite the zero alpha.
            Assert.True(data.Format.Fill.PatternColor.IsEmpty());
            Assert.True(Color.FromArgb(0xDD, 0xEB, 0xF7) == data.Format.Fill.BackgroundColor);
        }
    }
}
