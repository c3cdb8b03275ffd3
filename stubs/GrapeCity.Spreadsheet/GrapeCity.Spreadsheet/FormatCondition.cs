// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// A conditional-format rule kept by its worksheet: the blocks it is for and what it tests.
    /// It tests the values of its own cells: numbers for comparisons, ranks, averages, icons;
    /// text for SpecificText; shown values for duplicates; dates for time periods.
    /// </summary>
    public partial class FormatCondition : ITop10, IAboveAverage, IUniqueValues, IIconSetCondition, IColorScale, IDatabar
    {
        private readonly Worksheet _sheet;
        private readonly Reference[] _ranges;
        private IconSetType _iconSet;

        internal FormatCondition(Worksheet sheet, Reference[] ranges, FormatConditionType type)
        {
            _sheet = sheet;
            _ranges = ranges;
            Type = type;
            Format = StyleFormat.Empty;
            Rank = 10;
            IconCriteria = new IconCriterion[0];
            ColorScaleCriteria = new ColorScaleCriterion[0];
        }

        public FormatConditionType Type { get; private set; }

        public IRange AppliesTo
        {
            get { return _sheet.Range(_ranges); }
        }

        internal Reference[] Ranges
        {
            get { return _ranges; }
        }

        public StyleFormat Format { get; set; }

        public FormatConditionOperator Operator { get; internal set; }

        public string Formula1 { get; internal set; }

        public string Formula2 { get; internal set; }

        public TimePeriods TimePeriod { get; internal set; }

        public TopBottom TopBottom { get; set; }

        public int Rank { get; set; }

        public bool Percent { get; set; }

        public AboveBelow AboveBelow { get; set; }

        public DupeUnique DupeUnique { get; set; }

        public IconSetType IconSet
        {
            get { return _iconSet; }
            set
            {
                _iconSet = value;
                int count = CfIcon.Count(value);
                IconCriteria = new IconCriterion[count];
                for (int i = 0; i < count; i++)
                {
                    IconCriteria[i] = new IconCriterion
                    {
                        Icon = new CfIcon(value, i),
                        Type = CfValueType.Percent,
                        Value = (i * 100 / count).ToString(CultureInfo.InvariantCulture),
                        Operator = FormatConditionOperator.GreaterThanOrEqualTo,
                    };
                }
            }
        }

        public bool ReverseOrder { get; set; }

        public bool ShowIconOnly { get; set; }

        public IconCriterion[] IconCriteria { get; private set; }

        public ColorScaleCriterion[] ColorScaleCriteria { get; internal set; }

        public FormatColor BarColor { get; } = new FormatColor();

        public DataBarFillType BarFillType { get; set; }

        public int Priority
        {
            get { return _sheet.FormatConditionList.IndexOf(this) + 1; }
            set
            {
                List<FormatCondition> conditions = _sheet.FormatConditionList;
                if (conditions.Remove(this))
                {
                    conditions.Insert(Math.Max(0, Math.Min(conditions.Count, value - 1)), this);
                    _sheet.WorkbookSet?.UIManager?.DataChanged(_sheet, -1, -1, -1, -1, UI.ActionCategory.InvalidateLayout);
                }
            }
        }

        public void Delete()
        {
            _sheet.FormatConditionList.Remove(this);
            _sheet.WorkbookSet?.UIManager?.DataChanged(_sheet, -1, -1, -1, -1, UI.ActionCategory.InvalidateLayout);
        }

        internal bool AppliesToCell(int row, int column)
        {
            return _ranges.Any(r => r.IsIntersected(row, column, row, column));
        }

        /// <summary>The values of the rule's cells (numbers only when numbers is set).</summary>
        private List<XLCellValue> Values(bool numbers)
        {
            var values = new List<XLCellValue>();
            foreach (Reference r in _ranges)
            {
                int row2 = Math.Min(r.Row2 < 0 ? _sheet.RowCount - 1 : r.Row2, _sheet.Xl.LastRowUsed()?.RowNumber() - 1 ?? -1);
                int column2 = Math.Min(r.Column2 < 0 ? _sheet.ColumnCount - 1 : r.Column2, _sheet.Xl.LastColumnUsed()?.ColumnNumber() - 1 ?? -1);
                for (int i = Math.Max(0, r.Row); i <= row2; i++)
                {
                    for (int j = Math.Max(0, r.Column); j <= column2; j++)
                    {
                        XLCellValue v = _sheet.Xl.Cell(i + 1, j + 1).Value;
                        if (!numbers || v.IsUnifiedNumber)
                        {
                            values.Add(v);
                        }
                    }
                }
            }
            return values;
        }

        private static double? Number(string text)
        {
            double d;
            if (text != null && double.TryParse(text.TrimStart('='), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return d;
            }
            return null;
        }

        /// <summary>Whether the rule gives its format to the cell (false for icon sets, colour scales and data bars).</summary>
        internal bool Matches(int row, int column)
        {
            XLCellValue v = _sheet.Xl.Cell(row + 1, column + 1).Value;
            double x = v.IsUnifiedNumber ? v.GetUnifiedNumber() : double.NaN;
            switch (Type)
            {
                case FormatConditionType.CellValue:
                {
                    double? a = Operand(Formula1, row, column);
                    double? b = Operator == FormatConditionOperator.Between ? Operand(Formula2, row, column) : null;
                    if (!v.IsUnifiedNumber || a == null)
                    {
                        // A formula operand (=$C$1) is compared by the text it gives for the cell, other text as written.
                        string text = Number(Formula1) == null && (Formula1 ?? "").StartsWith("=") ? Evaluate(Formula1, row, column).ToString() : (Formula1 ?? "").Trim('=', '"');
                        return Operator == FormatConditionOperator.EqualTo && !v.IsBlank && string.Equals(v.ToString(), text, StringComparison.OrdinalIgnoreCase);
                    }
                    switch (Operator)
                    {
                        case FormatConditionOperator.Between: return b != null && x >= Math.Min(a.Value, b.Value) && x <= Math.Max(a.Value, b.Value);
                        case FormatConditionOperator.EqualTo: return x == a;
                        case FormatConditionOperator.GreaterThan: return x > a;
                        case FormatConditionOperator.GreaterThanOrEqualTo: return x >= a;
                        case FormatConditionOperator.LessThan: return x < a;
                    }
                    return false;
                }
                case FormatConditionType.SpecificText:
                    return !v.IsBlank && v.ToString().IndexOf((Formula1 ?? "").Trim('"'), StringComparison.OrdinalIgnoreCase) >= 0;
                case FormatConditionType.TimePeriod:
                    return v.IsDateTime && InPeriod(v.GetDateTime().Date, DateTime.Today);
                case FormatConditionType.TopBottom:
                {
                    if (!v.IsUnifiedNumber)
                    {
                        return false;
                    }
                    List<double> numbers = Values(true).Select(n => n.GetUnifiedNumber()).ToList();
                    int rank = Percent ? Math.Max(1, numbers.Count * Rank / 100) : Rank;
                    int beyond = TopBottom == TopBottom.Top ? numbers.Count(n => n > x) : numbers.Count(n => n < x);
                    return beyond < rank;
                }
                case FormatConditionType.Averages:
                {
                    if (!v.IsUnifiedNumber)
                    {
                        return false;
                    }
                    double average = Values(true).Average(n => n.GetUnifiedNumber());
                    return AboveBelow == AboveBelow.AboveAverage ? x > average : x < average;
                }
                case FormatConditionType.Expression:
                    return IsTrue(row, column);
                case FormatConditionType.DuplicateValues:
                case FormatConditionType.UniqueValues:
                {
                    if (v.IsBlank)
                    {
                        return false;
                    }
                    string text = v.ToString();
                    int count = Values(false).Count(n => string.Equals(n.ToString(), text, StringComparison.OrdinalIgnoreCase));
                    return DupeUnique == DupeUnique.Duplicate ? count > 1 : count == 1;
                }
            }
            return false;
        }

        /// <summary>A cell reference of a formula, outside quoted text and not a function's name.</summary>
        private static readonly System.Text.RegularExpressions.Regex CellReferenceText =
            new System.Text.RegularExpressions.Regex(@"""[^""]*""|(?<![A-Za-z0-9_.!])(\$?)([A-Za-z]{1,3})(\$?)(\d+)(?![A-Za-z0-9_(!])");

        /// <summary>
        /// Whether a formula rule is true for the cell: the formula, written for the first cell of
        /// the first block, has its relative references moved to the cell and is worked out by
        /// ClosedXML; TRUE or a number other than zero is true, anything else (an error too) false.
        /// </summary>
        private bool IsTrue(int row, int column)
        {
            XLCellValue result = Evaluate(Formula1, row, column);
            return result.IsBoolean ? result.GetBoolean() : result.IsNumber && result.GetNumber() != 0;
        }

        /// <summary>
        /// A cell-value rule's operand (an icon set's threshold, a colour scale's point too) for the cell: text starting with = (=$B$3, =B3, =Sheet2!$B$3) worked out
        /// for the cell as a formula rule's formula is, other text the number it types as; null when that gives no number.
        /// </summary>
        private double? Operand(string text, int row, int column)
        {
            double? number = Number(text);
            if (number != null || text == null)
            {
                return number;
            }
            if (!text.StartsWith("=", StringComparison.Ordinal))
            {
                return TypedNumber(text);
            }
            XLCellValue result = Evaluate(text, row, column);
            return result.IsUnifiedNumber ? result.GetUnifiedNumber() : (double?)null;
        }

        /// <summary>
        /// The number an operand that is no formula types as in the workbook's culture, read as text typed into
        /// a General cell is (a number, a date, a time, a percentage), or null (text).
        /// </summary>
        internal double? TypedNumber(string text)
        {
            object typed = NumberFormat.General.GetFormatter(_sheet.WorkbookSet?.Culture).ParseText(text);
            return typed is DateTime date ? date.ToOADate() : typed is TimeSpan time ? time.TotalDays : typed as double?;
        }

        /// <summary>
        /// A formula written for the first cell of the first block, its relative references moved to the cell,
        /// as ClosedXML works it out there (an error when it can't).
        /// </summary>
        private XLCellValue Evaluate(string text, int row, int column)
        {
            string formula = MoveReferences((text ?? string.Empty).TrimStart('='), row - _ranges[0].Row, column - _ranges[0].Column);
            try
            {
                return _sheet.Xl.Evaluate(formula, _sheet.Xl.Cell(row + 1, column + 1).Address.ToString());
            }
            catch (Exception)
            {
                return XLError.IncompatibleValue;
            }
        }

        /// <summary>
        /// A formula with its relative references moved by rows and columns (validation rules move theirs so too); with a
        /// moved block, its references to the block's cells are moved instead, relative or not, and the others stay.
        /// </summary>
        internal static string MoveReferences(string formula, int rows, int columns, Reference? moved = null)
        {
            return CellReferenceText.Replace(formula, m =>
            {
                if (!m.Groups[2].Success)
                {
                    return m.Value;
                }
                int column = XLHelper.GetColumnNumberFromLetter(m.Groups[2].Value);
                int row = int.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture);
                bool inside = moved.HasValue && moved.Value.Contains(row - 1, column - 1);
                int referenceColumn = column + (inside || !moved.HasValue && m.Groups[1].Length == 0 ? columns : 0);
                int referenceRow = row + (inside || !moved.HasValue && m.Groups[3].Length == 0 ? rows : 0);
                if (referenceColumn < 1 || referenceRow < 1)
                {
                    return "#REF!";
                }
                return m.Groups[1].Value + XLHelper.GetColumnLetterFromNumber(referenceColumn) + m.Groups[3].Value + referenceRow.ToString(CultureInfo.InvariantCulture);
            });
        }

        /// <summary>
        /// The icon an icon-set rule gives the cell: the last icon whose threshold the value
        /// reaches (percent and percentile thresholds taken between the lowest and highest value).
        /// </summary>
        internal CfIcon GetIcon(int row, int column)
        {
            XLCellValue v = _sheet.Xl.Cell(row + 1, column + 1).Value;
            if (Type != FormatConditionType.IconSet || !v.IsUnifiedNumber || IconCriteria.Length == 0)
            {
                return CfIcon.NoIcon;
            }
            double x = v.GetUnifiedNumber();
            List<double> numbers = Values(true).Select(n => n.GetUnifiedNumber()).ToList();
            double min = numbers.Min();
            double max = numbers.Max();
            int index = 0;
            for (int i = 1; i < IconCriteria.Length; i++)
            {
                IconCriterion c = IconCriteria[i];
                double? t = Operand(c.Value, row, column);
                if (t == null)
                {
                    continue;
                }
                double threshold = c.Type == CfValueType.Percent || c.Type == CfValueType.Percentile ? min + ((max - min) * t.Value / 100) : t.Value;
                if (c.Operator == FormatConditionOperator.GreaterThan ? x > threshold : x >= threshold)
                {
                    index = i;
                }
            }
            return IconCriteria[ReverseOrder ? IconCriteria.Length - 1 - index : index].Icon;
        }

        private bool InPeriod(DateTime date, DateTime today)
        {
            DateTime weekStart = today.AddDays(-(int)today.DayOfWeek);
            DateTime monthStart = new DateTime(today.Year, today.Month, 1);
            switch (TimePeriod)
            {
                case TimePeriods.Today: return date == today;
                case TimePeriods.Yesterday: return date == today.AddDays(-1);
                case TimePeriods.Tomorrow: return date == today.AddDays(1);
                case TimePeriods.Last7Days: return date <= today && date > today.AddDays(-7);
                case TimePeriods.ThisWeek: return date >= weekStart && date < weekStart.AddDays(7);
                case TimePeriods.LastWeek: return date >= weekStart.AddDays(-7) && date < weekStart;
                case TimePeriods.NextWeek: return date >= weekStart.AddDays(7) && date < weekStart.AddDays(14);
                case TimePeriods.ThisMonth: return date >= monthStart && date < monthStart.AddMonths(1);
                case TimePeriods.LastMonth: return date >= monthStart.AddMonths(-1) && date < monthStart;
                case TimePeriods.NextMonth: return date >= monthStart.AddMonths(1) && date < monthStart.AddMonths(2);
            }
            return false;
        }

        /// <summary>For a data bar: whether the bar is drawn without the cell's value.</summary>
        internal bool ShowBarOnly { get; set; }

        /// <summary>
        /// A data bar's length for the cell: its value's place from zero (or the lowest value, when
        /// it is below zero) to the highest value of the ranges, from 0 to 1.
        /// </summary>
        internal double GetDatabarRatio(int row, int column)
        {
            double x = _sheet.Xl.Cell(row + 1, column + 1).Value.GetUnifiedNumber();
            List<double> numbers = Values(true).Select(n => n.GetUnifiedNumber()).ToList();
            double min = Math.Min(0, numbers.Min());
            double max = numbers.Max();
            return max > min ? (x - min) / (max - min) : 0;
        }

        /// <summary>
        /// The colour a colour-scale rule gives the cell, or null when the rule gives none (not a
        /// colour scale, or no number in the cell). Between two points the colour is graded
        /// channel by channel; below the first point and above the last it is their colour.
        /// </summary>
        internal Color? GetColorScaleColor(int row, int column)
        {
            XLCellValue v = _sheet.Xl.Cell(row + 1, column + 1).Value;
            if (Type != FormatConditionType.ColorScale || !v.IsUnifiedNumber || ColorScaleCriteria.Length < 2)
            {
                return null;
            }
            double x = v.GetUnifiedNumber();
            List<double> numbers = Values(true).Select(n => n.GetUnifiedNumber()).OrderBy(n => n).ToList();
            var points = new double[ColorScaleCriteria.Length];
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = PointOf(ColorScaleCriteria[i], i, points.Length, numbers, row, column);
            }
            if (x <= points[0])
            {
                return ColorScaleCriteria[0].FormatColor.Color;
            }
            for (int i = 1; i < points.Length; i++)
            {
                if (x <= points[i])
                {
                    double t = points[i] > points[i - 1] ? (x - points[i - 1]) / (points[i] - points[i - 1]) : 1;
                    int from = ColorScaleCriteria[i - 1].FormatColor.Color.ToArgb();
                    int to = ColorScaleCriteria[i].FormatColor.Color.ToArgb();
                    return Color.FromArgb(255, Grade(from >> 16, to >> 16, t), Grade(from >> 8, to >> 8, t), Grade(from, to, t));
                }
            }
            return ColorScaleCriteria[points.Length - 1].FormatColor.Color;
        }

        /// <summary>
        /// The value a colour-scale point stands at: the lowest or highest value, a number, a
        /// percent of the way from lowest to highest, or a percentile (the middle point's value
        /// defaults to the 50th percentile).
        /// </summary>
        private double PointOf(ColorScaleCriterion criterion, int index, int count, List<double> sorted, int row, int column)
        {
            double min = sorted[0];
            double max = sorted[sorted.Count - 1];
            double? value = Operand(criterion.Value, row, column);
            switch (criterion.Type)
            {
                case CfValueType.Lowest:
                    return min;
                case CfValueType.Highest:
                    return max;
                case CfValueType.Number:
                case CfValueType.Formula:
                    return value ?? min;
                case CfValueType.Percent:
                    return min + ((max - min) * (value ?? 50) / 100);
                default:
                    double rank = (value ?? (index == 0 ? 0 : index == count - 1 ? 100 : 50)) / 100 * (sorted.Count - 1);
                    int below = (int)Math.Floor(rank);
                    int above = Math.Min(sorted.Count - 1, below + 1);
                    return sorted[below] + ((sorted[above] - sorted[below]) * (rank - below));
            }
        }

        private static int Grade(int from, int to, double t)
        {
            from &= 0xFF;
            to &= 0xFF;
            return (int)Math.Round(from + ((to - from) * t));
        }
    }
}
