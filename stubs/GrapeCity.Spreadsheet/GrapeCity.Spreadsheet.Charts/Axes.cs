// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System.Collections.Generic;

namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>The axes a chart has; asking for one it has not gives null.</summary>
    public partial class Axes
    {
        private readonly List<Axis> _items;

        internal Axes(List<Axis> items)
        {
            _items = items;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public Axis this[AxisType type, AxisGroup group]
        {
            get { return _items.Find(a => a.Type == type && a.Group == group); }
        }
    }
}
