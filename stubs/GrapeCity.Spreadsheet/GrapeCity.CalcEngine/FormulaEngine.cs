// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Text;
using ClosedXML.Excel;
using GrapeCity.Spreadsheet;

namespace GrapeCity.CalcEngine
{
    /// <summary>
    /// Turns formula text into expressions and back, relative to a context cell. Moving a formula
    /// to another cell goes through ClosedXML's R1C1 form, which keeps relative references relative.
    /// </summary>
    public partial class FormulaEngine
    {
        private readonly Workbook _workbook;
        private IWorksheet _contextSheet;
        private int _contextRow;
        private int _contextColumn;

        internal FormulaEngine(Workbook workbook)
        {
            _workbook = workbook;
        }

        public void EnterContext(IWorksheet worksheet, int row, int column)
        {
            _contextSheet = worksheet;
            _contextRow = row;
            _contextColumn = column;
        }

        public void ExitContext()
        {
            _contextSheet = null;
            _contextRow = 0;
            _contextColumn = 0;
        }

        /// <summary>Reads formula text (with or without "=") written for the context cell; false when it is malformed.</summary>
        public bool Parse(string text, out Expression expression, bool allowEmpty)
        {
            expression = null;
            var formula = text != null && text.StartsWith("=") ? text.Substring(1) : text;
            if (string.IsNullOrWhiteSpace(formula))
            {
                return allowEmpty;
            }
            // Only paired parentheses and closed string literals are checked here, so text such as
            // "1+" is accepted and wrapped in an Expression, where a full formula parser refuses
            // it.
            if (!IsBalanced(formula))
            {
                return false;
            }
            expression = new Expression(formula, _contextRow, _contextColumn);
            return true;
        }

        /// <summary>Parentheses pair up and string literals close.</summary>
        private static bool IsBalanced(string formula)
        {
            int depth = 0;
            bool inText = false;
            foreach (char c in formula)
            {
                if (c == '"')
                {
                    inText = !inText;
                }
                else if (!inText && c == '(')
                {
                    depth++;
                }
                else if (!inText && c == ')' && --depth < 0)
                {
                    return false;
                }
            }
            return depth == 0 && !inText;
        }

        /// <summary>The formula text (without "=") as the context cell sees it.</summary>
        public string Unparse(Expression expression)
        {
            return Unparse(_contextSheet, _contextRow, _contextColumn, expression);
        }

        /// <summary>The formula text (without "=") as seen from another cell.</summary>
        public string Unparse(IWorksheet worksheet, int row, int column, Expression expression)
        {
            if (expression == null)
            {
                return string.Empty;
            }
            if (row == expression.Row && column == expression.Column)
            {
                return expression.Formula;
            }
            using (var scratch = new XLWorkbook())
            {
                var sheet = scratch.AddWorksheet("Sheet1");
                var source = sheet.Cell(expression.Row + 1, expression.Column + 1);
                source.FormulaA1 = expression.Formula;
                var target = sheet.Cell(Math.Max(0, row) + 1, Math.Max(0, column) + 1);
                target.FormulaR1C1 = source.FormulaR1C1;
                return target.FormulaA1;
            }
        }

        /// <summary>The reference in A1 form, "$" marking absolute parts.</summary>
        public static string UnparseA1Reference(RangeReference reference)
        {
            return ToA1(reference);
        }

        internal static string ToA1(RangeReference reference)
        {
            string first = A1(reference.TopLeft, reference.IsWholeRow, reference.IsWholeColumn);
            string second = A1(reference.BottomRight, reference.IsWholeRow, reference.IsWholeColumn);
            return first == second && !reference.IsWholeRow && !reference.IsWholeColumn ? first : first + ":" + second;
        }

        private static string A1(RangeReferenceCorner corner, bool wholeRow, bool wholeColumn)
        {
            var text = new StringBuilder();
            if (!wholeRow)
            {
                if ((corner.Relation & CellRelation.Column) == 0)
                {
                    text.Append('$');
                }
                text.Append(XLHelper.GetColumnLetterFromNumber(corner.Column + 1));
            }
            if (!wholeColumn)
            {
                if ((corner.Relation & CellRelation.Row) == 0)
                {
                    text.Append('$');
                }
                text.Append(corner.Row + 1);
            }
            return text.ToString();
        }

        /// <summary>The reference in R1C1 form; relative parts are offsets in brackets.</summary>
        public static string UnparseR1C1Reference(RangeReference reference)
        {
            return ToR1C1(reference);
        }

        internal static string ToR1C1(RangeReference reference)
        {
            string first = R1C1(reference.TopLeft, reference.IsWholeRow, reference.IsWholeColumn);
            string second = R1C1(reference.BottomRight, reference.IsWholeRow, reference.IsWholeColumn);
            return first == second ? first : first + ":" + second;
        }

        private static string R1C1(RangeReferenceCorner corner, bool wholeRow, bool wholeColumn)
        {
            var text = new StringBuilder();
            if (!wholeColumn)
            {
                text.Append('R').Append((corner.Relation & CellRelation.Row) != 0 ? (corner.Row == 0 ? string.Empty : "[" + corner.Row + "]") : (corner.Row + 1).ToString());
            }
            if (!wholeRow)
            {
                text.Append('C').Append((corner.Relation & CellRelation.Column) != 0 ? (corner.Column == 0 ? string.Empty : "[" + corner.Column + "]") : (corner.Column + 1).ToString());
            }
            return text.ToString();
        }
    }
}
