using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GrapeCity.Spreadsheet.Drawing;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// One of the eight grips on a selected shape's bounds. Dragging it moves that corner or side
    /// while the opposite one stays put; the new bounds are shown dashed while dragging and given
    /// to the shape on release.
    /// </summary>
    internal class ResizeAnchorAdorner : BaseAdornerElement
    {
        private readonly ResizeAnchor _anchor;
        private double _startX;
        private double _startY;
        // The drag distance in the shape's own (unrotated) axes, in view pixels.
        private Vector _offset;

        internal ResizeAnchorAdorner(ShapeAdorner shapeAdorner, ResizeAnchor anchor)
            : base(shapeAdorner)
        {
            _anchor = anchor;
            SetDefaultCursor();
        }

        /// <summary>
        /// The outline rect the grips sit on, at the adorner's origin; groups are drawn inflated.
        /// </summary>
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
        /// Where the grip sits: x is 0, 0.5 or 1 of the width from the left, y likewise of the
        /// height from the top.
        /// </summary>
        private static void GetAnchorFactors(ResizeAnchor anchor, out double fx, out double fy)
        {
            switch (anchor)
            {
                case ResizeAnchor.TopLeft: fx = 0; fy = 0; break;
                case ResizeAnchor.TopCenter: fx = 0.5; fy = 0; break;
                case ResizeAnchor.TopRight: fx = 1; fy = 0; break;
                case ResizeAnchor.MiddleLeft: fx = 0; fy = 0.5; break;
                case ResizeAnchor.MiddleRight: fx = 1; fy = 0.5; break;
                case ResizeAnchor.BottomLeft: fx = 0; fy = 1; break;
                case ResizeAnchor.BottomCenter: fx = 0.5; fy = 1; break;
                default: fx = 1; fy = 1; break;
            }
        }

        protected internal override Rect Bounds
        {
            get
            {
                var rect = ShapeRect;
                double fx, fy;
                GetAnchorFactors(_anchor, out fx, out fy);
                var center = new Point(rect.X + rect.Width * fx, rect.Y + rect.Height * fy);
                return new Rect(center.X - GRIP_RADIUS, center.Y - GRIP_RADIUS, GRIP_RADIUS * 2, GRIP_RADIUS * 2);
            }
        }

        /// <summary>
        /// The resize cursor that points the way this grip drags, turned with the shape: e.g. the
        /// top-left grip of a shape turned by 90 degrees shows the north-east/south-west arrow.
        /// </summary>
        internal void SetDefaultCursor()
        {
            double fx, fy;
            GetAnchorFactors(_anchor, out fx, out fy);
            double angle = Math.Atan2(fy - 0.5, fx - 0.5) * 180 / Math.PI + GcShape.Rotation;
            // Directions repeat every half turn; each cursor covers 45 degrees around its axis.
            int sector = (int)Math.Round(((angle % 180) + 180) % 180 / 45) % 4;
            switch (sector)
            {
                case 0: Cursor = Cursors.SizeWE; break;
                case 1: Cursor = Cursors.SizeNWSE; break;
                case 2: Cursor = Cursors.SizeNS; break;
                default: Cursor = Cursors.SizeNESW; break;
            }
        }

        /// <summary>
        /// The shape's outline after dragging by offset (shape axes): sides the shape may not
        /// move along stay, and neither side passes the opposite one.
        /// </summary>
        internal static Rect GetResizedRect(Rect rect, ResizeAnchor anchor, Vector offset, Sizing canSize)
        {
            double fx, fy;
            GetAnchorFactors(anchor, out fx, out fy);
            double left = rect.Left, top = rect.Top, right = rect.Right, bottom = rect.Bottom;
            if ((canSize & Sizing.CanMoveWidth) != 0)
            {
                if (fx == 0)
                {
                    left = Math.Min(left + offset.X, right);
                }
                else if (fx == 1)
                {
                    right = Math.Max(right + offset.X, left);
                }
            }
            if ((canSize & Sizing.CanMoveHeight) != 0)
            {
                if (fy == 0)
                {
                    top = Math.Min(top + offset.Y, bottom);
                }
                else if (fy == 1)
                {
                    bottom = Math.Max(bottom + offset.Y, top);
                }
            }
            return new Rect(left, top, right - left, bottom - top);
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
                // The preview is drawn in the adorner's space, so it is moved back by this grip's
                // own place.
                var preview = GetResizedRect(ShapeRect, _anchor, _offset, GcShape.CanSize);
                preview.Offset(-bounds.X, -bounds.Y);
                var previewPen = new Pen(Brushes.Gray, 1) { DashStyle = DashStyles.Dash };
                drawingContext.DrawRectangle(null, previewPen, preview);
            }
            DrawGrip(drawingContext, new Rect(0, 0, bounds.Width, bounds.Height));
        }

        /// <summary>
        /// A white round grip with a grey rim.
        /// </summary>
        protected virtual void DrawGrip(DrawingContext drawingContext, Rect rect)
        {
            var pen = new Pen(new SolidColorBrush(Color.FromArgb(0xFF, 0x96, 0x96, 0x96)), 1);
            drawingContext.DrawEllipse(Brushes.White, pen, new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2),
                rect.Width / 2 - 0.5, rect.Height / 2 - 0.5);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            _startX = _lastMouseX;
            _startY = _lastMouseY;
            _offset = new Vector();
            OvercamePrecision = false;
            e.Handled = true;
        }

        /// <summary>
        /// Nothing changes until the pointer has gone MIN_SIZE_PROCESS pixels from the press.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point? dragPoint = GetDragPoint(e, _startX, _startY);
            if (dragPoint == null)
            {
                return;
            }
            var point = dragPoint.Value;
            double dx = point.X - _startX;
            double dy = point.Y - _startY;
            _lastMouseX = point.X;
            _lastMouseY = point.Y;
            // Screen movement is turned back by the shape's rotation into its own axes.
            var local = new GrapeCity.Drawing.Point(dx, dy);
            var origin = new GrapeCity.Drawing.Point(0, 0);
            Rotate(-GcShape.Rotation, ref local, ref origin);
            _offset = new Vector(local.X, local.Y);
            InvalidateVisual();
            e.Handled = true;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            bool resized = _isPress && OvercamePrecision;
            base.OnMouseUp(e);
            if (!EndDrag(resized))
            {
                return;
            }
            var rect = new Rect(default(Point), base.Bounds.Size);
            var newRect = GetResizedRect(rect, _anchor, _offset, GcShape.CanSize);
            _offset = new Vector();
            ApplyBounds(ShapesLayer, GcShape, rect, newRect, ShapesLayer.ZoomScale);
            e.Handled = true;
        }

        /// <summary>
        /// Gives the shape its new size, keeping the opposite grip where it was on screen: the
        /// centre moves by the change of the outline's centre turned by the shape's rotation.
        /// Sizes are view pixels, divided by zoom for the shape. The layer gives the shape its new
        /// bounds through the command manager.
        /// </summary>
        private void ApplyBounds(ShapesLayer layer, DrawingObject shape, Rect oldRect, Rect newRect, double zoom)
        {
            if (zoom <= 0)
            {
                zoom = 1;
            }
            var shift = new GrapeCity.Drawing.Point(
                newRect.X + newRect.Width / 2 - (oldRect.X + oldRect.Width / 2),
                newRect.Y + newRect.Height / 2 - (oldRect.Y + oldRect.Height / 2));
            var origin = new GrapeCity.Drawing.Point(0, 0);
            Rotate(shape.Rotation, ref shift, ref origin);
            layer.SetBounds(shape,
                shape.Left + (shift.X - (newRect.Width - oldRect.Width) / 2) / zoom,
                shape.Top + (shift.Y - (newRect.Height - oldRect.Height) / 2) / zoom,
                newRect.Width / zoom, newRect.Height / zoom);
        }
    }
}
