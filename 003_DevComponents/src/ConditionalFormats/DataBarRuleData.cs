/*
 * Holds a data bar rule's colour and fill style. Create wraps this data in a CfRuleCommand for the
 * worksheet and ranges. AddTo adds a new data bar condition to a range, gives it the colour and
 * picks gradient or solid fill.
 */
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Dialogs;

/// <summary>
/// A data bar in one colour, filled with a gradient or solid.
/// </summary>
internal class DataBarRuleData : ICfRuleData
{
    private readonly Color color;
    private readonly bool gradient;

    public DataBarRuleData(Color color, bool gradient)
    {
        this.color = color;
        this.gradient = gradient;
        // Format starts empty, and neither AddTo nor Create reads it here.
        Format = StyleFormat.Empty;
    }

    public FormatConditionType Type => FormatConditionType.Databar;

    public StyleFormat Format { get; set; }

    public CfRuleCommand Create(Worksheet worksheet, Reference[] ranges)
    {
        return new CfRuleCommand(this, worksheet, ranges);
    }

    public void AddTo(IRange range)
    {
        IDatabar bar = range.FormatConditions.AddDatabar();
        bar.BarColor.Color = color;
        bar.BarFillType = gradient ? DataBarFillType.Gradient : DataBarFillType.Solid;
    }
}
