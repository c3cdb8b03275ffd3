/*
 * Draws the selection frame of one shape. The frame is a 1-pixel rectangle in local coordinates.
 * If the shape rotates, a line runs up to the rotate handle. For small movable shapes, a stem runs
 * down to a four-arrow move handle. OnRender reads the shape through the owning ShapeAdorner and
 * runs again whenever Visible is set. Subclasses can replace the colour and can turn the move
 * handle off.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Shapes;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    internal class BoundaryAdorner : BaseAdornerElement
    {
        /// <summary>
        /// Opaque gray; every pen in OnRender uses this colour.
        /// </summary>
        protected virtual Color Color => Color.FromArgb(0xFF, 0x96, 0x96, 0x96);

        /// <summary>
        /// The move handle appears only when both width and height are under this. A 30x60 shape
        /// gets none; a 30x30 shape gets one.
        /// </summary>
        internal const int MIN_SIZE_VISIBLE_MOVE_HANDLER = 40;

        public BoundaryAdorner(ShapeAdorner shapeAdorner)
            : base(shapeAdorner)
        {
        }

        /// <summary>
        /// Subclasses return false here to drop the move handle whatever the shape's size.
        /// </summary>
        protected virtual bool ShouldAppearMoveHandler()
        {
            return true;
        }

        /// <summary>
        /// Keeps the shape's size but puts the origin at (0,0), so drawing happens in the element's
        /// own space. ShapeAdorner lays the element out through IRect.Bounds, which also reads this
        /// override.
        /// </summary>
        protected internal override Rect Bounds => new Rect(default(Point), base.Bounds.Size);

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (!Visible)
                return;

            var rect = Bounds;
            if (VisualShape.IsGroup())
            {
                // Groups get a frame 8 pixels outside their bounds on every side. A 100x50 group
                // draws at (-8,-8) with size 116x66.
                rect.Inflate(GROUP_SELECTION_INFLATE, GROUP_SELECTION_INFLATE);
            }

            var color = Color;
            var dragPen = new Pen(new SolidColorBrush(color), 1);
            if (GcShape is GrapeCity.Spreadsheet.Drawing.GroupShape groupShape && groupShape.ContainsSelectedChild())
            {
                // Dotted, 1 on and 2 off, while one of the group's children is selected.
                dragPen.DashStyle = new DashStyle(new double[] { 1, 2 }, 0);
            }

            // A transparent 8-pixel stroke under the visible one widens the area that takes mouse
            // hits on the frame. In WPF a transparent brush is hit-testable while a null brush is
            // not.
            var invisiblePen = new Pen(Brushes.Transparent, GROUP_SELECTION_INFLATE);
            // Connectors get neither rectangle.
            if (GcShape != null && !GcShape.Connector)
            {
                drawingContext.DrawRectangle(null, invisiblePen, rect);
                drawingContext.DrawRectangle(null, dragPen, rect);
            }

            if (GcShape != null && GcShape.ShowRotation)
            {
                var pen = new Pen(new SolidColorBrush(color), 1);
                // Stem from the top centre up DISTANCE_FROM_RECT pixels, where the rotate handle
                // sits.
                drawingContext.DrawLine(pen,
                    new Point(rect.Left + rect.Width / 2, rect.Top),
                    new Point(rect.Left + rect.Width / 2, rect.Top - DISTANCE_FROM_RECT));
            }

            if (ShouldAppearMoveHandler())
            {
                // Needs a small, movable, non-connector shape. The frame may be inflated for
                // groups, but the size test reads the uninflated Bounds.
                if (Bounds.Width < MIN_SIZE_VISIBLE_MOVE_HANDLER
                    && Bounds.Height < MIN_SIZE_VISIBLE_MOVE_HANDLER
                    && GcShape != null
                    && !GcShape.Connector
                    && GcShape.CanMove != GrapeCity.Spreadsheet.Drawing.Moving.None)
                {
                    var linePen = new Pen(new SolidColorBrush(color), 1);
                    var cross = new Point(rect.Left + rect.Width / 2, rect.Bottom + DISTANCE_FROM_RECT);
                    drawingContext.DrawLine(linePen, new Point(rect.Left + rect.Width / 2, rect.Bottom), cross);
                    // Transparent MOVING_SIZE square hanging below the stem, so the area around
                    // the arrows takes mouse hits.
                    drawingContext.DrawRectangle(Brushes.Transparent, null,
                        new Rect(cross.X - MOVING_SIZE / 2, cross.Y, MOVING_SIZE, MOVING_SIZE));
                    // One right-pointing arrow is drawn four times, rotated 0, 90, 180 and 270
                    // degrees about a shared pivot, to form the cross.
                    var right = GetMovingHandlerGeometry(Bounds, 0);
                    var bottomRight = GetMovingHandlerGeometry(Bounds, 90);
                    var left = GetMovingHandlerGeometry(Bounds, 180);
                    var bottomLeft = GetMovingHandlerGeometry(Bounds, 270);
                    var backBrush = new SolidColorBrush(Colors.White);
                    var frontPen = new Pen(new SolidColorBrush(color), 2);
                    drawingContext.DrawGeometry(backBrush, frontPen, right);
                    drawingContext.DrawGeometry(backBrush, frontPen, bottomRight);
                    drawingContext.DrawGeometry(backBrush, frontPen, left);
                    drawingContext.DrawGeometry(backBrush, frontPen, bottomLeft);
                }
            }
        }

        private Geometry GetMovingHandlerGeometry(Rect rect, double angle)
        {
            // For a shape h pixels high, position is (width/2, h+34). The arrow's axis runs at
            // position.Y+3. Its 4-wide shaft starts 4 pixels right of position.X, and its 8-wide
            // head tips out at position.X+13. The rotation pivot lies on that axis, so the rotated
            // copies point down, left and up around one centre.
            var center = new Point(rect.Width / 2, rect.Height + DISTANCE_FROM_RECT);

            var geometry = new PathGeometry();
            var figure = new PathFigure();
            double width = 5;
            double height = 9;
            double filletWidth = 2;
            double filletHeight = 4;
            var position = new Point(center.X, center.Y + height);
            var x = position.X + filletHeight;
            var y = position.Y + filletWidth + 1;
            figure.StartPoint = new Point(x, y - filletWidth);
            var polyLinePoints = new Point[]
                {
                        new Point(x + width, y - filletWidth),
                        new Point(x + width, y - filletHeight),
                        new Point(x + height, y),
                        new Point(x + width, y + filletHeight),
                        new Point(x + width, y + filletWidth),
                        new Point(x, y + filletWidth)
                };
            figure.Segments.Add(new PolyLineSegment(polyLinePoints, true));
            figure.IsClosed = true;
            geometry.Figures.Add(figure);
            if (angle != 0)
            {
                geometry.Transform = new RotateTransform(angle, position.X, position.Y + 3);
            }
            return geometry;
        }
    }
}
