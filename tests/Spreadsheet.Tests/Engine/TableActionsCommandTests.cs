using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class TableActionsCommandTests
    {
        [Fact]
        public void RenameChecksTheNameAndTogglesUndo()
        {
            Workbook book = EngineFiles.Open(EngineFiles.EventBudgetPath);
            Worksheet sheet = book.ActiveSheet;
            var manager = book.WorkbookSet.CommandManager;
            Table table = sheet.Tables.Add(20, 0, 24, 1, true);

            Assert.False(manager.Execute(new TableActionsCommand(table, "B2"), book).Success);
            Assert.False(manager.Execute(new TableActionsCommand(table, "two words"), book).Success);
            Assert.True(manager.Execute(new TableActionsCommand(table, "Costs"), book).Success);
            Assert.Equal("Costs", table.Name);

            bool totals = table.ShowTotals;
            manager.Execute(new TableActionsCommand(table, TableActions.ToggleTotalRow, !totals), book);
            Assert.Equal(!totals, table.ShowTotals);
            manager.Undo();
            Assert.Equal(totals, table.ShowTotals);
            manager.Undo();
            Assert.NotEqual("Costs", table.Name);
        }

        [Fact]
        public void ReplacingTheStyleClearsCellFormatsUntilUndone()
        {
            Workbook book = EngineFiles.Open(EngineFiles.EventBudgetPath);
            Worksheet sheet = book.ActiveSheet;
            Table table = sheet.Tables.Add(20, 0, 24, 1, true);
            sheet.Cells["A22"].NumberFormat = "0.00%";
            ITableStyle before = table.TableStyle;

            book.WorkbookSet.CommandManager.Execute(TableStyleCommand.Replace(new[] { table }, "TableStyleMedium9"), book);
            Assert.Equal("TableStyleMedium9", table.TableStyle.Name);
            Assert.NotEqual("0.00%", sheet.Cells["A22"].NumberFormat);

            book.WorkbookSet.CommandManager.Undo();
            Assert.Equal(before?.Name, table.TableStyle?.Name);
            Assert.Equal("0.00%", sheet.Cells["A22"].NumberFormat);
            Assert.Equal(1, sheet.Tables.Count);
        }
    }
}
