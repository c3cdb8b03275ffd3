using System.Globalization;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class ClearUndoTests
    {
        private sealed class Typed : ICellType
        {
        }

        [Fact]
        public void UndoingADeleteLeavesACellTypeGivenSinceToAnotherCell()
        {
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            var sheet = (Worksheet)set.Workbooks.Add().ActiveSheet;
            sheet.Cells["C5"].Value = "text";

            // The Delete key clears the selection's values and formulas through the command manager.
            var delete = new RangeActionsCommand(sheet, new[] { new Reference(4, 2, 4, 2) }, ManipulationOptions.Value | ManipulationOptions.Formulas);
            Assert.True(set.CommandManager.Execute(delete, sheet.Workbook).Success);
            // The cell type dialog's OK puts its type on the selection outside the command manager.
            var typed = new Typed();
            sheet.Cells["A1"].CellType = typed;

            Assert.True(set.CommandManager.Undo().Success);
            Assert.Equal("text", sheet.Cells["C5"].Value);
            Assert.Same(typed, sheet.Cells["A1"].CellType);
        }
    }
}
