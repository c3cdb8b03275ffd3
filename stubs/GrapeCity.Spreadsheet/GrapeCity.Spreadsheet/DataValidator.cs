// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Globalization;
using System.Linq;
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// Checks a value against a validation rule: whole numbers, decimals, dates and times
    /// compared by the rule's operator with its values (formulas among them evaluated), text by
    /// its length, a list by its items (or the cells it names), a custom rule by its formula's
    /// result with the value in the cell. A rule's formulas have their relative references moved
    /// from the rule's first cell to the cell checked. An empty value (DataValidation.Null) passes
    /// when blanks are ignored.
    /// </summary>
    public partial class DataValidator
    {
        private readonly BuiltInDataValidation _validation;
        private int _row;
        private int _column;

        public DataValidator(BuiltInDataValidation validation)
        {
            _validation = validation;
        }

        /// <summary>Whether the value, typed into the cell at row and column, keeps to the rule.</summary>
        public bool IsValid(int row, int column, object value)
        {
            IXLDataValidation rule = _validation.Rule;
            _row = row;
            _column = column;
            bool blank = value == null || value == DataValidation.Null || (value is string && ((string)value).Length == 0);
            if (blank)
            {
                return rule.IgnoreBlanks || rule.AllowedValues == XLAllowedValues.AnyValue;
            }
            switch (rule.AllowedValues)
            {
                case XLAllowedValues.AnyValue:
                    return true;
                case XLAllowedValues.WholeNumber:
                {
                    double? n = Number(value);
                    return n != null && Math.Floor(n.Value) == n.Value && Compare(n.Value, rule);
                }
                case XLAllowedValues.Decimal:
                case XLAllowedValues.Date:
                case XLAllowedValues.Time:
                {
                    double? n = Number(value);
                    return n != null && Compare(n.Value, rule);
                }
                case XLAllowedValues.TextLength:
                    return Compare(Convert.ToString(value, CultureInfo.CurrentCulture).Length, rule);
                case XLAllowedValues.List:
                {
                    // A pick goes in as its text typed would ("01" as 1, "1,000.00" as 1000, a date shown 1/5/2024 as
                    // that date, 10% as 0.1, 9:30 as a time), so a value equal to an item read so, or to a source cell's
                    // value, as a number, date, time or percentage passes too.
                    double? n = Number(value);
                    IFormatter typed = NumberFormat.General.GetFormatter(_validation.Worksheet.WorkbookSet?.Culture);
                    return ListItems(rule.Value).Any(item => string.Equals(item, Convert.ToString(value, CultureInfo.CurrentCulture), StringComparison.OrdinalIgnoreCase))
                        || (n != null && ListItems(rule.Value, c => CellRange.ToObject(c.Value)).Any(item => Number(item is string text ? typed.ParseText(text) : item) == n));
                }
                case XLAllowedValues.Custom:
                {
                    // Worked out with the typed value in the cell (a header cell takes it as CellRange.SetValue puts it there),
                    // which is then put back as it was; a header cell's column, which the value renames, takes its name back
                    // before an emptied cell is emptied again.
                    IXLCell cell = _validation.Worksheet.Xl.Cell(row + 1, column + 1);
                    IXLStyle style = cell.Style;
                    XLCellValue old = cell.CachedValue;
                    string formula = cell.HasFormula ? cell.FormulaA1 : null;
                    string name = cell.Worksheet.Tables.Where(t => t.ShowHeaderRow && t.HeadersRow().Contains(cell))
                        .Select(t => t.Field(cell.Address.ColumnNumber - t.RangeAddress.FirstAddress.ColumnNumber).Name).FirstOrDefault();
                    CellRange.SetValue(cell, CellRange.ToCellValue(value));
                    object result = Evaluate(rule.Value);
                    if (name != null)
                    {
                        CellRange.SetValue(cell, name);
                    }
                    CellRange.SetValue(cell, old);
                    if (formula != null)
                    {
                        cell.FormulaA1 = formula;
                    }
                    cell.Style = style;
                    return result is bool ? (bool)result : Number(result).GetValueOrDefault() != 0;
                }
            }
            return true;
        }

        private bool Compare(double x, IXLDataValidation rule)
        {
            double min = Number(Evaluate(rule.MinValue)).GetValueOrDefault();
            double max = Number(Evaluate(rule.MaxValue)).GetValueOrDefault();
            switch (rule.Operator)
            {
                case XLOperator.Between: return x >= min && x <= max;
                case XLOperator.NotBetween: return x < min || x > max;
                case XLOperator.EqualTo: return x == min;
                case XLOperator.NotEqualTo: return x != min;
                case XLOperator.GreaterThan: return x > min;
                case XLOperator.LessThan: return x < min;
                case XLOperator.EqualOrGreaterThan: return x >= min;
                case XLOperator.EqualOrLessThan: return x <= min;
            }
            return true;
        }

        /// <summary>A rule value: a formula (any text but a number, as the file keeps it) evaluated on the sheet for the cell, else the text itself.</summary>
        private object Evaluate(string text)
        {
            text = BuiltInDataValidation.ToFormula(text);
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            if (!text.StartsWith("=", StringComparison.Ordinal))
            {
                return text;
            }
            try
            {
                IXLWorksheet xl = _validation.Worksheet.Xl;
                IXLAddress first = _validation.Rule.Ranges.First().RangeAddress.FirstAddress;
                string formula = FormatCondition.MoveReferences(text.Substring(1), _row + 1 - first.RowNumber, _column + 1 - first.ColumnNumber);
                return CellRange.ToObject(xl.Evaluate(formula, xl.Cell(_row + 1, _column + 1).Address.ToString()));
            }
            catch (Exception e) when (!(e is OutOfMemoryException))
            {
                return null;
            }
        }

        /// <summary>
        /// The items of a list rule: its comma-separated text (in quotes in the file), or the values of the cells its formula
        /// names, read through the workbook (another sheet's cells or a named range; none on a sheet it lacks), a plain reference on the rule's sheet.
        /// </summary>
        internal string[] ListItems(string source)
        {
            return ListItems(source, c => NumberFormatter.CellText(c)).Cast<string>().ToArray();
        }

        /// <summary>The items of a list rule as above, a source cell's item read from it by read.</summary>
        private object[] ListItems(string source, Func<IXLCell, object> read)
        {
            if (string.IsNullOrEmpty(source))
            {
                return new object[0];
            }
            string text = BuiltInDataValidation.ToFormula(source).Trim('"');
            if (text.StartsWith("=", StringComparison.Ordinal))
            {
                try
                {
                    string reference = text.Substring(1).Replace("$", string.Empty);
                    IXLWorksheet xl = _validation.Worksheet.Xl;
                    IXLRange range = xl.Workbook.Range(reference) ?? (reference.IndexOf('!') < 0 ? xl.Range(reference) : null);
                    return range == null ? new object[0] : range.Cells().Select(read).ToArray();
                }
                catch (ArgumentException)
                {
                    return new object[0];
                }
            }
            return text.Split(',').Select(s => (object)s.Trim()).ToArray();
        }

        private static double? Number(object value)
        {
            double d;
            if (value is DateTime)
            {
                return ((DateTime)value).ToOADate();
            }
            if (value is TimeSpan)
            {
                return ((TimeSpan)value).TotalDays;
            }
            if (value is string)
            {
                if (double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) || double.TryParse((string)value, NumberStyles.Float, CultureInfo.CurrentCulture, out d))
                {
                    return d;
                }
                // Text is a date or a time only in the culture's own forms, as typed text is read (8:00-9:00 is none).
                object typed = NumberFormat.General.GetFormatter(CultureInfo.CurrentCulture).ParseText((string)value);
                return typed is DateTime || typed is TimeSpan ? Number(typed) : null;
            }
            if (value is IConvertible && !(value is bool))
            {
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            return null;
        }
    }
}
