using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Dialogs;

/// <summary>
/// A colour scale: two colours from the lowest to the highest value, or three with a midpoint
/// colour at the 50th percentile.
/// </summary>
internal class ColorScaleRuleData : ICfRuleData
{
    private readonly Color[] colors;

    public ColorScaleRuleData(Color lowest, Color highest)
    {
        colors = new[] { lowest, highest };
        Format = StyleFormat.Empty;
    }

    public ColorScaleRuleData(Color lowest, Color midpoint, Color highest)
    {
        colors = new[] { lowest, midpoint, highest };
        Format = StyleFormat.Empty;
    }

    public FormatConditionType Type => FormatConditionType.ColorScale;

    public StyleFormat Format { get; set; }

    public CfRuleCommand Create(Worksheet worksheet, Reference[] ranges)
    {
        return new CfRuleCommand(this, worksheet, ranges);
    }

    public void AddTo(IRange range)
    {
        IColorScale scale = range.FormatConditions.AddColorScale(colors.Length);
        for (int i = 0; i < colors.Length; i++)
        {
            scale.ColorScaleCriteria[i].FormatColor.Color = colors[i];
        }
    }
}
