using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.CellType;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class TypedValueTests
    {
        [Fact]
        public void TypedTextIsADateOnlyInTheCulturesFormsAndStaysTextInATextCell()
        {
            var sheet = (Worksheet)new WorkbookSet(null, new CultureInfo("en-US")).Workbooks.Add().ActiveSheet;
            sheet.Cells["A2"].NumberFormat = "@";
            // The plain cell type of the control's workbooks (whose sheets' events load WPF), made for this workbook.
            CellTypeBase cellType = new UniversalCellType((Workbook)sheet.Workbook);
            // The overload reading text; the other names a WPF editor.
            MethodInfo read = typeof(CellTypeBase).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).Single(m => m.Name == "GetEditingValue");
            EditingData Typed(int row, string text) => (EditingData)read.Invoke(cellType, new object[] { sheet, row, 0, text });

            Assert.Equal((new DateTime(2024, 1, 5), 14), (Typed(0, "1/5/2024").Value, Typed(0, "1/5/2024").NumberFormatId));
            Assert.Equal(("8:00-9:00", 0), (Typed(0, "8:00-9:00").Value, Typed(0, "8:00-9:00").NumberFormatId));
            Assert.Equal("02134", Typed(1, "02134").Value);
            // No cell holds NaN or a number past a double's range: such text stays text.
            Assert.Equal(("NaN", "1E+309"), (Typed(0, "NaN").Value, Typed(0, "1E+309").Value));
        }

        [Fact]
        public void AnAccountingCellsEditingTextReadsBackAsItsValue()
        {
            var sheet = (Worksheet)new WorkbookSet(null, new CultureInfo("en-US")).Workbooks.Add().ActiveSheet;
            var workbook = (Workbook)sheet.Workbook;
            sheet.Cells["A1"].Value = 1234.5;
            sheet.Cells["A1"].NumberFormat = BuiltInNumberFormats.GetPredefinedNumberFormat(PredefinedNumberFormats.Accounting, workbook.WorkbookSet.Culture, 2).FormatCode;
            // The text the control's editor starts with: the cell's formatter asked for the value as it would be typed.
            workbook.Styles.GetRenderStyle(sheet, 0, 0, CellRenderOptions.None, out CfExecutedResult style);
            string text = style.Format.GetFormatter(workbook, workbook.WorkbookSet.Culture).Format(sheet.GetValue(0, 0), workbook.FormatOptions | FormatOptions.EditFormula).Text;
            CellTypeBase cellType = new UniversalCellType(workbook);
            MethodInfo read = typeof(CellTypeBase).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic).Single(m => m.Name == "GetEditingValue");

            Assert.Equal(1234.5, ((EditingData)read.Invoke(cellType, new object[] { sheet, 0, 0, text })).Value);
        }
    }
}
