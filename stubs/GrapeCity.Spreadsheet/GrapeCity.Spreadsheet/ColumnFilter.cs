// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ClosedXML.Excel;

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
                        shown[i] = values.Contains(cell.GetFormattedString());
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
                compared = Wildcard(operand).IsMatch(cell.GetFormattedString()) ? 0 : 1;
            }
            else if (!double.IsNaN(wanted) || !double.IsNaN(number))
            {
                // A number and a text are never larger or smaller than each other.
                return false;
            }
            else
            {
                compared = string.Compare(cell.GetFormattedString(), operand, StringComparison.CurrentCultureIgnoreCase);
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
