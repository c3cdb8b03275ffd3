/*
 * Checks that CfRuleCommand.Replace puts a newly added conditional rule in the slot of an existing
 * one and drops the old rule. A1 holds 5, so both the red rule (>3) and the green rule (>1) match.
 * The order of the rules therefore decides which fill renders.
 */
using System.Globalization;
using System.Linq;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Dialogs;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class ConditionalRuleEditTests
    {
        [Fact]
        public void AnEditedRuleKeepsItsPlaceAmongTheSheetsRules()
        {
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            var sheet = (Worksheet)set.Workbooks.Add().ActiveSheet;
            var workbook = (Workbook)sheet.Workbook;
            sheet.Cells["A1"].Value = 5.0;
            var ranges = new[] { new Reference(0, 0, 0, 0) };
            var red = new Fill(PatternType.Solid, Color.Empty, Color.FromArgb(255, 0, 0));
            var green = new Fill(PatternType.Solid, Color.Empty, Color.FromArgb(0, 255, 0));
            CellValueRuleData Rule(string value, Fill fill) => new CellValueRuleData(FormatConditionType.CellValue)
            {
                Operator = FormatConditionOperator.GreaterThan, Formula1 = value, Format = new StyleFormat { Fill = fill },
            };
            Rule("3", red).Create(sheet, ranges).Execute(workbook);
            Rule("1", green).Create(sheet, ranges).Execute(workbook);
            // The first condition in the list is the red >3 rule.
            IFormatCondition first = sheet.Cells["A1"].FormatConditions.First();

            // Edit Rule on the first rule and OK with no change: the rule made from it takes its place.
            Rule("3", red).Create(sheet, ranges).Execute(workbook);
            CfRuleCommand.Replace(sheet, first);

            // Still two rules in the order 3 then 1, so the copy took the first rule's place and
            // the old rule is gone.
            Assert.Equal(new[] { "3", "1" }, sheet.Cells["A1"].FormatConditions.Select(c => c.Formula1));
            workbook.Styles.GetRenderStyle(sheet, 0, 0, CellRenderOptions.None, out CfExecutedResult result);
            // Both rules match 5, and the red one ranks first, so red is the fill drawn.
            Assert.Equal(red, result.Format.Fill);
        }
    }
}
