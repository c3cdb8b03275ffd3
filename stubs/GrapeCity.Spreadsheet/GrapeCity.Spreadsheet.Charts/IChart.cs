// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>A chart: its type, how it reads its source, its series and its elements.</summary>
    public partial interface IChart
    {
        /// <summary>The type of every series; Combo when they differ. Setting it sets every series.</summary>
        ChartType ChartType { get; set; }

        /// <summary>Setting it rebuilds the series from the rows or the columns of the source.</summary>
        RowCol PlotBy { get; set; }

        ISeriesCollection Series { get; }

        /// <summary>Reads the series from another block of cells, by rows or by columns.</summary>
        void SetSourceData(IRange source, RowCol plotBy);

        /// <summary>The series grouped by chart type and axis group, in plot order.</summary>
        IChartGroups ChartGroups { get; }

        Axes Axes { get; }

        /// <summary>Null when the chart has no legend.</summary>
        Legend Legend { get; }

        /// <summary>Null when the chart has no title.</summary>
        ChartTitle ChartTitle { get; }

        /// <summary>The colour style (10 and up for the colourful palettes).</summary>
        int ChartColor { get; }

        /// <summary>Whether a 3-D chart keeps its axes at right angles, without perspective.</summary>
        bool RightAngleAxes { get; }

        /// <summary>The perspective of a 3-D chart in degrees of field of view (0 to 100).</summary>
        int Perspective { get; }
    }
}
