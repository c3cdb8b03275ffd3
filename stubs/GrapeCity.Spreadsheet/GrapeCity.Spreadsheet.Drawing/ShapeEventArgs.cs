// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>Tells which drawing object was added, removed or changed.</summary>
    public partial class ShapeEventArgs : EventArgs
    {
        public ShapeEventArgs(DrawingObject shape, ShapeChangeType type)
        {
            Shape = shape;
            Type = type;
        }

        public DrawingObject Shape { get; }

        public ShapeChangeType Type { get; }
    }
}
