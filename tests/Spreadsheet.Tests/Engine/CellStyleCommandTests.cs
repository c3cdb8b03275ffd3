using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class CellStyleCommandTests
    {
        [Fact]
        public void NewStyleIsAddedAppliedAndUndone()
        {
            Workbook book = EngineFiles.Open(EngineFiles.EventBudgetPath);
            Worksheet sheet = book.ActiveSheet;
            var manager = book.WorkbookSet.CommandManager;
            var format = new StyleFormat { NumberFormatCode = "0.0%" };

            manager.Execute(new CellStyleCommand(book, "Normal", format, "Share", CellStyleCommand.IncludeStyle.Number), book);
            Assert.True(book.Styles["Share"].IncludeNumber);
            Assert.False(book.Styles["Share"].IncludeFont);
            manager.Execute(CellStyleCommand.Apply(sheet, new[] { new Reference(20, 0, 20, 0) }, "Share"), book);
            Assert.Equal("0.0%", sheet.Cells["A21"].NumberFormat);
            Assert.Equal("Share", sheet.Cells["A21"].Style.Name);

            manager.Undo();
            Assert.NotEqual("0.0%", sheet.Cells["A21"].NumberFormat);
            Assert.Equal("Normal", sheet.Cells["A21"].Style.Name);
            manager.Undo();
            Assert.Null(book.Styles["Share"]);
            Assert.NotNull(book.Styles["Normal"]);
        }
    }
}
