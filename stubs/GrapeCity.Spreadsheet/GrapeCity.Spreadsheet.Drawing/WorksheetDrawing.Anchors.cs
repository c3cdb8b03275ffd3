// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using GrapeCity.Drawing;

namespace GrapeCity.Spreadsheet.Drawing
{
    public partial class WorksheetDrawing
    {
        /// <summary>
        /// The rectangle an object's anchor gives, scaled by the zoom. The stand-in anchors
        /// objects by their own place and size, so neither the formula view nor the rounding
        /// flag moves them.
        /// </summary>
        protected Rectangle GetRectangleFromAnchorPoints(IDrawingContext context, DrawingObject drawingObject,
            bool displayFormulas, bool round, double zoom)
        {
            var rect = new Rectangle(drawingObject.Left * zoom, drawingObject.Top * zoom,
                (drawingObject.Left + drawingObject.Width) * zoom, (drawingObject.Top + drawingObject.Height) * zoom);
            if (round)
            {
                rect = new Rectangle(System.Math.Round(rect.Left), System.Math.Round(rect.Top),
                    System.Math.Round(rect.Right), System.Math.Round(rect.Bottom));
            }
            return rect;
        }

        /// <summary>
        /// Where an object is shown inside the rectangle it is painted in: a frame fills it, and
        /// a flipped object keeps it, since the stand-in draws no frame effects beyond it.
        /// </summary>
        protected Rectangle GetDisplayRectangle(DrawingObject drawingObject, Rectangle paintingRectangle,
            bool includeFrame, bool includeEffects)
        {
            return paintingRectangle;
        }
    }
}
