using System.Globalization;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Adapters;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    /// <summary>A drag of the selection's fill handle: the cells it fills and the command run on release.</summary>
    public class FillHandleTests
    {
        private static Worksheet NewSheet(out WorkbookSet set)
        {
            set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            return (Worksheet)set.Workbooks.Add().ActiveSheet;
        }

        /// <summary>Releases the handle of the selection over the cell (row, column), as the adapter does.</summary>
        private static CommandResult Drag(WorkbookSet set, Worksheet sheet, Reference selection, int row, int column)
        {
            var command = new RangeActionsCommand(sheet, selection, DragFillAdapter.FillRange(selection, row, column));
            return set.CommandManager.Execute(command, sheet.Workbook);
        }

        [Fact]
        public void DraggingTheHandleDownRepeatsTheFormulaAndUndoRemovesIt()
        {
            var sheet = NewSheet(out var set);
            sheet.Cells["B1"].Value = 1;
            sheet.Cells["B2"].Formula = "=B1*2";

            // B2's handle dragged to B4 (a little to the right of the column, which counts less).
            Assert.True(Drag(set, sheet, new Reference(1, 1, 1, 1), 3, 2).Success);
            Assert.Equal("=B2*2", sheet.Cells["B3"].Formula);
            Assert.Equal("=B3*2", sheet.Cells["B4"].Formula);
            Assert.Equal(8.0, sheet.Cells["B4"].Value);
            Assert.Null(sheet.Cells["C3"].Value);

            Assert.True(set.CommandManager.Undo().Success);
            Assert.Null(sheet.Cells["B3"].Value);
            Assert.Null(sheet.Cells["B4"].Value);
            Assert.Equal("=B1*2", sheet.Cells["B2"].Formula);
        }

        [Fact]
        public void AFillUpwardEndsWithTheSelectionsLastRowNextToIt()
        {
            var sheet = NewSheet(out var set);
            sheet.Cells["B5"].Value = "a";
            sheet.Cells["B6"].Value = "b";

            Assert.Equal(Reference.Empty, DragFillAdapter.FillRange(new Reference(4, 1, 5, 1), 5, 1));
            Assert.True(Drag(set, sheet, new Reference(4, 1, 5, 1), 1, 1).Success);
            Assert.Equal(new object[] { "b", "a", "b" }, new[] { sheet.Cells["B2"].Value, sheet.Cells["B3"].Value, sheet.Cells["B4"].Value });
        }

        [Fact]
        public void AProtectedSheetRefusesAFillFromALockedCell()
        {
            // The viewer's protection: all but B4:B10 locked.
            var sheet = NewSheet(out var set);
            sheet.Cells["B3"].Value = "locked";
            sheet.Cells["B4:B10"].Locked = false;
            ((ISheet)sheet).Protect(null);

            CommandResult result = Drag(set, sheet, new Reference(2, 1, 2, 1), 3, 1);
            Assert.False(result.Success);
            Assert.NotNull(result.CustomData);
            Assert.Null(sheet.Cells["B4"].Value);
        }
    }
}
