// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    /// <summary>An edge read and written through its owner's border.</summary>
    internal sealed partial class BorderEdge : IBorder
    {
        private readonly Func<BorderLine> _get;
        private readonly Action<BorderLine> _set;

        internal BorderEdge(Func<BorderLine> get, Action<BorderLine> set)
        {
            _get = get;
            _set = set;
        }

        public BorderLineStyle LineStyle
        {
            set
            {
                var line = _get();
                _set(new BorderLine(value, line.Color.IsEmpty() ? Color.Auto : line.Color));
            }
        }

        public Color Color
        {
            set
            {
                var line = _get();
                _set(new BorderLine(line.Style == BorderLineStyle.Empty || line.Style == BorderLineStyle.None ? BorderLineStyle.Thin : line.Style, value));
            }
        }
    }
}
