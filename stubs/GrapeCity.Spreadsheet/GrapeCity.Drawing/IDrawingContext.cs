// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Drawing
{
    /// <summary>A surface shapes are drawn on; it measures what a visual shape covers.</summary>
    public partial interface IDrawingContext
    {
        /// <summary>The rectangle the shape covers, relative to its own origin.</summary>
        Rectangle MeasureVisualShape(IVisualShape visualShape);
    }
}
