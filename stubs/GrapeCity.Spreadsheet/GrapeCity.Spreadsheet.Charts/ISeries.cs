// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>One series of a chart: a row or column of its source.</summary>
    public partial interface ISeries
    {
        string Name { get; }

        ChartType ChartType { get; }

        AxisGroup AxisGroup { get; }

        bool Visible { get; }

        Points Points { get; }

        DataLabels DataLabels { get; }

        /// <summary>Whether the series' data labels are shown.</summary>
        bool ShowDataLabels { get; }
    }
}
