// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System.Collections.Generic;

namespace GrapeCity.Drawing
{
    /// <summary>A fill made of several brushes laid over each other, the first at the bottom.</summary>
    public partial class CombinedBrush : Brush
    {
        public CombinedBrush(IEnumerable<Brush> brushes)
            : base(0)
        {
            Brushes = new List<Brush>(brushes);
        }

        public IList<Brush> Brushes { get; }
    }
}
