// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using Xml = DocumentFormat.OpenXml.Spreadsheet;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// The criterion a filter column applies: the values it shows, or an operator with up to two
    /// criteria. A custom criterion is a text such as "&gt;=10", "=a*" or "&lt;&gt;*x*": an
    /// operator (= when none is given) and an operand, compared as a number (a date as its serial
    /// number) when both sides are numbers, otherwise as shown text with * and ? wildcards.
    /// </summary>
    public partial class ColumnFilter
    {
        private static readonly string[] Operators = { "<>", ">=", "<=", "=", ">", "<" };

        internal ColumnFilter(string[] values)
        {
            Values = values;
            Operator = AutoFilterOperator.Values;
        }

        internal ColumnFilter(AutoFilterOperator op, object criteria1, object criteria2)
        {
            Operator = op;
            Criteria1 = criteria1;
            Criteria2 = criteria2;
        }

        /// <summary>The values shown; rows with other values are hidden.</summary>
        public string[] Values { get; }

        public AutoFilterOperator Operator { get; }

        public object Criteria1 { get; }

        public object Criteria2 { get; }

        /// <summary>For each cell of the column's data rows, whether the criterion shows its row.</summary>
        internal bool[] Evaluate(IList<IXLCell> cells)
        {
            var shown = new bool[cells.Count];
            double[] numbers = cells.Select(c => Number(c.Value)).ToArray();
            double[] present = numbers.Where(n => !double.IsNaN(n)).ToArray();
            HashSet<string> values = Operator == AutoFilterOperator.Values ? new HashSet<string>(Values ?? new string[0]) : null;
            double threshold = double.NaN;
            if (Operator == AutoFilterOperator.Top10Items && present.Length > 0)
            {
                int count = Math.Max(1, Convert.ToInt32(Criteria1, CultureInfo.InvariantCulture));
                threshold = present.OrderByDescending(n => n).ElementAt(Math.Min(count, present.Length) - 1);
            }
            else if ((Operator == AutoFilterOperator.AboveAverage || Operator == AutoFilterOperator.BelowAverage) && present.Length > 0)
            {
                threshold = present.Average();
            }
            for (int i = 0; i < cells.Count; i++)
            {
                IXLCell cell = cells[i];
                double number = numbers[i];
                switch (Operator)
                {
                    case AutoFilterOperator.Values:
                        shown[i] = values.Contains(NumberFormatter.CellText(cell));
                        break;
                    case AutoFilterOperator.And:
                        shown[i] = Test(Criteria1, cell, number) && (Criteria2 == null || Test(Criteria2, cell, number));
                        break;
                    case AutoFilterOperator.Top10Items:
                    case AutoFilterOperator.AboveAverage:
                        shown[i] = !double.IsNaN(number) && (Operator == AutoFilterOperator.Top10Items ? number >= threshold : number > threshold);
                        break;
                    case AutoFilterOperator.BelowAverage:
                        shown[i] = !double.IsNaN(number) && number < threshold;
                        break;
                    case AutoFilterOperator.CellColor:
                        shown[i] = SameFill(XlStyles.ToFill(cell.Style.Fill), (Fill)Criteria1);
                        break;
                    case AutoFilterOperator.FontColor:
                        Color wanted = (Color)Criteria1;
                        Color color = AutoFilterColumn.FontColorOf(cell);
                        shown[i] = wanted.IsAutoColor() ? color.IsAutoColor() : color == wanted;
                        break;
                }
            }
            return shown;
        }

        /// <summary>Whether ClosedXML's model can hold the criterion: not a color, nor a list of no values.</summary>
        internal bool Writable
        {
            get { return Operator != AutoFilterOperator.CellColor && Operator != AutoFilterOperator.FontColor && (Operator != AutoFilterOperator.Values || Values?.Length > 0); }
        }

        /// <summary>Puts the criterion (a Writable one) on a column of a ClosedXML filter, for writing.</summary>
        internal void Write(IXLFilterColumn column)
        {
            switch (Operator)
            {
                case AutoFilterOperator.Values:
                    Array.ForEach(Values, v => column.AddFilter(v, false));
                    break;
                case AutoFilterOperator.And:
                    var (op, value) = Criterion(Criteria1);
                    IXLFilterConnector first = op == "<>" ? column.NotEqualTo(value, false) : op == ">" ? column.GreaterThan(value, false)
                        : op == ">=" ? column.EqualOrGreaterThan(value, false) : op == "<" ? column.LessThan(value, false)
                        : op == "<=" ? column.EqualOrLessThan(value, false) : column.EqualTo(value, false);
                    if (Criteria2 != null)
                    {
                        (op, value) = Criterion(Criteria2);
                        IXLCustomFilteredColumn and = first.And;
                        switch (op)
                        {
                            case "<>": and.NotEqualTo(value, false); break;
                            case ">": and.GreaterThan(value, false); break;
                            case ">=": and.EqualOrGreaterThan(value, false); break;
                            case "<": and.LessThan(value, false); break;
                            case "<=": and.EqualOrLessThan(value, false); break;
                            default: and.EqualTo(value, false); break;
                        }
                    }
                    break;
                case AutoFilterOperator.Top10Items:
                    column.Top(Convert.ToInt32(Criteria1, CultureInfo.InvariantCulture), XLTopBottomType.Items, false);
                    break;
                case AutoFilterOperator.AboveAverage:
                    column.AboveAverage(false);
                    break;
                case AutoFilterOperator.BelowAverage:
                    column.BelowAverage(false);
                    break;
            }
        }

        /// <summary>The operator of a criterion (= when none is given) and its operand, a number where it reads as one.</summary>
        private static (string, XLCellValue) Criterion(object criteria)
        {
            string text = Convert.ToString(criteria, CultureInfo.InvariantCulture) ?? string.Empty;
            string op = Operators.FirstOrDefault(o => text.StartsWith(o, StringComparison.Ordinal)) ?? "=";
            string operand = text.StartsWith(op, StringComparison.Ordinal) ? text.Substring(op.Length) : text;
            return (op, double.TryParse(operand, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : operand);
        }

        /// <summary>
        /// The criterion of a file's filter column, or null for one a ColumnFilter can't hold (colors, date groups,
        /// dynamic dates, either of two criteria, top or bottom percentages, bottom items).
        /// </summary>
        internal static ColumnFilter Read(Xml.FilterColumn xml)
        {
            if (xml.Filters != null && !xml.Filters.Elements<Xml.DateGroupItem>().Any())
            {
                var values = xml.Filters.Elements<Xml.Filter>().Select(f => f.Val?.Value ?? string.Empty);
                return new ColumnFilter((xml.Filters.Blank?.Value == true ? values.Concat(new[] { string.Empty }) : values).ToArray());
            }
            var custom = xml.CustomFilters?.Elements<Xml.CustomFilter>().ToList();
            if (custom != null && custom.Count > 0 && (custom.Count == 1 || xml.CustomFilters.And?.Value == true))
            {
                var ops = new Dictionary<Xml.FilterOperatorValues, string>
                {
                    { Xml.FilterOperatorValues.Equal, "=" }, { Xml.FilterOperatorValues.NotEqual, "<>" },
                    { Xml.FilterOperatorValues.GreaterThan, ">" }, { Xml.FilterOperatorValues.GreaterThanOrEqual, ">=" },
                    { Xml.FilterOperatorValues.LessThan, "<" }, { Xml.FilterOperatorValues.LessThanOrEqual, "<=" },
                };
                string[] criteria = custom.Select(c => ops[c.Operator?.Value ?? Xml.FilterOperatorValues.Equal] + c.Val?.Value).ToArray();
                return new ColumnFilter(AutoFilterOperator.And, criteria[0], criteria.Length > 1 ? criteria[1] : null);
            }
            var top = xml.Top10;
            if (top != null && top.Top?.Value != false && top.Percent?.Value != true)
            {
                return new ColumnFilter(AutoFilterOperator.Top10Items, (int)top.Val.Value, null);
            }
            var dynamic = xml.DynamicFilter?.Type?.Value;
            if (dynamic == Xml.DynamicFilterValues.AboveAverage || dynamic == Xml.DynamicFilterValues.BelowAverage)
            {
                return new ColumnFilter(dynamic == Xml.DynamicFilterValues.AboveAverage ? AutoFilterOperator.AboveAverage : AutoFilterOperator.BelowAverage, null, null);
            }
            return null;
        }

        /// <summary>Whether a fill is the one asked for; every kind of "no fill" counts as the same.</summary>
        internal static bool SameFill(Fill fill, Fill wanted)
        {
            return wanted.IsNoFill() ? fill.IsNoFill() : fill.Equals(wanted);
        }

        /// <summary>A number or date (as its serial number) held by the cell; NaN for anything else.</summary>
        internal static double Number(XLCellValue value)
        {
            if (value.IsNumber)
            {
                return value.GetNumber();
            }
            if (value.IsDateTime)
            {
                return value.GetDateTime().ToOADate();
            }
            if (value.IsTimeSpan)
            {
                return value.GetTimeSpan().TotalDays;
            }
            return double.NaN;
        }

        private static bool Test(object criteria, IXLCell cell, double number)
        {
            string text = Convert.ToString(criteria, CultureInfo.InvariantCulture) ?? string.Empty;
            string op = Operators.FirstOrDefault(o => text.StartsWith(o, StringComparison.Ordinal)) ?? "=";
            string operand = text.StartsWith(op, StringComparison.Ordinal) ? text.Substring(op.Length) : text;
            int compared;
            if (operand.Length == 0)
            {
                // "=" alone asks for blanks, "<>" alone for anything but blanks.
                compared = cell.Value.IsBlank ? 0 : 1;
            }
            else if (TryOperandNumber(operand, out double wanted) && !double.IsNaN(number))
            {
                compared = number.CompareTo(wanted);
            }
            else if (op == "=" || op == "<>")
            {
                compared = Wildcard(operand).IsMatch(NumberFormatter.CellText(cell)) ? 0 : 1;
            }
            else if (!double.IsNaN(wanted) || !double.IsNaN(number))
            {
                // A number and a text are never larger or smaller than each other.
                return false;
            }
            else
            {
                compared = string.Compare(NumberFormatter.CellText(cell), operand, StringComparison.CurrentCultureIgnoreCase);
            }
            switch (op)
            {
                case "<>": return compared != 0;
                case ">=": return compared >= 0;
                case "<=": return compared <= 0;
                case ">": return compared > 0;
                case "<": return compared < 0;
                default: return compared == 0;
            }
        }

        /// <summary>
        /// The operand as a number (a date as its serial number; one before the year 100 has none);
        /// NaN when it is neither.
        /// </summary>
        private static bool TryOperandNumber(string operand, out double number)
        {
            if (double.TryParse(operand, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return true;
            }
            if (DateTime.TryParse(operand, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date) && date.Year >= 100)
            {
                number = date.ToOADate();
                return true;
            }
            number = double.NaN;
            return false;
        }

        private static Regex Wildcard(string pattern)
        {
            string expression = Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".");
            return new Regex("^" + expression + "$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline);
        }
    }
}
