using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GrapeCity.Spreadsheet.Drawing;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// The yellow diamond that changes one adjustment of a preset shape. Adjustments are in the
    /// file format's scale, where 100000 is the shape's width; the diamond sits on the top edge
    /// that far from the left, and dragging it along sets the value.
    /// </summary>
    internal class AdjustHandleAdorner : BaseAdornerElement
    {
        internal const double ADJUST_SCALE = 100000d;

        private readonly AdjustHandle _handle;
        private double _value;

        internal AdjustHandleAdorner(ShapeAdorner shapeAdorner, AdjustHandle handle, int index)
            : base(shapeAdorner)
        {
            _handle = handle;
            _value = handle.Value;
            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// The distance from the left edge at which a value lies on a shape the given width wide;
        /// values outside 0 to 100000 are held to the edges.
        /// </summary>
        internal static double ValueToOffset(double value, double width)
        {
            return Math.Max(0, Math.Min(ADJUST_SCALE, value)) / ADJUST_SCALE * width;
        }

        /// <summary>
        /// The value at a distance from the left edge; the reverse of ValueToOffset.
        /// </summary>
        internal static double OffsetToValue(double offset, double width)
        {
            if (width <= 0)
            {
                return 0;
            }
            return Math.Round(Math.Max(0, Math.Min(width, offset)) / width * ADJUST_SCALE);
        }

        protected internal override Rect Bounds
        {
            get
            {
                var size = base.Bounds.Size;
                var center = new Point(ValueToOffset(_value, size.Width), 0);
                return new Rect(center.X - GRIP_RADIUS, center.Y - GRIP_RADIUS, GRIP_RADIUS * 2, GRIP_RADIUS * 2);
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (!Visible)
            {
                return;
            }
            var bounds = Bounds;
            double w = bounds.Width, h = bounds.Height;
            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                context.BeginFigure(new Point(w / 2, 0), true, true);
                context.LineTo(new Point(w, h / 2), true, false);
                context.LineTo(new Point(w / 2, h), true, false);
                context.LineTo(new Point(0, h / 2), true, false);
            }
            geometry.Freeze();
            drawingContext.DrawGeometry(Brushes.Yellow, new Pen(Brushes.Gray, 1), geometry);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            OvercamePrecision = false;
            e.Handled = true;
        }

        /// <summary>
        /// Follows the pointer along the top edge, in the shape's own axes.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point? dragPoint = GetDragPoint(e, _lastMouseX, _lastMouseY);
            if (dragPoint == null)
            {
                return;
            }
            var point = dragPoint.Value;
            double dx = point.X - _lastMouseX;
            double dy = point.Y - _lastMouseY;
            var local = new GrapeCity.Drawing.Point(dx, dy);
            var origin = new GrapeCity.Drawing.Point(0, 0);
            Rotate(-GcShape.Rotation, ref local, ref origin);
            double width = base.Bounds.Width;
            _value = OffsetToValue(ValueToOffset(_value, width) + local.X, width);
            _lastMouseX = point.X;
            _lastMouseY = point.Y;
            _shapeAdorner.InvalidateArrange();
            e.Handled = true;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            bool adjusted = _isPress && OvercamePrecision;
            base.OnMouseUp(e);
            if (!EndDrag(adjusted))
            {
                return;
            }
            _handle.Value = _value;
            ShapesLayer.Refresh();
            e.Handled = true;
        }
    }
}
