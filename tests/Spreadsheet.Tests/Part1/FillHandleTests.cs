using System.Globalization;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Wpf.SpreadSheet.Dialogs;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Adapters;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    /// <summary>
    /// A drag of the selection's fill handle: the cells it fills and the command run on release. The adapter's
    /// release itself reads the control (a WPF type), so the release's command is built here as it builds it.
    /// </summary>
    public class FillHandleTests
    {
        [Fact]
        public void DraggingTheHandleFillsTheCellsItCrossesWhichTakeTheirRuleThereAloneAndUndoPutsTheRulesBack()
        {
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            var sheet = (Worksheet)set.Workbooks.Add().ActiveSheet;
            sheet.Cells["B5"].Value = 2;
            sheet.Cells["B6"].Value = "b";
            var rule = new DataValidationRuleData { Type = DataValidationType.WholeNumber, Operator = DataValidationOperator.Between, Formula1 = "1", Formula2 = "3" };
            Assert.True(set.CommandManager.Execute(rule.Create(sheet, new[] { new Reference(1, 1, 4, 1) }), sheet.Workbook, true).Success);

            // Within B5:B6 the handle fills nothing; let go over B2, it fills B2:B4 upward, ending with B6 next
            // to B5, and only B3, filled from B5, takes its rule; B2 and B4 take B6's none in place of theirs.
            var b5b6 = new Reference(4, 1, 5, 1);
            Assert.Equal(Reference.Empty, DragFillAdapter.FillRange(b5b6, 5, 1));
            var fillCommand = new RangeActionsCommand(sheet, b5b6, DragFillAdapter.FillRange(b5b6, 1, 1));
            fillCommand.IsUIAction = true;
            Assert.True(set.CommandManager.Execute(fillCommand, sheet.Workbook).Success);
            Assert.Equal(new object[] { "b", 2.0, "b" }, new[] { sheet.Cells["B2"].Value, sheet.Cells["B3"].Value, sheet.Cells["B4"].Value });
            Assert.False(sheet.DataValidations.Execute(2, 1, 9.0).IsValid);
            Assert.Null(sheet.DataValidations[1, 1]);
            Assert.Null(sheet.DataValidations[3, 1]);

            // Undo empties B2:B4 and puts the rule back on B2:B5.
            Assert.True(set.CommandManager.Undo().Success);
            Assert.Null(sheet.Cells["B3"].Value);
            Assert.False(sheet.DataValidations.Execute(1, 1, 9.0).IsValid);
            Assert.False(sheet.DataValidations.Execute(3, 1, 9.0).IsValid);
        }
    }
}
