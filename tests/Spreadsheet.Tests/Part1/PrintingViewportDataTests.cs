/*
 * Checks PrintingViewportData.RefineCellData, which rewrites a cell's value and format before
 * printing. The error cases follow the page setup's PrintErrors choice. The border cases depend on
 * the print area. Each call gets a print-data object from PrintData and a bordered cell from Cell,
 * plus a row and column.
 */
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using GrapeCity.CalcEngine;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Printing;
using GrapeCity.Wpf.SpreadSheet;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class PrintingViewportDataTests
    {
        /// <summary>
        /// Picks out the private instance fields that PrintData writes to.
        /// </summary>
        private const BindingFlags Field = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// The print data of a sheet whose print area is B2:D4, printing errors as given. The
        /// control its constructor takes can't be made without WPF, so the two things it reads
        /// for these rules are set as it sets them.
        /// </summary>
        private static PrintingViewportData PrintData(PrintErrors errors)
        {
            // GetUninitializedObject skips every constructor, so only the fields set below hold
            // values. The field names must match the private fields exactly, or GetField returns
            // null and SetValue throws.
            var data = (PrintingViewportData)RuntimeHelpers.GetUninitializedObject(typeof(PrintingViewportData));
            typeof(PrintingViewportData).GetField("_printErrors", Field).SetValue(data, errors);
            // Rows and columns 1 to 3 form the B2:D4 print area, in zero-based indexes.
            typeof(ViewportData).GetField("_minCompositeBorderRow", Field).SetValue(data, 1);
            typeof(ViewportData).GetField("_minCompositeBorderColumn", Field).SetValue(data, 1);
            typeof(ViewportData).GetField("_maxCompositeBorderRow", Field).SetValue(data, 3);
            typeof(ViewportData).GetField("_maxCompositeBorderColumn", Field).SetValue(data, 3);
            return data;
        }

        /// <summary>
        /// A cell of the normal style with a thin box around it.
        /// </summary>
        private static CellData Cell(object value)
        {
            var workbook = (Workbook)new WorkbookSet(null, CultureInfo.InvariantCulture).Workbooks.Add();
            StyleFormat format = workbook.Styles.NormalStyle;
            Border border = format.Border;
            // All four edges get a thin line. The border tests then show which edges
            // RefineCellData removes.
            border.Top = border.Bottom = border.Left = border.Right = new BorderLine(BorderLineStyle.Thin, Color.FromArgb(unchecked((int)0xff000000)));
            format.Border = border;
            return CellData.Create(value, new CfExecutedResult { Format = format });
        }

        [Fact]
        public void ErrorsPrintAsThePageSetupSays_CentredWhenReplaced()
        {
            // Dash replaces the error with "--" and centres it. Cell row 2 and column 2 lie inside
            // the area.
            CellData dash = PrintingViewportData.RefineCellData(Cell(CalcError.Division0), 2, 2, PrintData(PrintErrors.Dash));
            Assert.Equal("--", dash.Value);
            Assert.Equal(HorizontalAlignment.Center, dash.CellFormat.Format.Alignment.HAlignment);

            // Blank prints nothing: the value becomes null.
            Assert.Null(PrintingViewportData.RefineCellData(Cell(CalcError.Value), 2, 2, PrintData(PrintErrors.Blank)).Value);
            // NA swaps any error for the shared NotAvailable error instance, which Assert.Same
            // checks.
            Assert.Same(CalcError.NotAvailable, PrintingViewportData.RefineCellData(Cell(CalcError.Reference), 2, 2, PrintData(PrintErrors.NA)).Value);

            // Displayed leaves the error object and the General alignment as they were.
            CellData shown = PrintingViewportData.RefineCellData(Cell(CalcError.Division0), 2, 2, PrintData(PrintErrors.Displayed));
            Assert.Same(CalcError.Division0, shown.Value);
            Assert.Equal(HorizontalAlignment.General, shown.CellFormat.Format.Alignment.HAlignment);

            // A plain number passes through unchanged even under Dash, so only errors are
            // replaced.
            CellData number = PrintingViewportData.RefineCellData(Cell(5.0), 2, 2, PrintData(PrintErrors.Dash));
            Assert.Equal(5.0, number.Value);
            Assert.Equal(HorizontalAlignment.General, number.CellFormat.Format.Alignment.HAlignment);
        }

        [Fact]
        public void BordersStopAtThePrintArea()
        {
            PrintingViewportData data = PrintData(PrintErrors.Displayed);
            // Row 3, column 1 is B4, the area's bottom-left corner. Its top and right edges face
            // into the area and keep their lines.
            Border inside = PrintingViewportData.RefineCellData(Cell("in"), 3, 1, data).CellFormat.Format.Border;
            Assert.Equal(BorderLineStyle.Thin, inside.Top.Style);
            Assert.Equal(BorderLineStyle.Thin, inside.Right.Style);

            // One cell above the area, one to its right and one below and to its left. Each must
            // lose all four edges.
            foreach (var (row, column) in new[] { (0, 2), (2, 4), (4, 0) })
            {
                Border outside = PrintingViewportData.RefineCellData(Cell("out"), row, column, data).CellFormat.Format.Border;
                Assert.Equal(new[] { BorderLineStyle.None, BorderLineStyle.None, BorderLineStyle.None, BorderLineStyle.None },
                    new[] { outside.Top.Style, outside.Left.Style, outside.Bottom.Style, outside.Right.Style });
            }
        }
    }
}
