/*
 * Checks where CellNavigation.AdjustRangeReference moves the selection from a start cell in a
 * given direction. When nextCell is false it behaves as Ctrl+arrow, jumping along runs of filled
 * cells. When nextCell is true it behaves as Enter, stepping one cell. Each test builds its own
 * sheet, fills, merges or hides cells, and compares the returned row and column pair. A LayoutData
 * over that sheet supplies what is hidden and merged.
 */
using System.Collections.Generic;
using System.Globalization;
using GrapeCity.CalcEngine;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Views;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    /// <summary>The step rules the navigation keys follow (Ctrl+arrow jumps, Enter steps).</summary>
    public class CellNavigationTests
    {
        /// <summary>
        /// Each call makes a new workbook set with invariant culture, so no test sees another's
        /// cells.
        /// </summary>
        private static Worksheet Sheet()
        {
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            return (Worksheet)((Workbook)set.Workbooks.Add()).ActiveSheet;
        }

        private static (int, int) Jump(Worksheet sheet, Direction direction, int row, int column, bool nextCell = false)
        {
            // The start range is the single start cell. The trailing false is the isFormula flag,
            // so these jumps are never made while a formula is being edited.
            RangeReference next = CellNavigation.AdjustRangeReference(sheet, new LayoutData(sheet, 100, double.MaxValue), direction,
                new RangeReference(row, column, CellRelation.None), row, column, nextCell, false);
            return (next.Row, next.Column);
        }

        [Fact]
        public void CtrlArrowStopsAtTheEndOfAFilledRunThenAtTheNextFilledCellThenAtTheSheetEdge()
        {
            var sheet = Sheet();
            foreach (int row in new[] { 0, 1, 2, 5 })
            {
                sheet.Cells[row, 0].Value = 1.0;
            }

            // Column A holds rows 0, 1, 2 and 5. From 0, inside the run, Down stops at the run's
            // end, 2. From 2 it jumps over the gap to 5. From 5 nothing lies below, so it goes to
            // the last row. Up mirrors this: 5 goes to 2, and 2 goes to 0.
            Assert.Equal((2, 0), Jump(sheet, Direction.Down, 0, 0));
            Assert.Equal((5, 0), Jump(sheet, Direction.Down, 2, 0));
            Assert.Equal((sheet.RowCount - 1, 0), Jump(sheet, Direction.Down, 5, 0));
            Assert.Equal((2, 0), Jump(sheet, Direction.Up, 5, 0));
            Assert.Equal((0, 0), Jump(sheet, Direction.Up, 2, 0));
        }

        [Fact]
        public void EnterFromTheLastBoundRowStepsOntoTheNewDataRowOnlyWhereNewItemsCanBeAdded()
        {
            var sheet = Sheet();
            // With three rows, row 2 is the last bound row.
            sheet.RowCount = 3;
            var layout = new LayoutData(sheet, 100, double.MaxValue);
            RangeReference Enter(bool isFormula) => CellNavigation.AdjustRangeReference(sheet, layout, Direction.Down,
                new RangeReference(2, 1, CellRelation.None), 2, 1, true, isFormula);

            sheet.DataManager.DataSource = new List<string> { "a", "b", "c" };
            // A List can take new items, so Enter from row 2 goes to the new data row, indexed
            // int.MaxValue - 1. While a formula is edited, the move yields an empty reference
            // instead.
            Assert.Equal((2147483646, 1), (Enter(false).Row, Enter(false).Column));
            Assert.True(Enter(true).IsEmpty());

            // An array is fixed-size, so no new row is offered and Enter stays on row 2.
            sheet.DataManager.DataSource = new[] { "a", "b", "c" };
            Assert.Equal((2, 1), (Enter(false).Row, Enter(false).Column));
        }

        [Fact]
        public void CtrlArrowAcrossARowSkipsHiddenColumns()
        {
            var sheet = Sheet();
            sheet.Cells[0, 4].Value = "x";
            // Width 0 hides every column from F to the last.
            sheet.LayoutManager.SetColumnWidth(5, sheet.ColumnCount - 1, 0);

            // Right from A stops at the filled E. From E only hidden columns remain, so it stays
            // at 4. Left from E runs to column 0.
            Assert.Equal((0, 4), Jump(sheet, Direction.Right, 0, 0));
            Assert.Equal((0, 4), Jump(sheet, Direction.Right, 0, 4));
            Assert.Equal((0, 0), Jump(sheet, Direction.Left, 0, 4));
        }

        [Fact]
        public void EnterLeavesAMergedBlockBelowItsLastRow_EntersOneAtItsAnchorAndSkipsHiddenRows()
        {
            var sheet = Sheet();
            // B2:B3 covers rows 1–2 of column 1. A5:B6 covers rows 4–5 of columns 0–1. Row index 6
            // is hidden with height 0.
            sheet.Cells["B2:B3"].Merge();
            sheet.Cells["A5:B6"].Merge();
            sheet.LayoutManager.SetRowHeight(6, 6, 0);

            // B1 goes to the B2 anchor. The anchor leaves below the merge's last row, to row 3.
            // Row 3 steps into A5:B6 and lands on its anchor (4,0). That anchor leaves below row 5
            // and skips hidden row 6, arriving at 7.
            Assert.Equal((1, 1), Jump(sheet, Direction.Down, 0, 1, true));
            Assert.Equal((3, 1), Jump(sheet, Direction.Down, 1, 1, true));
            Assert.Equal((4, 0), Jump(sheet, Direction.Down, 3, 1, true));
            Assert.Equal((7, 0), Jump(sheet, Direction.Down, 4, 0, true));
        }
    }
}
