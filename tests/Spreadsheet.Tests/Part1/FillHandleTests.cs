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
            sheet.Cells["B2"].Value = 2;
            var rule = new DataValidationRuleData { Type = DataValidationType.WholeNumber, Operator = DataValidationOperator.Between, Formula1 = "1", Formula2 = "3" };
            Assert.True(set.CommandManager.Execute(rule.Create(sheet, new[] { new Reference(1, 1, 4, 1) }), sheet.Workbook, true).Success);

            // Within B2 the handle fills nothing; let go over D3 (two columns right, which count more than
            // the row down), it fills C2:D2, and only there do the filled cells take B2's rule.
            var b2 = new Reference(1, 1, 1, 1);
            Assert.Equal(Reference.Empty, DragFillAdapter.FillRange(b2, 1, 1));
            var fillCommand = new RangeActionsCommand(sheet, b2, DragFillAdapter.FillRange(b2, 2, 3));
            fillCommand.IsUIAction = true;
            Assert.True(set.CommandManager.Execute(fillCommand, sheet.Workbook).Success);
            Assert.Equal(2.0, sheet.Cells["D2"].Value);
            Assert.Null(sheet.Cells["D3"].Value);
            Assert.False(sheet.DataValidations.Execute(1, 2, 9.0).IsValid);
            Assert.False(sheet.DataValidations.Execute(1, 3, 9.0).IsValid);
            Assert.Null(sheet.DataValidations[2, 2]);
            Assert.Null(sheet.DataValidations[4, 3]);

            // Undo empties C2:D2 and takes the rule from them; B2:B5 keep theirs.
            Assert.True(set.CommandManager.Undo().Success);
            Assert.Null(sheet.Cells["D2"].Value);
            Assert.Null(sheet.DataValidations[1, 2]);
            Assert.Null(sheet.DataValidations[1, 3]);
            Assert.False(sheet.DataValidations.Execute(4, 1, 9.0).IsValid);
        }
    }
}
