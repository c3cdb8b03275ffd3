/*
 * Checks how the control picks references into a formula and moves keys on the new data row.
 * WorksheetSelectionAdapter.PickedReference turns a drag from one corner to another into a
 * reference, widened to whole columns or rows when a header is picked.
 * CellNavigation.AdjustRangeReference is driven from the new data row of a list-bound sheet.
 */
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.CalcEngine;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Views;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Adapters;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    /// <summary>The control's input rules: references picked into a formula, keys on the new data row.</summary>
    public class ControlInputTests
    {
        [Fact]
        public void AReferencePickedOnAHeaderIsTheWholeColumnsOrRows()
        {
            // The picked RangeReference is turned into A1 text by
            // FormulaEngine.UnparseA1Reference.
            string Picked(int row, int column, int row2, int column2, bool wholeRows, bool wholeColumns) =>
                FormulaEngine.UnparseA1Reference(WorksheetSelectionAdapter.PickedReference(row, column, row2, column2, wholeRows, wholeColumns));

            // With wholeColumns the rows are dropped, so row 499 of column C becomes C:C. Corners
            // come in either order: columns 2 and 0 become A:C, and rows 4 and 2 become the
            // one-based 3:5. With neither flag set, (2,1) and (0,0) give A1:B3.
            Assert.Equal("C:C", Picked(499, 2, 499, 2, false, true));
            Assert.Equal("A:C", Picked(0, 2, 0, 0, false, true));
            Assert.Equal("3:5", Picked(4, 10, 2, 10, true, false));
            Assert.Equal("A1:B3", Picked(2, 1, 0, 0, false, false));

            // The frame the pick is shown in (its range laid out as the formula layer does) spans
            // every row of the column.
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            var sheet = (Worksheet)((Workbook)set.Workbooks.Add()).ActiveSheet;
            sheet.RowCount = 10;
            sheet.ColumnCount = 5;
            // On a sheet of 10 rows, the whole-column pick for C maps to the view frame covering
            // rows 0 to 9 of column 2.
            RangeReference column = WorksheetSelectionAdapter.PickedReference(4, 2, 4, 2, false, true);
            Assert.True(new LayoutData(sheet, 100, double.MaxValue).ConvertModelReferenceToViewReference(
                new Reference(column.Row, column.Column, column.Row2, column.Column2), out Reference frame));
            Assert.Equal(new Reference(0, 2, 9, 2), frame);
        }

        [Fact]
        public void KeysOnTheNewDataRowMoveAlongItsColumns()
        {
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            var sheet = (Worksheet)((Workbook)set.Workbooks.Add()).ActiveSheet;
            sheet.RowCount = 3;
            sheet.ColumnCount = 5;
            sheet.Cells[0, 3].Value = "x";
            sheet.DataManager.DataSource = new List<string> { "a", "b", "c" };
            var layout = new LayoutData(sheet, 100, double.MaxValue);
            // int.MaxValue - 1 is the row index the new data row takes, as Enter returns in
            // CellNavigationTests.
            const int newRow = int.MaxValue - 1;
            (int, int) Key(Direction direction, bool nextCell, bool isFormula = false)
            {
                RangeReference next = CellNavigation.AdjustRangeReference(sheet, layout, direction,
                    new RangeReference(newRow, 1, CellRelation.None), newRow, 1, nextCell, isFormula);
                return (next.Row, next.Column);
            }

            // Enter-style moves step one column. Ctrl-style moves run to the row's ends, 0 and 4,
            // and are not stopped by the x in row 0, column 3.
            Assert.Equal((newRow, 2), Key(Direction.Right, true));
            Assert.Equal((newRow, 0), Key(Direction.Left, true));
            Assert.Equal((newRow, 4), Key(Direction.Right, false));
            Assert.Equal((newRow, 0), Key(Direction.Left, false));
            // While a formula is edited, the move returns row and column -2 instead of a cell on
            // the new row.
            Assert.Equal((-2, -2), Key(Direction.Right, true, true));
        }
    }
}
