/*
 * Checks how LayoutModel maps model row indexes to view indexes when rows are hidden, and where
 * each view row starts. Hidden rows take no index and no height, so later rows shift up.
 */
using System.Globalization;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Views;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class LayoutModelTests
    {
        /// <summary>A sheet whose rows 3 and 4 (model 2 and 3) are hidden, all others 20 high.</summary>
        private static LayoutModel RowsWithTwoHidden()
        {
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            var sheet = (Worksheet)((Workbook)set.Workbooks.Add()).ActiveSheet;
            sheet.LayoutManager.SetRowHeight(0, sheet.RowCount - 1, 20);
            sheet.LayoutManager.SetRowHeight(2, 3, 0);
            return new LayoutModel(sheet, 20, 1.0, true, double.MaxValue);
        }

        [Fact]
        public void HiddenRowsTakeNoViewIndexAndNoSpace()
        {
            var model = RowsWithTwoHidden();

            // Model 1 is view 1. Model 4 is view 2 because 2 and 3 are hidden, and view 2 maps
            // back to model 4. View 2 starts after two rows of 20, at 40.
            Assert.Equal(1, model.GetViewIndex(1));
            Assert.Equal(2, model.GetViewIndex(4));
            Assert.Equal(4, model.GetModelIndex(2));
            Assert.Equal(40, model.GetStartPostion(2));
        }

        [Fact]
        public void ARangeInsideOneHiddenGapHasNoViewRange()
        {
            var model = RowsWithTwoHidden();
            // A hidden row returns the bitwise complement of 2, the view index of the row that
            // follows the gap.
            Assert.Equal(~2, model.GetViewIndex(3));
            int row = 2, row2 = 3;
            // Rows 2–3 lie wholly in the gap, so there is no view range. Rows 1–3 shrink to the
            // visible 1–1.
            Assert.False(model.GetViewIndexes(ref row, ref row2));

            row = 1;
            row2 = 3;
            Assert.True(model.GetViewIndexes(ref row, ref row2));
            Assert.Equal((1, 1), (row, row2));
        }
    }
}
