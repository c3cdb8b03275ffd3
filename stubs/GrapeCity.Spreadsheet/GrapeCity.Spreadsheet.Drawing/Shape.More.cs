// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using GrapeCity.Drawing;

namespace GrapeCity.Spreadsheet.Drawing
{
    public partial class Shape
    {
        public ShapeProperties ShapeProperties { get; } = new ShapeProperties();

        /// <summary>
        /// Has the view make the shape's visual and gives it the painting size; a chart's frame
        /// also gets a plain picture of its chart.
        /// </summary>
        public IVisualShape DrawShape(IWorkbook workbook, IDrawingContext context, Size size)
        {
            IVisualShape visual = context.CreateVisualShape(this);
            visual.Bounds = new Rectangle(new Point(), size);
            GraphicFrame frame = this as GraphicFrame;
            if (frame != null && frame.GraphicObject is Charts.ChartObject chart)
            {
                IDrawingVisual picture = chart.Draw(this, size, context.ZoomScale);
                if (picture != null)
                {
                    visual.AddPicture(picture);
                }
            }
            return visual;
        }

        /// <summary>The shapes a selection of this shape marks: the shape itself.</summary>
        public Shape[] GetSelectionShapes()
        {
            return new[] { this };
        }

        /// <summary>
        /// The outlines that mark a selected part of a chart; the stand-in keeps no chart element
        /// geometry, so there are none and the view draws its plain frame.
        /// </summary>
        public IGeometry[] GetSelectionGeometries(IDrawingContext context, Rectangle bounds, out double sizeMin)
        {
            sizeMin = 0;
            return null;
        }
    }
}
