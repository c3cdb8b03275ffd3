// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System.Collections.Generic;

namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>A list of series.</summary>
    public partial class SeriesCollection : ISeriesCollection
    {
        private readonly List<Series> _items;

        internal SeriesCollection(List<Series> items)
        {
            _items = items;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public ISeries this[int index]
        {
            get { return _items[index]; }
        }
    }
}
