// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using GrapeCity.Spreadsheet.Drawing;

namespace GrapeCity.Drawing
{
    public partial interface IDrawingContext
    {
        /// <summary>Makes the view's visual for a shape, which the shape then sizes.</summary>
        IVisualShape CreateVisualShape(Shape shape);
    }
}
