/*
 * Checks FormulaReferenceParser.FindReferences, which scans formula text for A1 references. Each
 * item it returns carries its text Start and Length, a zero-based Range with relation flags, and a
 * source sheet. The second argument resolves sheet names, and null stands for no sheets.
 * IsReferencePosition tells whether a picked reference may go at the caret.
 */
using System.Linq;
using GrapeCity.CalcEngine;
using GrapeCity.Wpf.SpreadSheet.FormulaControl;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class FormulaReferenceParserTests
    {
        [Fact]
        public void FindsEachReferenceWithItsPlaceAndDollarMarkers()
        {
            var items = FormulaReferenceParser.FindReferences("=SUM($B$2:C4)+a1", null);

            Assert.Equal(2, items.Count);
            // "$B$2:C4" starts at index 5 and is 7 characters long. It covers zero-based rows 1–3
            // and columns 1–2. The fully fixed $B$2 has relation None and the fully relative C4
            // has Both. The lower-case a1 counts as A1.
            Assert.Equal((5, 7), (items[0].Start, items[0].Length));
            Assert.Equal((1, 1, 3, 2), (items[0].Range.Row, items[0].Range.Column, items[0].Range.Row2, items[0].Range.Column2));
            Assert.Equal(CellRelation.None, items[0].Range.TopLeft.Relation);
            Assert.Equal(CellRelation.Both, items[0].Range.BottomRight.Relation);
            Assert.Equal((0, 0), (items[1].Range.Row, items[1].Range.Column));
            // XFE lies past the last column XFD, and row 1048577 past the last row, so neither
            // counts.
            Assert.Empty(FormulaReferenceParser.FindReferences("=XFE1+A1048577", null));
        }

        [Fact]
        public void SkipsTextLiteralsFunctionNamesAndPlainText()
        {
            // Text inside quotes is skipped and LOG10 stays a function name. Without a leading =
            // the text is not a formula, so nothing is found.
            Assert.Empty(FormulaReferenceParser.FindReferences("=\"A1\"&LOG10(2)", null));
            Assert.Empty(FormulaReferenceParser.FindReferences("A1+B2", null));
        }

        [Fact]
        public void WholeColumnsAndRowsSpanTheOtherAxis()
        {
            var items = FormulaReferenceParser.FindReferences("=SUM(B:$D)+SUM(3:5)", null);

            // A whole-column range has row -1, so B:$D is columns 1–3. A whole-row range has
            // column -1, so 3:5 is rows 2–4.
            Assert.Equal((-1, 1, -1, 3), (items[0].Range.Row, items[0].Range.Column, items[0].Range.Row2, items[0].Range.Column2));
            Assert.Equal((2, -1, 4, -1), (items[1].Range.Row, items[1].Range.Column, items[1].Range.Row2, items[1].Range.Column2));
        }

        [Fact]
        public void SheetReferencesCountOnlyForSheetsThatExist()
        {
            object sheet = new object();
            // The doubled quotes in the quoted name are unescaped to My 'Q1', which resolves.
            // Other resolves to null, so its B2 is dropped.
            var items = FormulaReferenceParser.FindReferences("='My ''Q1'''!A1+Other!B2", name => name == "My 'Q1'" ? sheet : null);

            Assert.Single(items);
            Assert.Same(sheet, items.Single().StartSource);
        }

        [Theory]
        [InlineData("=SUM(", 5, true)]
        [InlineData("=A1+", 4, true)]
        [InlineData("=A1", 3, false)]
        [InlineData("A1+", 3, false)]
        [InlineData("=1,", -1, true)]
        public void ReferencesGoAfterOperatorsOfAFormula(string text, int caret, bool expected)
        {
            // A reference may follow an open parenthesis or an operator. It may not follow a
            // finished reference, or go anywhere in text without a leading =.
            Assert.Equal(expected, FormulaReferenceParser.IsReferencePosition(text, caret, true));
        }
    }
}
