/*
 * Builds cell-value rules with CellValueRuleData, turning each into a command with Create and
 * running it with Execute. Whether each cell renders red is read from the CfExecutedResult of
 * GetRenderStyle. Each workbook is then saved as OpenXml to a MemoryStream and opened in a new
 * set. The same cells are checked again, along with the rule formulas as stored.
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
    public class ConditionalCellOperandTests
    {
        [Fact]
        public void ACellValueRuleComparedWithACellReddensTheCellsItHolds()
        {
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            var sheet = (Worksheet)set.Workbooks.Add().ActiveSheet;
            var workbook = (Workbook)sheet.Workbook;
            // B3=2 and B4=6 are the operands. With H1=5 and H2=1, only H1 is above 2. With J1=5
            // and J2=7, only J1 lies between 4 and 6.
            sheet.Cells["B3"].Value = 2.0;
            sheet.Cells["B4"].Value = 6.0;
            sheet.Cells["H1"].Value = 5.0;
            sheet.Cells["H2"].Value = 1.0;
            sheet.Cells["J1"].Value = 5.0;
            sheet.Cells["J2"].Value = 7.0;
            // A solid fill is compared by ==, so the red a rule renders must equal this value.
            var red = new Fill(PatternType.Solid, Color.Empty, Color.FromArgb(255, 0, 0));

            // Greater Than =$B$3 on H1:H2, and Between 4 and =$B$4 on J1:J2, as the Highlight Cells dialogs build them on OK.
            new CellValueRuleData(FormatConditionType.CellValue) { Operator = FormatConditionOperator.GreaterThan, Formula1 = "=$B$3", Format = new StyleFormat { Fill = red } }
                .Create(sheet, new[] { new Reference(0, 7, 1, 7) }).Execute(workbook);
            new CellValueRuleData(FormatConditionType.CellValue) { Operator = FormatConditionOperator.Between, Formula1 = "4", Formula2 = "=$B$4", Format = new StyleFormat { Fill = red } }
                .Create(sheet, new[] { new Reference(0, 9, 1, 9) }).Execute(workbook);

            // The local function captures the variables workbook and sheet, not their values.
            // After they are reassigned below, it checks the reopened workbook.
            bool Red(int row, int column)
            {
                workbook.Styles.GetRenderStyle(sheet, row, column, CellRenderOptions.None, out CfExecutedResult result);
                return result.Format.Fill == red;
            }
            Assert.True(Red(0, 7));
            Assert.False(Red(1, 7));
            Assert.True(Red(0, 9));
            Assert.False(Red(1, 9));

            // Saved and opened again, the operands are still formulas and redden the same cells.
            var stream = new MemoryStream();
            Assert.True(workbook.SaveAs(stream, FileFormat.OpenXml));
            // The stream must be rewound to 0 before Open reads it back.
            stream.Position = 0;
            workbook = (Workbook)new WorkbookSet(null, CultureInfo.InvariantCulture).Workbooks.Open(stream, new ImportContext { Options = ImportOptions.Default });
            sheet = (Worksheet)workbook.ActiveSheet;
            // The reference operands keep their leading = after reopening, while the constant 4
            // stays plain.
            Assert.Equal(("=$B$3", "4", "=$B$4"), (sheet.Cells["H1"].FormatConditions.Single().Formula1, sheet.Cells["J1"].FormatConditions.Single().Formula1, sheet.Cells["J1"].FormatConditions.Single().Formula2));
            Assert.Equal((true, false, true, false), (Red(0, 7), Red(1, 7), Red(0, 9), Red(1, 9)));
        }

        [Fact]
        public void ACellValueRuleComparedWithATypedDateComparesTheDate()
        {
            // en-US reads 1/5/2024 month first, so the operand is 5 January 2024. 1 December 2023
            // is not greater than it; 1 February 2024 is.
            var set = new WorkbookSet(null, new CultureInfo("en-US"));
            var sheet = (Worksheet)set.Workbooks.Add().ActiveSheet;
            var workbook = (Workbook)sheet.Workbook;
            sheet.Cells["H1"].Value = new System.DateTime(2023, 12, 1);
            sheet.Cells["H2"].Value = new System.DateTime(2024, 2, 1);
            var red = new Fill(PatternType.Solid, Color.Empty, Color.FromArgb(255, 0, 0));

            // Greater Than 1/5/2024 on H1:H2, typed in the Highlight Cells dialog: the date, not 1 / 5 / 2024.
            new CellValueRuleData(FormatConditionType.CellValue) { Operator = FormatConditionOperator.GreaterThan, Formula1 = "1/5/2024", Format = new StyleFormat { Fill = red } }
                .Create(sheet, new[] { new Reference(0, 7, 1, 7) }).Execute(workbook);

            bool Red(int row)
            {
                workbook.Styles.GetRenderStyle(sheet, row, 7, CellRenderOptions.None, out CfExecutedResult result);
                return result.Format.Fill == red;
            }
            Assert.Equal((false, true), (Red(0), Red(1)));

            // Saved as the date's number, it reddens the same cell after opening again.
            var stream = new MemoryStream();
            Assert.True(workbook.SaveAs(stream, FileFormat.OpenXml));
            stream.Position = 0;
            workbook = (Workbook)new WorkbookSet(null, new CultureInfo("en-US")).Workbooks.Open(stream, new ImportContext { Options = ImportOptions.Default });
            sheet = (Worksheet)workbook.ActiveSheet;
            // The typed date is saved as the date's serial number, without =, and still compares
            // as the date.
            Assert.Equal("45296", sheet.Cells["H1"].FormatConditions.Single().Formula1);
            Assert.Equal((false, true), (Red(0), Red(1)));
        }
    }
}
