// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>The data points of a series, one for each category.</summary>
    public partial class Points
    {
        private readonly Series _series;

        internal Points(Series series, int count)
        {
            _series = series;
            Count = count;
        }

        public int Count { get; }

        public ChartPoint this[int index]
        {
            get { return new ChartPoint(_series, index); }
        }
    }
}
