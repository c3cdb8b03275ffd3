using System.Globalization;
using System.IO;
using System.Linq;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO;
using GrapeCity.Spreadsheet.IO.OpenXml;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class XlConditionalFormatsTests
    {
        [Fact]
        public void RulesSurviveSaveAndReopen()
        {
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            var sheet = (Worksheet)((Workbook)set.Workbooks.Add()).ActiveSheet;
            IRange range = sheet.Range(0, 0, 9, 0);
            var red = StyleFormat.Empty;
            red.Fill = new Fill(PatternType.Solid, Color.Empty, Color.FromRgb(255, 0, 0));
            range.FormatConditions.Add(FormatConditionType.CellValue, FormatConditionOperator.Between, "=2", "=5").Format = red;
            sheet.Cells[0, 0].Value = "xaby";
            sheet.Cells[0, 0].Font.Name = "Arial";
            var big = StyleFormat.Empty;
            big.Font = new Font { Size = 20 };
            range.FormatConditions.Add(FormatConditionType.SpecificText, FormatConditionOperator.EqualTo, "ab", null).Format = big;
            ITop10 bottom = range.FormatConditions.AddTop10();
            bottom.TopBottom = TopBottom.Bottom;
            bottom.Rank = 3;
            bottom.Percent = true;
            range.FormatConditions.AddAboveAverage().AboveBelow = AboveBelow.BelowAverage;
            range.FormatConditions.AddUniqueValues().DupeUnique = DupeUnique.Unique;
            range.FormatConditions.AddColorScale(3).ColorScaleCriteria[2].FormatColor.Color = Color.FromRgb(0, 128, 0);
            range.FormatConditions.AddDatabar().BarColor.Color = Color.FromRgb(0, 0, 255);
            IIconSetCondition icons = range.FormatConditions.AddIconSetCondition();
            icons.IconSet = IconSetType.FourArrowsGray;
            icons.ReverseOrder = true;

            var stream = new MemoryStream();
            Assert.True(sheet.Workbook.SaveAs(stream, FileFormat.OpenXml));
            stream.Position = 0;
            var reopened = (Worksheet)((Workbook)new WorkbookSet(null, CultureInfo.InvariantCulture).Workbooks.Open(stream, new ImportContext { Options = ImportOptions.Default })).ActiveSheet;
            var rules = reopened.Range(0, 0, 9, 0).FormatConditions.Cast<FormatCondition>().ToList();

            Assert.Equal(new[] { FormatConditionType.CellValue, FormatConditionType.SpecificText, FormatConditionType.TopBottom, FormatConditionType.Averages, FormatConditionType.DuplicateValues, FormatConditionType.ColorScale, FormatConditionType.DataBar, FormatConditionType.IconSet },
                rules.Select(r => r.Type).ToArray());
            Assert.Equal(Color.FromRgb(255, 0, 0).ToArgb(), rules[0].Format.Fill.BackgroundColor.ToArgb());
            Assert.Equal(9, rules[0].AppliesTo.Row2);
            reopened.Workbook.Styles.GetRenderStyle(reopened, 0, 0, CellRenderOptions.None, out CfExecutedResult text);
            Assert.Equal(20, text.Format.Font.Size);
            Assert.Equal("Arial", text.Format.Font.Name);
            Assert.True(rules[2].TopBottom == TopBottom.Bottom && rules[2].Rank == 3 && rules[2].Percent);
            Assert.Equal(AboveBelow.BelowAverage, rules[3].AboveBelow);
            Assert.Equal(DupeUnique.Unique, rules[4].DupeUnique);
            Assert.Equal(Color.FromRgb(0, 128, 0).ToArgb(), rules[5].ColorScaleCriteria[2].FormatColor.Color.ToArgb());
            Assert.Equal(Color.FromRgb(0, 0, 255).ToArgb(), rules[6].BarColor.Color.ToArgb());
            Assert.True(rules[7].IconSet == IconSetType.FourArrowsGray && rules[7].ReverseOrder);
        }
    }
}
