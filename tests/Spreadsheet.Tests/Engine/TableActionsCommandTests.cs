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
    }
}
