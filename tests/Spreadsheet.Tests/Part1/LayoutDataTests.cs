using System.Globalization;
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

            var data = layout.CreateRowData(sheet.RowHeader, 4);

            Assert.True(sheet.Workbook.Styles.NormalStyle.Font == data.Format.Font);
        }
    }
}
