// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
namespace GrapeCity.Drawing
{
    /// <summary>A picture the view makes for a shape or chart to be drawn into, to show it or copy it as an image.</summary>
    public partial interface IDrawingVisual
    {
        /// <summary>Fills and outlines a rectangle; a null fill or stroke is left out.</summary>
        void DrawRectangle(Brush fill, Pen stroke, Rectangle rect);

        /// <summary>Draws a line through the points in turn.</summary>
        void DrawLines(Pen stroke, Point[] points);

        /// <summary>Writes one line of text, of the given height in pixels, centred in the rectangle.</summary>
        void DrawText(string text, double size, Brush fill, Rectangle rect);
    }
}
