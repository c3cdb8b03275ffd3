// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System;

namespace GrapeCity.Spreadsheet.Drawing
{
    /// <summary>What kind of drawing object a shape is.</summary>
    public enum ShapeType
    {
        Shape,
        GraphicFrame,
        Chart,
        Note
    }
}
