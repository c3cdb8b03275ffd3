using System.Globalization;
using GrapeCity.Spreadsheet;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class FormatConditionTests
    {
        private static CfExecutedResult Render(Worksheet sheet, int row)
        {
            sheet.Workbook.Styles.GetRenderStyle(sheet, row, 0, CellRenderOptions.None, out CfExecutedResult result);
            return result;
        }

        [Fact]
        public void TopRuleFormatsOnlyTheHighestValuesAndDeleteTakesItOff()
        {
            var sheet = (Worksheet)((Workbook)new WorkbookSet(null, CultureInfo.InvariantCulture).Workbooks.Add()).ActiveSheet;
            for (int i = 0; i < 5; i++)
            {
                sheet.Cells[i, 0].Value = (double)(i + 1);
            }
            IRange range = sheet.Range(0, 0, 4, 0);
            ITop10 top = range.FormatConditions.AddTop10();
            top.Rank = 2;
            var format = StyleFormat.Empty;
            format.Font = new Font { Size = 20 };
            top.Format = format;

            Assert.Equal(20, Render(sheet, 4).Format.Font.Size);
            Assert.Equal(20, Render(sheet, 3).Format.Font.Size);
            Assert.NotEqual(20, Render(sheet, 2).Format.Font.Size);

            Assert.Single(sheet.Range(3, 0, 3, 0).FormatConditions);
            sheet.Range(3, 0, 3, 0).FormatConditions.Delete();
            Assert.NotEqual(20, Render(sheet, 4).Format.Font.Size);
        }

        [Fact]
        public void IconSetPicksTheIconByPercentThresholds()
        {
            var sheet = (Worksheet)((Workbook)new WorkbookSet(null, CultureInfo.InvariantCulture).Workbooks.Add()).ActiveSheet;
            sheet.Cells[0, 0].Value = 0.0;
            sheet.Cells[1, 0].Value = 50.0;
            sheet.Cells[2, 0].Value = 100.0;
            IIconSetCondition icons = sheet.Range(0, 0, 2, 0).FormatConditions.AddIconSetCondition();
            icons.IconSet = IconSetType.ThreeFlags;

            Assert.Equal(new CfIcon(IconSetType.ThreeFlags, 0), Render(sheet, 0).Icon);
            Assert.Equal(new CfIcon(IconSetType.ThreeFlags, 1), Render(sheet, 1).Icon);
            Assert.Equal(new CfIcon(IconSetType.ThreeFlags, 2), Render(sheet, 2).Icon);
            Assert.NotNull(Render(sheet, 2).IconSetRule);
        }

        [Fact]
        public void ColorScaleGradesTheFillBetweenItsPoints()
        {
            var sheet = (Worksheet)((Workbook)new WorkbookSet(null, CultureInfo.InvariantCulture).Workbooks.Add()).ActiveSheet;
            for (int i = 0; i < 5; i++)
            {
                sheet.Cells[i, 0].Value = i * 10.0;
            }
            IColorScale scale = sheet.Range(0, 0, 4, 0).FormatConditions.AddColorScale(3);
            scale.ColorScaleCriteria[0].FormatColor.Color = Color.FromRgb(0, 0, 0);
            scale.ColorScaleCriteria[1].FormatColor.Color = Color.FromRgb(200, 100, 0);
            scale.ColorScaleCriteria[2].FormatColor.Color = Color.FromRgb(200, 100, 100);

            Assert.Equal(Color.FromRgb(0, 0, 0).ToArgb(), Render(sheet, 0).Format.Fill.BackgroundColor.ToArgb());
            Assert.Equal(Color.FromRgb(100, 50, 0).ToArgb(), Render(sheet, 1).Format.Fill.BackgroundColor.ToArgb());
            Assert.Equal(Color.FromRgb(200, 100, 50).ToArgb(), Render(sheet, 3).Format.Fill.BackgroundColor.ToArgb());
            Assert.Equal(Color.FromRgb(200, 100, 100).ToArgb(), Render(sheet, 4).Format.Fill.BackgroundColor.ToArgb());
        }

        [Fact]
        public void DataBarLengthFollowsTheValueFromZeroToTheHighest()
        {
            var sheet = (Worksheet)((Workbook)new WorkbookSet(null, CultureInfo.InvariantCulture).Workbooks.Add()).ActiveSheet;
            for (int i = 0; i < 5; i++)
            {
                sheet.Cells[i, 0].Value = (i + 1) * 10.0;
            }
            sheet.Range(0, 0, 4, 0).FormatConditions.AddDatabar();

            Assert.Equal(0.2, Render(sheet, 0).DatabarRule.Ratio, 6);
            Assert.Equal(1.0, Render(sheet, 4).DatabarRule.Ratio, 6);
        }
    }
}
