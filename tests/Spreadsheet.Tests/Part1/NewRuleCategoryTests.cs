/*
 * Builds one rule for each New Rule category and applies each to A1:A5 through the ICfRuleData
 * Create command. It then checks that NewRuleCategory.Of maps every resulting condition back to
 * its category and style, in order. It also checks the details stored for the colour scale, data
 * bar and formula rules. Finally it saves as OpenXml, reopens in a new set and checks the mapping
 * again.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Wpf.SpreadSheet.Dialogs;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class NewRuleCategoryTests
    {
        [Fact]
        public void EveryNewRuleCategoryAddsItsRuleToTheCellsAndIsFoundAgainForEditing()
        {
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            var sheet = (Worksheet)set.Workbooks.Add().ActiveSheet;
            var ranges = new[] { new Reference(0, 0, 4, 0) };
            Color red = Color.FromArgb(248, 105, 107), green = Color.FromArgb(99, 190, 123), blue = Color.FromArgb(99, 142, 198);
            var fill = new Fill(PatternType.Solid, Color.Empty, red);
            // Category is the New Rule section and Style the option within it. The list order is
            // the order the conditions are expected in on the cells.
            var rules = new (ICfRuleData Rule, int Category, int Style)[]
            {
                (new ColorScaleThresholdRuleData(new[] { CfValueType.Lowest, CfValueType.Highest }, new string[2], new[] { red, green }), 0, 0),
                (new ColorScaleThresholdRuleData(new[] { CfValueType.Number, CfValueType.Percentile, CfValueType.Highest }, new[] { "1", "40", "9" }, new[] { red, blue, green }), 0, 1),
                (new DataBarColorRuleData(blue, DataBarFillType.Solid), 0, 2),
                (new IconSetThresholdRuleData(IconSetType.ThreeArrowsColored, new IconItem[0], false), 0, 3),
                (new CellValueRuleData(FormatConditionType.CellValue) { Operator = FormatConditionOperator.GreaterThan, Formula1 = "3" }, 1, 0),
                (new TopBottomRuleData(TopBottom.Top, 2, false), 2, 0),
                (new AverageRuleData(true), 3, 0),
                (new DuplicateRuleData(DupeUnique.Duplicate), 4, 0),
                (new FormulaRuleData("=A1>2") { Format = new StyleFormat { Fill = fill } }, 5, 0),
            };
            foreach (var entry in rules)
            {
                // Execute returns whether the rule went on the cells.
                Assert.True(entry.Rule.Create(sheet, ranges).Execute((Workbook)sheet.Workbook));
            }

            var conditions = sheet.Cells["A1:A5"].FormatConditions.ToList();
            // Of returns the category and sets style through its out parameter, and each pair must
            // match in order.
            Assert.Equal(rules.Select(r => (r.Category, r.Style)), conditions.Select(c => (NewRuleCategory.Of(c, out int style), style)));
            ColorScaleCriterion[] points = ((IColorScale)conditions[1]).ColorScaleCriteria;
            Assert.Equal(new[] { CfValueType.Number, CfValueType.Percentile, CfValueType.Highest }, points.Select(p => p.Type));
            // The Highest point keeps no value even though 9 was given for it.
            Assert.Equal(new[] { "1", "40", null }, points.Select(p => p.Value));
            Assert.Equal(blue, points[1].FormatColor.Color);
            Assert.Equal(blue, ((IDatabar)conditions[2]).BarColor.Color);
            // The formula rule is stored as an Expression condition with its formula and fill.
            Assert.Equal((FormatConditionType.Expression, "=A1>2", fill), (conditions[8].Type, conditions[8].Formula1, conditions[8].Format.Fill));

            // Saved and opened again, each rule still opens in its own category for editing.
            var stream = new MemoryStream();
            Assert.True(sheet.Workbook.SaveAs(stream, FileFormat.OpenXml));
            stream.Position = 0;
            var reopened = (Worksheet)new WorkbookSet(null, CultureInfo.InvariantCulture).Workbooks.Open(stream, new ImportContext { Options = ImportOptions.Default }).ActiveSheet;
            // After reopening, every condition still maps to the same category and style pair.
            Assert.Equal(rules.Select(r => (r.Category, r.Style)), reopened.Cells["A1:A5"].FormatConditions.ToList().Select(c => (NewRuleCategory.Of(c, out int style), style)));
        }
    }
}
