/*
 * Holds an icon set rule's settings. Create wraps this data in a CfRuleCommand for the worksheet
 * and ranges. AddTo adds a new icon set condition to a range and copies the icon set, reverse
 * order and icon-only flags onto it.
 */
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Dialogs;

/// <summary>
/// An icon set rule.
/// </summary>
internal class IconSetRuleData : ICfRuleData
{
    private readonly IconSetType iconSet;
    private readonly bool reverseOrder;
    private readonly bool showIconOnly;

    public IconSetRuleData(IconSetType iconSet, bool reverseOrder, bool showIconOnly)
    {
        this.iconSet = iconSet;
        this.reverseOrder = reverseOrder;
        this.showIconOnly = showIconOnly;
        // Format starts empty. AddTo copies only the three icon settings, so this format isn't
        // applied with the condition.
        Format = StyleFormat.Empty;
    }

    public FormatConditionType Type => FormatConditionType.IconSets;

    public StyleFormat Format { get; set; }

    public CfRuleCommand Create(Worksheet worksheet, Reference[] ranges)
    {
        return new CfRuleCommand(this, worksheet, ranges);
    }

    public void AddTo(IRange range)
    {
        IIconSetCondition condition = range.FormatConditions.AddIconSetCondition();
        condition.IconSet = iconSet;
        condition.ReverseOrder = reverseOrder;
        condition.ShowIconOnly = showIconOnly;
    }
}
