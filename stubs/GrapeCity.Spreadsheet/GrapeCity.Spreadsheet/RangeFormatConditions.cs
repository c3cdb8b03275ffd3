// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Spreadsheet
{
    /// <summary>The rules of a worksheet that touch some blocks; new rules are for those blocks.</summary>
    internal sealed partial class RangeFormatConditions : IFormatConditions
    {
        private readonly Worksheet _sheet;
        private readonly Reference[] _ranges;

        internal RangeFormatConditions(Worksheet sheet, Reference[] ranges)
        {
            _sheet = sheet;
            _ranges = ranges;
        }

        private FormatCondition New(FormatConditionType type)
        {
            var condition = new FormatCondition(_sheet, (Reference[])_ranges.Clone(), type);
            _sheet.FormatConditionList.Add(condition);
            _sheet.WorkbookSet?.UIManager?.DataChanged(_sheet, -1, -1, -1, -1, UI.ActionCategory.InvalidateLayout);
            return condition;
        }

        public IFormatCondition Add(FormatConditionType type, FormatConditionOperator op, string formula1, string formula2)
        {
            FormatCondition condition = New(type);
            condition.Operator = op;
            condition.Formula1 = formula1;
            condition.Formula2 = formula2;
            return condition;
        }

        public IFormatCondition AddTimePeriod(TimePeriods timePeriod)
        {
            FormatCondition condition = New(FormatConditionType.TimePeriod);
            condition.TimePeriod = timePeriod;
            return condition;
        }

        public ITop10 AddTop10()
        {
            return New(FormatConditionType.TopBottom);
        }

        public IAboveAverage AddAboveAverage()
        {
            return New(FormatConditionType.Averages);
        }

        public IUniqueValues AddUniqueValues()
        {
            return New(FormatConditionType.DuplicateValues);
        }

        public IIconSetCondition AddIconSetCondition()
        {
            FormatCondition condition = New(FormatConditionType.IconSet);
            condition.IconSet = IconSetType.ThreeTrafficLightsUnrimmed;
            return condition;
        }

        public IColorScale AddColorScale(int colorScaleType)
        {
            FormatCondition condition = New(FormatConditionType.ColorScale);
            condition.ColorScaleCriteria = Enumerable.Range(0, colorScaleType == 3 ? 3 : 2)
                .Select(i => new ColorScaleCriterion { Type = i == 0 ? CfValueType.Lowest : i == colorScaleType - 1 ? CfValueType.Highest : CfValueType.Percentile })
                .ToArray();
            return condition;
        }

        public IDatabar AddDatabar()
        {
            return New(FormatConditionType.DataBar);
        }

        public void Delete()
        {
            foreach (FormatCondition condition in this.Cast<FormatCondition>().ToList())
            {
                condition.Delete();
            }
        }

        public IEnumerator<IFormatCondition> GetEnumerator()
        {
            return _sheet.FormatConditionList.Where(c => c.Ranges.Any(r => _ranges.Any(r.IsIntersected))).Cast<IFormatCondition>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
