using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// A time period as the date-occurring list shows it.
    /// </summary>
    internal class DateOperatorItem
    {
        public DateOperatorItem(string text, TimePeriods dateOperator)
        {
            Text = text;
            DateOperator = dateOperator;
        }

        public string Text { get; private set; }

        public TimePeriods DateOperator { get; private set; }

        /// <summary>
        /// The period, under the name the list selects values by.
        /// </summary>
        public TimePeriods DateOccurringType
        {
            get { return DateOperator; }
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// A kind of threshold value (number, percent, formula, percentile) as a list shows it.
    /// </summary>
    internal class CfValueTypeItem
    {
        public CfValueTypeItem(string text, CfValueType cfValueType)
        {
            Text = text;
            CfValueType = cfValueType;
        }

        public string Text { get; private set; }

        public CfValueType CfValueType { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// One row of an icon-set rule: the icon, the threshold it starts at, the kind of threshold,
    /// and whether the comparison is strict (greater than) rather than greater or equal.
    /// </summary>
    internal class IconItem
    {
        public IconItem(CfIcon icon, string value, CfValueType valueType, bool isGreaterThan)
        {
            Icon = icon;
            Value = value;
            ValueType = valueType;
            IsGreaterThan = isGreaterThan;
        }

        public CfIcon Icon { get; private set; }

        public string Value { get; private set; }

        public CfValueType ValueType { get; private set; }

        public bool IsGreaterThan { get; private set; }
    }

    /// <summary>
    /// One icon of an icon-set rule as the rule's rows start from: the set it belongs to and the
    /// icon (its id is the row's position in the set).
    /// </summary>
    internal class IconSetConditionalFormattingItem
    {
        public IconSetConditionalFormattingItem(IconSetType iconSetType, CfIcon icon)
        {
            IconSetType = iconSetType;
            Icon = icon;
        }

        public IconSetType IconSetType { get; private set; }

        public CfIcon Icon { get; private set; }
    }
}
