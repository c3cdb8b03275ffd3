using System;
using System.Linq;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// A conditional-format rule chosen in a dialog, not yet added to a sheet. Create binds it to
    /// the cells it is for; executing the result adds it there.
    /// </summary>
    internal interface ICfRuleData
    {
        FormatConditionType Type { get; }

        /// <summary>
        /// The format the rule gives to the cells it matches.
        /// </summary>
        StyleFormat Format { get; set; }

        CfRuleCommand Create(Worksheet worksheet, Reference[] ranges);

        /// <summary>
        /// Adds the rule to the cells of <paramref name="range"/>.
        /// </summary>
        void AddTo(IRange range);
    }

    /// <summary>
    /// A rule bound to the cells of a sheet; <see cref="Execute"/> adds it to each of them.
    /// </summary>
    internal class CfRuleCommand
    {
        private readonly ICfRuleData _rule;
        private readonly Worksheet _worksheet;
        private readonly Reference[] _ranges;

        internal CfRuleCommand(ICfRuleData rule, Worksheet worksheet, Reference[] ranges)
        {
            if (rule == null) throw new ArgumentNullException("rule");
            if (worksheet == null) throw new ArgumentNullException("worksheet");
            _rule = rule;
            _worksheet = worksheet;
            _ranges = ranges ?? new Reference[0];
        }

        /// <summary>
        /// Adds the rule to every range; with no range nothing is added. Returns whether anything
        /// was added.
        /// </summary>
        internal bool Execute(Workbook workbook)
        {
            if (_ranges.Length == 0)
            {
                return false;
            }
            _rule.AddTo(_worksheet.Range(_ranges));
            return true;
        }

        /// <summary>
        /// Deletes a rule that was edited and gives its place among the sheet's rules to the rule
        /// made from it, the one added last.
        /// </summary>
        internal static void Replace(Worksheet worksheet, IFormatCondition edited)
        {
            int priority = edited.Priority;
            edited.Delete();
            worksheet.Cells.FormatConditions.Last().Priority = priority;
        }
    }

    /// <summary>
    /// A rule on the cells' own values: a comparison with one or two values (CellValue), text
    /// the cells contain (SpecificText), or a time period their dates fall in (TimePeriod).
    /// </summary>
    internal class CellValueRuleData : ICfRuleData
    {
        /// <summary>
        /// The time period of a TimePeriod rule.
        /// </summary>
        internal TimePeriods dateOperator;

        internal CellValueRuleData(FormatConditionType type)
        {
            Type = type;
            Format = StyleFormat.Empty;
        }

        public FormatConditionType Type { get; private set; }

        public StyleFormat Format { get; set; }

        /// <summary>
        /// The comparison of a CellValue rule.
        /// </summary>
        internal FormatConditionOperator Operator { get; set; }

        /// <summary>
        /// The value (or formula) compared with; for SpecificText, the text looked for.
        /// </summary>
        internal string Formula1 { get; set; }

        /// <summary>
        /// The upper value of a Between comparison.
        /// </summary>
        internal string Formula2 { get; set; }

        public CfRuleCommand Create(Worksheet worksheet, Reference[] ranges)
        {
            return new CfRuleCommand(this, worksheet, ranges);
        }

        public void AddTo(IRange range)
        {
            IFormatCondition condition;
            switch (Type)
            {
                case FormatConditionType.TimePeriod:
                    condition = range.FormatConditions.AddTimePeriod(dateOperator);
                    break;
                case FormatConditionType.CellValue:
                case FormatConditionType.SpecificText:
                    condition = range.FormatConditions.Add(Type, Operator, Formula1, Formula2);
                    break;
                default:
                    throw new NotSupportedException(Type.ToString());
            }
            condition.Format = Format;
        }
    }

    /// <summary>
    /// A rule on the highest or lowest values: a count, or a percentage of the cells.
    /// </summary>
    internal class TopBottomRuleData : ICfRuleData
    {
        internal TopBottomRuleData(TopBottom topBottom, int rank, bool percent)
        {
            TopBottom = topBottom;
            Rank = rank;
            Percent = percent;
            Format = StyleFormat.Empty;
        }

        internal TopBottom TopBottom { get; private set; }

        internal int Rank { get; private set; }

        internal bool Percent { get; private set; }

        public FormatConditionType Type
        {
            get { return FormatConditionType.TopBottom; }
        }

        public StyleFormat Format { get; set; }

        public CfRuleCommand Create(Worksheet worksheet, Reference[] ranges)
        {
            return new CfRuleCommand(this, worksheet, ranges);
        }

        public void AddTo(IRange range)
        {
            ITop10 condition = range.FormatConditions.AddTop10();
            condition.TopBottom = TopBottom;
            condition.Rank = Rank;
            condition.Percent = Percent;
            condition.Format = Format;
        }
    }

    /// <summary>
    /// A rule on the values above or below the average of the cells.
    /// </summary>
    internal class AverageRuleData : ICfRuleData
    {
        internal AverageRuleData(bool above)
        {
            Above = above;
            Format = StyleFormat.Empty;
        }

        internal bool Above { get; private set; }

        public FormatConditionType Type
        {
            get { return FormatConditionType.Averages; }
        }

        public StyleFormat Format { get; set; }

        public CfRuleCommand Create(Worksheet worksheet, Reference[] ranges)
        {
            return new CfRuleCommand(this, worksheet, ranges);
        }

        public void AddTo(IRange range)
        {
            IAboveAverage condition = range.FormatConditions.AddAboveAverage();
            condition.AboveBelow = Above ? AboveBelow.AboveAverage : AboveBelow.BelowAverage;
            condition.Format = Format;
        }
    }

    /// <summary>
    /// An icon-set rule with its own thresholds: the icon set, and for each icon from the second
    /// on the value it starts at (the first icon takes what is left below).
    /// </summary>
    internal class IconSetThresholdRuleData : ICfRuleData
    {
        internal IconSetThresholdRuleData(IconSetType iconSet, IconItem[] items, bool showIconOnly)
        {
            IconSet = iconSet;
            Items = items;
            ShowIconOnly = showIconOnly;
            Format = StyleFormat.Empty;
        }

        internal IconSetType IconSet { get; private set; }

        /// <summary>
        /// The icons from the lowest values up.
        /// </summary>
        internal IconItem[] Items { get; private set; }

        internal bool ShowIconOnly { get; private set; }

        public FormatConditionType Type
        {
            get { return FormatConditionType.IconSet; }
        }

        public StyleFormat Format { get; set; }

        public CfRuleCommand Create(Worksheet worksheet, Reference[] ranges)
        {
            return new CfRuleCommand(this, worksheet, ranges);
        }

        public void AddTo(IRange range)
        {
            IIconSetCondition condition = range.FormatConditions.AddIconSetCondition();
            condition.IconSet = IconSet;
            condition.ShowIconOnly = ShowIconOnly;
            for (int i = 0; i < Items.Length; i++)
            {
                IconCriterion criterion = condition.IconCriteria[i];
                criterion.Icon = Items[i].Icon;
                if (i > 0)
                {
                    criterion.Type = Items[i].ValueType;
                    criterion.Value = Items[i].Value;
                    criterion.Operator = Items[i].IsGreaterThan ? FormatConditionOperator.GreaterThan : FormatConditionOperator.GreaterThanOrEqualTo;
                }
            }
        }
    }

    /// <summary>
    /// A rule that marks duplicate or unique values.
    /// </summary>
    internal class DuplicateRuleData : ICfRuleData
    {
        internal DuplicateRuleData(DupeUnique dupeUnique)
        {
            DupeUnique = dupeUnique;
            Format = StyleFormat.Empty;
        }

        public DupeUnique DupeUnique { get; private set; }

        public FormatConditionType Type
        {
            get { return FormatConditionType.DuplicateValues; }
        }

        public StyleFormat Format { get; set; }

        public CfRuleCommand Create(Worksheet worksheet, Reference[] ranges)
        {
            return new CfRuleCommand(this, worksheet, ranges);
        }

        public void AddTo(IRange range)
        {
            IUniqueValues condition = range.FormatConditions.AddUniqueValues();
            condition.DupeUnique = DupeUnique;
            condition.Format = Format;
        }
    }

    /// <summary>
    /// A colour scale on the cells' values: two or three points, each a kind of value (the
    /// lowest or highest value, a number, a percent or a percentile), the value itself where
    /// the kind takes one, and its colour.
    /// </summary>
    internal class ColorScaleThresholdRuleData : ICfRuleData
    {
        internal ColorScaleThresholdRuleData(CfValueType[] types, string[] values, Color[] colors)
        {
            Types = types;
            Values = values;
            Colors = colors;
            Format = StyleFormat.Empty;
        }

        internal CfValueType[] Types { get; private set; }

        internal string[] Values { get; private set; }

        internal Color[] Colors { get; private set; }

        public FormatConditionType Type
        {
            get { return FormatConditionType.ColorScale; }
        }

        public StyleFormat Format { get; set; }

        public CfRuleCommand Create(Worksheet worksheet, Reference[] ranges)
        {
            return new CfRuleCommand(this, worksheet, ranges);
        }

        public void AddTo(IRange range)
        {
            IColorScale condition = range.FormatConditions.AddColorScale(Types.Length);
            for (int i = 0; i < Types.Length; i++)
            {
                ColorScaleCriterion point = condition.ColorScaleCriteria[i];
                point.Type = Types[i];
                point.Value = Types[i] == CfValueType.Lowest || Types[i] == CfValueType.Highest ? null : Values[i];
                point.FormatColor.Color = Colors[i];
            }
        }
    }

    /// <summary>
    /// A data bar on the cells' values, from the lowest to the highest value, in one colour
    /// filled with a gradient or solid.
    /// </summary>
    internal class DataBarColorRuleData : ICfRuleData
    {
        internal DataBarColorRuleData(Color color, DataBarFillType fillType)
        {
            Color = color;
            FillType = fillType;
            Format = StyleFormat.Empty;
        }

        internal Color Color { get; private set; }

        internal DataBarFillType FillType { get; private set; }

        public FormatConditionType Type
        {
            get { return FormatConditionType.DataBar; }
        }

        public StyleFormat Format { get; set; }

        public CfRuleCommand Create(Worksheet worksheet, Reference[] ranges)
        {
            return new CfRuleCommand(this, worksheet, ranges);
        }

        public void AddTo(IRange range)
        {
            IDatabar condition = range.FormatConditions.AddDatabar();
            condition.BarColor.Color = Color;
            condition.BarFillType = FillType;
        }
    }

    /// <summary>
    /// A rule that gives its format to the cells for which a formula is true (written for the
    /// first cell of the ranges).
    /// </summary>
    internal class FormulaRuleData : ICfRuleData
    {
        internal FormulaRuleData(string formula)
        {
            Formula = formula;
            Format = StyleFormat.Empty;
        }

        internal string Formula { get; private set; }

        public FormatConditionType Type
        {
            get { return FormatConditionType.Expression; }
        }

        public StyleFormat Format { get; set; }

        public CfRuleCommand Create(Worksheet worksheet, Reference[] ranges)
        {
            return new CfRuleCommand(this, worksheet, ranges);
        }

        public void AddTo(IRange range)
        {
            IFormatCondition condition = range.FormatConditions.Add(FormatConditionType.Expression, default(FormatConditionOperator), Formula, null);
            condition.Format = Format;
        }
    }

    /// <summary>
    /// The New Formatting Rule category of a rule, by its number in the designer's rule
    /// categories: 0 all cells formatted on their values (format style 0 a 2-colour scale, 1 a
    /// 3-colour scale, 2 a data bar, 3 icon sets), 1 cells that contain a value, a text or a date,
    /// 2 top or bottom values, 3 values above or below average, 4 unique or duplicate values, 5 a
    /// formula.
    /// </summary>
    internal static class NewRuleCategory
    {
        internal static int Of(IFormatCondition condition, out int formatStyle)
        {
            formatStyle = 0;
            switch (condition.Type)
            {
                case FormatConditionType.ColorScale:
                    formatStyle = ((IColorScale)condition).ColorScaleCriteria.Length == 3 ? 1 : 0;
                    return 0;
                case FormatConditionType.DataBar:
                    formatStyle = 2;
                    return 0;
                case FormatConditionType.IconSet:
                    formatStyle = 3;
                    return 0;
                case FormatConditionType.TopBottom:
                    return 2;
                case FormatConditionType.Averages:
                    return 3;
                case FormatConditionType.DuplicateValues:
                case FormatConditionType.UniqueValues:
                    return 4;
                case FormatConditionType.Expression:
                    return 5;
                default:
                    return 1;
            }
        }
    }
}
