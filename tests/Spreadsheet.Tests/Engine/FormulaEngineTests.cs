using System.Globalization;
using GrapeCity.CalcEngine;
using GrapeCity.Spreadsheet;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class FormulaEngineTests
    {
        [Fact]
        public void RelativeReferencesMoveWithTheCellAbsoluteOnesStay()
        {
            var workbook = (Workbook)new WorkbookSet(null, CultureInfo.InvariantCulture).Workbooks.Add();
            var sheet = workbook.ActiveSheet;
            sheet.Cells["B2"].Formula = "=A1+$A$1";
            var engine = workbook.FormulaEngine;

            var expression = sheet.GetExpression(1, 1);

            Assert.Equal("A1+$A$1", engine.Unparse(sheet, 1, 1, expression));
            Assert.Equal("B3+$A$1", engine.Unparse(sheet, 3, 2, expression));
            Assert.False(engine.Parse("=SUM(A1", out _, false));
        }

        [Fact]
        public void ReferencesUnparseInA1AndR1C1()
        {
            var engine = ((Workbook)new WorkbookSet(null, CultureInfo.InvariantCulture).Workbooks.Add()).FormulaEngine;
            var reference = new RangeReference(1, 0, CellRelation.Row, 3, 2, CellRelation.None);

            Assert.Equal("$A2:$C$4", FormulaEngine.UnparseA1Reference(reference));
            Assert.Equal("R[-1]C1:R4C3", FormulaEngine.UnparseR1C1Reference(reference.ToContextWithoutReorder(-2, -1)));
        }
    }
}
