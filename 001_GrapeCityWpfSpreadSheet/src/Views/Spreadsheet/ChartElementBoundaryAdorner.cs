/*
 * Selection frame for a fixed-size element inside a chart. Instead of a rectangle, it strokes the
 * outline geometries the shape reports for its selection. It then marks their vertices with small
 * filled dots. It takes no mouse input and shows no move handle.
 */
using System.Windows;
using System.Windows.Media;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Shapes;
using WpfPoint = System.Windows.Point;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    internal class ChartElementBoundaryAdorner : BoundaryAdorner
    {
        internal const double INDICATOR_RADIUS = 3;

        internal ChartElementBoundaryAdorner(ShapeAdorner shapeAdorner)
            : base(shapeAdorner)
        {
            // The element receives no mouse events, so none of the base press and drag handling
            // runs for it.
            IsHitTestVisible = false;
        }

        protected override Color Color => base.Color;

        protected override bool ShouldAppearMoveHandler()
        {
            return false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var outerColor = Color.FromArgb(0xff, 0x25, 0x8c, 0xd7);
            var innerColor = Color.FromArgb(0xff, 0xd0, 0xe7, 0xf8);

            var rect = Bounds;
            rect.Location = default(WpfPoint);
            var innerBrush = new SolidColorBrush(innerColor);
            var outerPen = new Pen(new SolidColorBrush(outerColor), 1.0);

            // With the location at the origin, Right and Bottom equal Width and Height.
            var bounds = new GrapeCity.Drawing.Rectangle(rect.X, rect.Y, rect.Right, rect.Bottom);
            double sizeMin;
            var shape = GcShape;
            // The shape also hands back sizeMin, which serves as the radius of every vertex dot.
            var geometries = shape.GetSelectionGeometries(this.ShapesLayer, bounds, out sizeMin);
            if (geometries != null)
            {
                var color = Color.FromArgb(0xff, 150, 150, 150);
                var pen = new Pen(new SolidColorBrush(color), 1.0);

                for (int i = 0, len = geometries.Length; i < len; i++)
                {
                    // Only WPF path geometries are stroked and dotted; other kinds are skipped.
                    if ((geometries[i] as WpfPathGeometry) is { } wpfgeometry
                    && wpfgeometry.GetGeometry() is PathGeometry pathGeometry)
                    {
                        drawingContext.DrawGeometry(null, pen, pathGeometry);

                        for (int j = 0, figureCount = pathGeometry.Figures.Count; j < figureCount; j++)
                        {
                            var pathFigure = pathGeometry.Figures[j];
                            int pathSegmentCount = pathFigure.Segments.Count;
                            // The start point gets a dot when the figure has no segments or at
                            // least one line or arc segment. A figure made only of other segment
                            // kinds gets none.
                            bool drawn = pathSegmentCount == 0;

                            for (int k = 0; k < pathSegmentCount; k++)
                            {
                                var segment = pathFigure.Segments[k];
                                if (segment is LineSegment lineSegment)
                                {
                                    // Each line or arc segment's end point gets a light-blue dot
                                    // with a blue outline.
                                    drawingContext.DrawEllipse(innerBrush, outerPen, lineSegment.Point, sizeMin, sizeMin);
                                    drawn = true;
                                }
                                else if (segment is ArcSegment arcSegment)
                                {
                                    drawingContext.DrawEllipse(innerBrush, outerPen, arcSegment.Point, sizeMin, sizeMin);
                                    drawn = true;
                                }
                            }

                            if (drawn)
                            {
                                drawingContext.DrawEllipse(innerBrush, outerPen, pathFigure.StartPoint, sizeMin, sizeMin);
                            }
                        }
                    }
                }
            }
        }
    }
}
