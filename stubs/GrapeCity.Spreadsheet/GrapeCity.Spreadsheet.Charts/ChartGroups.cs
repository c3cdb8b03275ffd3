// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System.Collections.Generic;

namespace GrapeCity.Spreadsheet.Charts
{
    /// <summary>A chart's series grouped by chart type and axis group, in the order each group first appears.</summary>
    public partial class ChartGroups : IChartGroups
    {
        private readonly List<ChartGroup> _groups = new List<ChartGroup>();

        internal ChartGroups(List<Series> series)
        {
            var keys = new List<KeyValuePair<ChartType, AxisGroup>>();
            var members = new List<List<Series>>();
            foreach (Series s in series)
            {
                var key = new KeyValuePair<ChartType, AxisGroup>(s.ChartType, s.AxisGroup);
                int index = keys.IndexOf(key);
                if (index < 0)
                {
                    keys.Add(key);
                    members.Add(new List<Series>());
                    index = keys.Count - 1;
                }
                members[index].Add(s);
            }
            foreach (List<Series> group in members)
            {
                _groups.Add(new ChartGroup(group));
            }
        }

        public int Count
        {
            get { return _groups.Count; }
        }

        public ChartGroup this[int index]
        {
            get { return _groups[index]; }
        }
    }
}
