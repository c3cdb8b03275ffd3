using System;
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
    }

    /// <summary>
    /// A rule on the cells' own values; the date-occurring dialog makes one for a time period.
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

        public CfRuleCommand Create(Worksheet worksheet, Reference[] ranges)
        {
            return new CfRuleCommand(this, worksheet, ranges);
        }

        /// <summary>
        /// Only time-period rules are made by the dialogs of this library; any other type is
        /// refused.
        /// </summary>
        public void AddTo(IRange range)
        {
            if (Type != FormatConditionType.TimePeriod)
            {
                throw new NotSupportedException(Type.ToString());
            }
            IFormatCondition condition = range.FormatConditions.AddTimePeriod(dateOperator);
            condition.Format = Format;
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
}
