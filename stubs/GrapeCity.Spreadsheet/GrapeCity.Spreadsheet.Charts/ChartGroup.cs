// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System.Collections.Generic;

namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>The series of a chart that share a chart type and an axis group.</summary>
    public partial class ChartGroup
    {
        internal ChartGroup(List<Series> series)
        {
            Series = new SeriesCollection(series);
        }

        public ISeriesCollection Series { get; }
    }
}
