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
    /// Carries a worksheet's conditional-format rules to and from its ClosedXML sheet. The rules
    /// live in the worksheet; the ClosedXML sheet holds them only while the file is read or
    /// written. Above/below-average rules, which ClosedXML does not write, go to the file as the
    /// formula rule that tests the same and are known again by that formula. Kinds a file holds
    /// that the model has no place for, and icon sets ClosedXML does not know, are left out.
    /// </summary>
    internal static class XlConditionalFormats
    {
        private static readonly Regex AverageFormula = new Regex(@"^=?\$?[A-Z]+\$?\d+([<>])AVERAGE\((.+)\)$", RegexOptions.IgnoreCase);

        /// <summary>Takes the rules of the ClosedXML sheet into the worksheet, and off the ClosedXML sheet.</summary>
        public static void Read(Worksheet sheet)
        {
            foreach (IXLConditionalFormat xl in sheet.Xl.ConditionalFormats)
            {
                Reference[] ranges = xl.Ranges.Select(r => new Reference(
                    r.RangeAddress.FirstAddress.RowNumber - 1, r.RangeAddress.FirstAddress.ColumnNumber - 1,
                    r.RangeAddress.LastAddress.RowNumber - 1, r.RangeAddress.LastAddress.ColumnNumber - 1)).ToArray();
                FormatCondition condition = ToCondition(sheet, ranges, xl);
                if (condition != null)
                {
                    sheet.FormatConditionList.Add(condition);
                }
            }
            sheet.Xl.ConditionalFormats.RemoveAll();
        }

        /// <summary>Puts the worksheet's rules on its ClosedXML sheet, for writing.</summary>
        public static void Write(Worksheet sheet)
        {
            sheet.Xl.ConditionalFormats.RemoveAll();
            foreach (FormatCondition condition in sheet.FormatConditionList)
            {
                if (condition.Ranges.Length == 0 || !Writable(condition))
                {
                    continue;
                }
                IXLRange first = XlRange(sheet, condition.Ranges[0]);
                IXLConditionalFormat xl = first.AddConditionalFormat();
                foreach (Reference other in condition.Ranges.Skip(1))
                {
                    xl.Ranges.Add(XlRange(sheet, other));
                }
                IXLStyle style = Describe(condition, xl, first);
                if (style != null && condition.Format != null)
                {
                    XlStyles.Apply(condition.Format, style);
                }
            }
        }

        /// <summary>Takes the rules off the ClosedXML sheet again once the file is written.</summary>
        public static void Clear(Worksheet sheet)
        {
            sheet.Xl.ConditionalFormats.RemoveAll();
        }

        private static IXLRange XlRange(Worksheet sheet, Reference r)
        {
            int row2 = r.Row2 < 0 ? XLHelper.MaxRowNumber : r.Row2 + 1;
            int column2 = r.Column2 < 0 ? XLHelper.MaxColumnNumber : r.Column2 + 1;
            return sheet.Xl.Range(Math.Max(0, r.Row) + 1, Math.Max(0, r.Column) + 1, row2, column2);
        }

        /// <summary>Sets the rule's kind and values on the ClosedXML rule; the style to write the rule's format to, or null.</summary>
        private static IXLStyle Describe(FormatCondition c, IXLConditionalFormat xl, IXLRange first)
        {
            switch (c.Type)
            {
                case FormatConditionType.CellValue:
                    string a = Operand(c, c.Formula1);
                    switch (c.Operator)
                    {
                        case FormatConditionOperator.Between: return xl.WhenBetween(a, Operand(c, c.Formula2));
                        case FormatConditionOperator.GreaterThan: return xl.WhenGreaterThan(a);
                        case FormatConditionOperator.GreaterThanOrEqualTo: return xl.WhenEqualOrGreaterThan(a);
                        case FormatConditionOperator.LessThan: return xl.WhenLessThan(a);
                        default: return xl.WhenEquals(a);
                    }
                case FormatConditionType.SpecificText:
                    return xl.WhenContains((c.Formula1 ?? string.Empty).Trim('"'));
                case FormatConditionType.TimePeriod:
                    return xl.WhenDateIs(ToXL(c.TimePeriod));
                case FormatConditionType.TopBottom:
                    XLTopBottomType kind = c.Percent ? XLTopBottomType.Percent : XLTopBottomType.Items;
                    return c.TopBottom == TopBottom.Bottom ? xl.WhenIsBottom(c.Rank, kind) : xl.WhenIsTop(c.Rank, kind);
                case FormatConditionType.Averages:
                    string cell = first.FirstCell().Address.ToString();
                    string all = first.RangeAddress.ToStringFixed();
                    return xl.WhenIsTrue(cell + (c.AboveBelow == AboveBelow.AboveAverage ? ">" : "<") + "AVERAGE(" + all + ")");
                case FormatConditionType.DuplicateValues:
                case FormatConditionType.UniqueValues:
                    return c.DupeUnique == DupeUnique.Duplicate ? xl.WhenIsDuplicate() : xl.WhenIsUnique();
                case FormatConditionType.Expression:
                    return xl.WhenIsTrue((c.Formula1 ?? string.Empty).TrimStart('='));
                case FormatConditionType.ColorScale:
                    WriteColorScale(c, xl);
                    return null;
                case FormatConditionType.DataBar:
                    xl.DataBar(XlStyles.ToXLColor(c.BarColor.Color), c.ShowBarOnly).LowestValue().HighestValue();
                    return null;
                case FormatConditionType.IconSet:
                    IXLCFIconSet icons = xl.IconSet((XLIconSetStyle)(int)c.IconSet, c.ReverseOrder, c.ShowIconOnly);
                    foreach (IconCriterion criterion in c.IconCriteria)
                    {
                        XLCFIconSetOperator op = criterion.Operator == FormatConditionOperator.GreaterThan ? XLCFIconSetOperator.GreaterThan : XLCFIconSetOperator.EqualOrGreaterThan;
                        icons.AddValue(op, criterion.Value ?? "0", ToXL(criterion.Type));
                    }
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>Whether ClosedXML can write the rule: the kinds the model keeps values for, and icon sets ClosedXML knows.</summary>
        private static bool Writable(FormatCondition c)
        {
            switch (c.Type)
            {
                case FormatConditionType.IconSet:
                    return (int)c.IconSet <= (int)XLIconSetStyle.FiveQuarters;
                case FormatConditionType.CellValue:
                case FormatConditionType.SpecificText:
                case FormatConditionType.TimePeriod:
                case FormatConditionType.TopBottom:
                case FormatConditionType.Averages:
                case FormatConditionType.DuplicateValues:
                case FormatConditionType.UniqueValues:
                case FormatConditionType.Expression:
                case FormatConditionType.ColorScale:
                case FormatConditionType.DataBar:
                    return true;
                default:
                    return false;
            }
        }

        private static void WriteColorScale(FormatCondition c, IXLConditionalFormat xl)
        {
            ColorScaleCriterion[] points = c.ColorScaleCriteria;
            ColorScaleCriterion low = points[0];
            ColorScaleCriterion high = points[points.Length - 1];
            IXLCFColorScaleMid mid = low.Type == CfValueType.Lowest
                ? xl.ColorScale().LowestValue(XlStyles.ToXLColor(low.FormatColor.Color))
                : xl.ColorScale().Minimum(ToXL(low.Type), low.Value ?? "0", XlStyles.ToXLColor(low.FormatColor.Color));
            if (points.Length == 3)
            {
                ColorScaleCriterion m = points[1];
                IXLCFColorScaleMax max = mid.Midpoint(ToXL(m.Type), m.Value ?? "50", XlStyles.ToXLColor(m.FormatColor.Color));
                if (high.Type == CfValueType.Highest)
                {
                    max.HighestValue(XlStyles.ToXLColor(high.FormatColor.Color));
                }
                else
                {
                    max.Maximum(ToXL(high.Type), high.Value ?? "100", XlStyles.ToXLColor(high.FormatColor.Color));
                }
            }
            else if (high.Type == CfValueType.Highest)
            {
                mid.HighestValue(XlStyles.ToXLColor(high.FormatColor.Color));
            }
            else
            {
                mid.Maximum(ToXL(high.Type), high.Value ?? "100", XlStyles.ToXLColor(high.FormatColor.Color));
            }
        }

        private static FormatCondition ToCondition(Worksheet sheet, Reference[] ranges, IXLConditionalFormat xl)
        {
            FormatCondition c;
            switch (xl.ConditionalFormatType)
            {
                case XLConditionalFormatType.CellIs:
                    FormatConditionOperator? op = ToOperator(xl.Operator);
                    if (op == null)
                    {
                        return null;
                    }
                    c = new FormatCondition(sheet, ranges, FormatConditionType.CellValue) { Operator = op.Value, Formula1 = ReadOperand(xl, 1), Formula2 = ReadOperand(xl, 2) };
                    break;
                case XLConditionalFormatType.ContainsText:
                    c = new FormatCondition(sheet, ranges, FormatConditionType.SpecificText) { Formula1 = Value(xl, 1) };
                    break;
                case XLConditionalFormatType.TimePeriod:
                    c = new FormatCondition(sheet, ranges, FormatConditionType.TimePeriod) { TimePeriod = ToPeriod(xl.TimePeriod) };
                    break;
                case XLConditionalFormatType.Top10:
                    int rank;
                    c = new FormatCondition(sheet, ranges, FormatConditionType.TopBottom)
                    {
                        TopBottom = xl.Bottom ? TopBottom.Bottom : TopBottom.Top,
                        Percent = xl.Percent,
                        Rank = int.TryParse(Value(xl, 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out rank) ? rank : 10,
                    };
                    break;
                case XLConditionalFormatType.IsDuplicate:
                case XLConditionalFormatType.IsUnique:
                    c = new FormatCondition(sheet, ranges, FormatConditionType.DuplicateValues)
                    {
                        DupeUnique = xl.ConditionalFormatType == XLConditionalFormatType.IsDuplicate ? DupeUnique.Duplicate : DupeUnique.Unique,
                    };
                    break;
                case XLConditionalFormatType.Expression:
                    string formula = Value(xl, 1) ?? string.Empty;
                    Match average = AverageFormula.Match(formula.Replace(" ", string.Empty));
                    c = average.Success
                        ? new FormatCondition(sheet, ranges, FormatConditionType.Averages) { AboveBelow = average.Groups[1].Value == ">" ? AboveBelow.AboveAverage : AboveBelow.BelowAverage }
                        : new FormatCondition(sheet, ranges, FormatConditionType.Expression) { Formula1 = "=" + formula.TrimStart('=') };
                    break;
                case XLConditionalFormatType.ColorScale:
                    c = new FormatCondition(sheet, ranges, FormatConditionType.ColorScale);
                    c.ColorScaleCriteria = xl.ContentTypes.Select(pair => new ColorScaleCriterion
                    {
                        Type = ToValueType(pair.Value),
                        Value = ReadOperand(xl, pair.Key),
                    }).ToArray();
                    for (int i = 0; i < c.ColorScaleCriteria.Length; i++)
                    {
                        c.ColorScaleCriteria[i].FormatColor.Color = XlStyles.ToColor(xl.Colors[i + 1]);
                    }
                    return c;
                case XLConditionalFormatType.DataBar:
                    // ClosedXML writes every data bar with a gradient fill and reads no fill type, so a file's bar is a gradient one.
                    c = new FormatCondition(sheet, ranges, FormatConditionType.DataBar) { ShowBarOnly = xl.ShowBarOnly, BarFillType = DataBarFillType.Gradient };
                    c.BarColor.Color = XlStyles.ToColor(xl.Colors[1]);
                    return c;
                case XLConditionalFormatType.IconSet:
                    c = new FormatCondition(sheet, ranges, FormatConditionType.IconSet)
                    {
                        IconSet = (IconSetType)(int)xl.IconSetStyle,
                        ReverseOrder = xl.ReverseIconOrder,
                        ShowIconOnly = xl.ShowIconOnly,
                    };
                    for (int i = 0; i < c.IconCriteria.Length && xl.ContentTypes.ContainsKey(i + 1); i++)
                    {
                        c.IconCriteria[i].Type = ToValueType(xl.ContentTypes[i + 1]);
                        c.IconCriteria[i].Value = ReadOperand(xl, i + 1);
                        c.IconCriteria[i].Operator = xl.IconSetOperators.ContainsKey(i + 1) && xl.IconSetOperators[i + 1] == XLCFIconSetOperator.GreaterThan
                            ? FormatConditionOperator.GreaterThan
                            : FormatConditionOperator.GreaterThanOrEqualTo;
                    }
                    return c;
                default:
                    return null;
            }
            c.Format = DifferentialFormat(xl.Style);
            return c;
        }

        /// <summary>Only the parts of a rule's style that it sets: those that differ from a blank style.</summary>
        private static StyleFormat DifferentialFormat(IXLStyle style)
        {
            StyleFormat blank = XlStyles.ToStyleFormat(XLWorkbook.DefaultStyle);
            StyleFormat read = XlStyles.ToStyleFormat(style);
            var format = new StyleFormat();
            if (read.NumberFormat.FormatCode != blank.NumberFormat.FormatCode) format.NumberFormat = read.NumberFormat;
            format.Font = DifferentialFont(read.Font, blank.Font);
            if (read.Fill != blank.Fill) format.Fill = read.Fill;
            if (read.Border != blank.Border) format.Border = read.Border;
            return format;
        }

        /// <summary>A font with only the attributes in which read differs from blank set.</summary>
        private static Font DifferentialFont(Font read, Font blank)
        {
            var font = new Font();
            if (read.Name != blank.Name) font.Name = read.Name;
            if (read.Size != blank.Size) font.Size = read.Size;
            if (read.Bold != blank.Bold) font.Bold = read.Bold;
            if (read.Italic != blank.Italic) font.Italic = read.Italic;
            if (read.Strikethrough != blank.Strikethrough) font.Strikethrough = read.Strikethrough;
            if (read.Color != blank.Color) font.Color = read.Color;
            if (read.Underline != blank.Underline) font.Underline = read.Underline;
            if (read.VerticalAlign != blank.VerticalAlign) font.VerticalAlign = read.VerticalAlign;
            return font;
        }

        private static string Value(IXLConditionalFormat xl, int key)
        {
            return xl.Values.ContainsKey(key) ? xl.Values[key]?.Value : null;
        }

        /// <summary>
        /// A rule value as ClosedXML takes it: a number or quoted text as it is, a formula (=$B$3, =Sheet2!$B$3) with its
        /// leading = (ClosedXML quotes a value without one as text), other text as the number it types as (a date, a
        /// percentage) or else quoted.
        /// </summary>
        private static string Operand(FormatCondition c, string text)
        {
            bool formula = (text ?? string.Empty).StartsWith("=", StringComparison.Ordinal);
            text = (text ?? string.Empty).TrimStart('=');
            double number;
            if (text.Length == 0 || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) || text.StartsWith("\""))
            {
                return text;
            }
            if (formula)
            {
                return "=" + text;
            }
            double? typed = c.TypedNumber(text);
            return typed != null ? typed.Value.ToString(CultureInfo.InvariantCulture) : "\"" + text + "\"";
        }

        /// <summary>A rule value read back as written: a number or quoted text as it is, a formula with its leading = again.</summary>
        private static string ReadOperand(IXLConditionalFormat xl, int key)
        {
            string text = Value(xl, key);
            double number;
            return string.IsNullOrEmpty(text) || text.StartsWith("\"") || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? text : "=" + text;
        }

        private static FormatConditionOperator? ToOperator(XLCFOperator op)
        {
            switch (op)
            {
                case XLCFOperator.Between: return FormatConditionOperator.Between;
                case XLCFOperator.Equal: return FormatConditionOperator.EqualTo;
                case XLCFOperator.GreaterThan: return FormatConditionOperator.GreaterThan;
                case XLCFOperator.EqualOrGreaterThan: return FormatConditionOperator.GreaterThanOrEqualTo;
                case XLCFOperator.LessThan: return FormatConditionOperator.LessThan;
                default: return null;
            }
        }

        private static XLCFContentType ToXL(CfValueType type)
        {
            switch (type)
            {
                case CfValueType.Number: return XLCFContentType.Number;
                case CfValueType.Percent: return XLCFContentType.Percent;
                case CfValueType.Formula: return XLCFContentType.Formula;
                case CfValueType.Lowest: return XLCFContentType.Minimum;
                case CfValueType.Highest: return XLCFContentType.Maximum;
                default: return XLCFContentType.Percentile;
            }
        }

        private static CfValueType ToValueType(XLCFContentType type)
        {
            switch (type)
            {
                case XLCFContentType.Number: return CfValueType.Number;
                case XLCFContentType.Percent: return CfValueType.Percent;
                case XLCFContentType.Formula: return CfValueType.Formula;
                case XLCFContentType.Minimum: return CfValueType.Lowest;
                case XLCFContentType.Maximum: return CfValueType.Highest;
                default: return CfValueType.Percentile;
            }
        }

        private static readonly TimePeriods[] Periods =
        {
            TimePeriods.Yesterday, TimePeriods.Today, TimePeriods.Tomorrow, TimePeriods.Last7Days, TimePeriods.LastWeek,
            TimePeriods.ThisWeek, TimePeriods.NextWeek, TimePeriods.LastMonth, TimePeriods.ThisMonth, TimePeriods.NextMonth,
        };

        private static XLTimePeriod ToXL(TimePeriods period)
        {
            return (XLTimePeriod)Math.Max(0, Array.IndexOf(Periods, period));
        }

        private static TimePeriods ToPeriod(XLTimePeriod period)
        {
            return Periods[(int)period];
        }
    }
}
