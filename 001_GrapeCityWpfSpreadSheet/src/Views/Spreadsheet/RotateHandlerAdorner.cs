using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// The round grip above a shape, at the end of the rotation stem. Dragging it turns the shape
    /// about its centre to face the pointer; with Shift held the angle goes in steps of 15 degrees.
    /// </summary>
    internal class RotateHandlerAdorner : BaseAdornerElement
    {
        internal const double SNAP_ANGLE = 15;

        private double _angle;

        internal RotateHandlerAdorner(ShapeAdorner shapeAdorner)
            : base(shapeAdorner)
        {
            Cursor = Cursors.Hand;
        }

        private Rect ShapeRect
        {
            get
            {
                var rect = new Rect(default(Point), base.Bounds.Size);
                if (VisualShape.IsGroup())
                {
                    rect.Inflate(GROUP_SELECTION_INFLATE, GROUP_SELECTION_INFLATE);
                }
                return rect;
            }
        }

        /// <summary>
        /// Centred on the top of the rotation stem, DISTANCE_FROM_RECT above the outline.
        /// </summary>
        protected internal override Rect Bounds
        {
            get
            {
                var rect = ShapeRect;
                var center = new Point(rect.X + rect.Width / 2, rect.Y - DISTANCE_FROM_RECT);
                return new Rect(center.X - GRIP_RADIUS, center.Y - GRIP_RADIUS, GRIP_RADIUS * 2, GRIP_RADIUS * 2);
            }
        }

        /// <summary>
        /// The angle in degrees, 0 to 360 clockwise from straight up, at which a point lies seen
        /// from the centre; e.g. a point to the right is 90. With snap it is rounded to 15.
        /// </summary>
        internal static double GetAngle(Point center, Point point, bool snap)
        {
            double angle = Math.Atan2(point.X - center.X, center.Y - point.Y) * 180 / Math.PI;
            if (snap)
            {
                angle = Math.Round(angle / SNAP_ANGLE) * SNAP_ANGLE;
            }
            angle %= 360;
            if (angle < 0)
            {
                angle += 360;
            }
            return angle;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (!Visible)
            {
                return;
            }
            var bounds = Bounds;
            if (_isPress && OvercamePrecision)
            {
                // The turned outline is previewed dashed about the shape's centre.
                var rect = ShapeRect;
                rect.Offset(-bounds.X, -bounds.Y);
                var center = new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
                drawingContext.PushTransform(new RotateTransform(_angle - GcShape.Rotation, center.X, center.Y));
                drawingContext.DrawRectangle(null, new Pen(Brushes.Gray, 1) { DashStyle = DashStyles.Dash }, rect);
                drawingContext.Pop();
            }
            var pen = new Pen(new SolidColorBrush(Color.FromArgb(0xFF, 0x96, 0x96, 0x96)), 1);
            drawingContext.DrawEllipse(Brushes.White, pen, new Point(bounds.Width / 2, bounds.Height / 2),
                bounds.Width / 2 - 0.5, bounds.Height / 2 - 0.5);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            _angle = GcShape.Rotation;
            OvercamePrecision = false;
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point? point = GetDragPoint(e, _lastMouseX, _lastMouseY);
            if (point == null)
            {
                return;
            }
            var shapeRect = ShapesLayer.GetShapeRect(GcShape, true);
            var center = new Point(shapeRect.X + shapeRect.Width / 2, shapeRect.Y + shapeRect.Height / 2);
            _angle = GetAngle(center, point.Value, (Keyboard.Modifiers & ModifierKeys.Shift) != 0);
            InvalidateVisual();
            e.Handled = true;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            bool rotated = _isPress && OvercamePrecision;
            base.OnMouseUp(e);
            if (!EndDrag(rotated))
            {
                return;
            }
            GcShape.Rotation = _angle;
            ShapesLayer.Refresh();
            e.Handled = true;
        }
    }
}
