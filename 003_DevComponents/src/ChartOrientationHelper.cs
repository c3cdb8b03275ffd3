using GrapeCity.Spreadsheet.Charts;

/// <summary>
/// Maps the chart menus' on-screen directions to axes. In a bar chart the bars run across, so its
/// category axis is the vertical one and its value axis the horizontal one; every other chart has
/// them the other way round.
/// </summary>
internal static class ChartOrientationHelper
{
    /// <summary>
    /// True for the bar charts, whose categories run down the vertical axis.
    /// </summary>
    public static bool IsHorizontal(ChartObject chart)
    {
        switch (chart.Chart.ChartType)
        {
            case ChartType.BarClustered:
            case ChartType.BarStacked:
            case ChartType.BarStacked100:
            case ChartType.Bar3DClustered:
            case ChartType.Bar3DStacked:
            case ChartType.Bar3DStacked100:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Whether the menus' horizontal and vertical entries trade axis types: the same rule as
    /// IsHorizontal.
    /// </summary>
    public static bool SwapsAxes(ChartObject chart) => IsHorizontal(chart);

    /// <summary>
    /// Whether the axis shown vertically (or horizontally) in the group has a title; depth asks for
    /// the depth (series) axis instead. A chart without that axis has no title for it.
    /// </summary>
    public static bool HasTitle(ChartObject chart, AxisGroup group, bool vertical, bool depth)
    {
        AxisType type = depth ? AxisType.Series : (vertical != IsHorizontal(chart) ? AxisType.Value : AxisType.Category);
        var axis = chart.Chart.Axes[type, group];
        return axis != null && axis.HasTitle;
    }
}
