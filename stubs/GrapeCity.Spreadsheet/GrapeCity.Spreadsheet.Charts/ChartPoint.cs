// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>One data point of a series.</summary>
    public partial class ChartPoint
    {
        private readonly Series _series;
        private readonly int _index;

        internal ChartPoint(Series series, int index)
        {
            _series = series;
            _index = index;
        }

        /// <summary>Whether the point's data label is shown: its own setting, else the series'.</summary>
        public bool ShowDataLabel
        {
            get { return _series.DataLabels[_index].Visible; }
        }
    }
}
