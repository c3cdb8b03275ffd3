using System.Collections.Generic;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class RangeCommandTests
    {
        [Fact]
        public void CutMovesCellsAndUndoPutsThemBack()
        {
            Workbook book = EngineFiles.Open(EngineFiles.EventBudgetPath);
            Worksheet sheet = book.ActiveSheet;
            var manager = book.WorkbookSet.CommandManager;
            object venue = sheet.Cells["A4"].Value;

            var cut = new RangeActionsCommand(sheet, 3, 0, 1, 1, sheet, 20, 5, ManipulationOptions.All, RangeActionsCommand.Actions.Cut, true);
            Assert.True(manager.Execute(cut, book).Success);
            Assert.Equal(venue, sheet.Cells["F21"].Value);
            Assert.Null(sheet.Cells["A4"].Value);

            manager.Undo();
            Assert.Equal(venue, sheet.Cells["A4"].Value);
            Assert.Null(sheet.Cells["F21"].Value);

            // Cut to another sheet: undo puts the source cells back too.
            var other = (Worksheet)book.Worksheets.Add();
            var cutAcross = new RangeActionsCommand(sheet, 3, 0, 1, 1, other, 0, 0, ManipulationOptions.All, RangeActionsCommand.Actions.Cut, true);
            Assert.True(manager.Execute(cutAcross, book).Success);
            Assert.Equal(venue, other.Cells["A1"].Value);
            manager.Undo();
            Assert.Equal(venue, sheet.Cells["A4"].Value);
            Assert.Null(other.Cells["A1"].Value);
        }

        [Fact]
        public void CellEditIsUndoneAndRefusedOnLockedCells()
        {
            Workbook book = EngineFiles.Open(EngineFiles.EventBudgetPath);
            Worksheet sheet = book.ActiveSheet;
            var manager = book.WorkbookSet.CommandManager;
            double total = (double)sheet.Cells["B12"].Value;

            Assert.True(manager.Execute(new CellEditCommand(sheet, 4, 1, 2000.0, false, false), book).Success);
            Assert.NotEqual(total, (double)sheet.Cells["B12"].Value);
            manager.Undo();
            Assert.Equal(total, (double)sheet.Cells["B12"].Value, 6);

            ((ISheet)sheet).Protect(null);
            CommandResult refused = manager.Execute(new CellEditCommand(sheet, 11, 1, "=1", true, false), book);
            Assert.False(refused.Success);
            Assert.Equal(total, (double)sheet.Cells["B12"].Value, 6);
        }

        [Fact]
        public void ProtectedSheetRefusesToMergeLockedCells()
        {
            Workbook book = EngineFiles.Open(EngineFiles.EventBudgetPath);
            Worksheet sheet = book.ActiveSheet;
            ((ISheet)sheet).Protect(null);
            var merge = new RangeActionsCommand(sheet, new[] { new Reference(3, 0, 3, 1) }, RangeActionsCommand.MergeOption.MergeCenter);

            CommandResult result = book.WorkbookSet.CommandManager.Execute(merge, book);

            Assert.False(result.Success);
            Assert.NotNull(result.CustomData);
            Assert.NotEqual(true, sheet.Cells["A4:B4"].MergeCells);
        }

        [Fact]
        public void GroupCollapseAndResizeUndoInOrder()
        {
            Workbook book = EngineFiles.Open(EngineFiles.EventBudgetPath);
            Worksheet sheet = book.ActiveSheet;
            var manager = book.WorkbookSet.CommandManager;

            manager.Execute(new RowColumnActionsCommand(false, sheet, 4, 6, true), book);
            manager.Execute(new RowColumnActionsCommand(sheet, 7, -1, 7, -1, true), book);
            Assert.Equal(0, sheet.LayoutManager.GetRowHeight(5));
            Assert.NotEqual(0, sheet.LayoutManager.GetRowHeight(7));

            var sizes = new List<System.Tuple<Reference[], int>> { System.Tuple.Create(new[] { new Reference(-1, 1, -1, 1) }, 0) };
            manager.Execute(new RowColumnActionsCommand(true, sheet, 0, sizes), book);
            Assert.Equal(0, sheet.LayoutManager.GetColumnWidth(1));

            manager.Undo();
            Assert.NotEqual(0, sheet.LayoutManager.GetColumnWidth(1));
            manager.Undo();
            Assert.NotEqual(0, sheet.LayoutManager.GetRowHeight(5));
        }
    }
}
