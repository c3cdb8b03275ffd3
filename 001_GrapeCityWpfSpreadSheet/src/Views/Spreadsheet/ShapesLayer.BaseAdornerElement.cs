/*
 * Base for every handle drawn around a selected shape. Each element belongs to one ShapeAdorner
 * and takes its shape, visual and layer from it. It is laid out at Bounds through IRect. Pressing
 * captures the mouse and records the press point. Subclasses then call GetDragPoint on each move
 * and EndDrag on release. The last mouse position and the drag-threshold flag live on ShapesLayer,
 * so all handles in a layer share them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Shapes;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    internal abstract class BaseAdornerElement : Panel, IRect
    {
        internal const int GROUP_SELECTION_INFLATE = 8;
        internal static int DISTANCE_FROM_RECT = 25;
        internal static int MOVING_SIZE = 25;

        internal const float HIT_TEST_SIZE = 8.0f;

        internal const int GRIP_RADIUS = 5;
        internal static int MIN_SIZE_PROCESS = 3;

        /// <summary>
        /// True from mouse down until mouse up or CancelAction; GetDragPoint returns null while it
        /// is false.
        /// </summary>
        protected bool _isPress;
        /// <summary>
        /// Starts false, so BoundaryAdorner draws nothing until a caller shows it.
        /// </summary>
        private bool _visible = false;

        protected double _lastMouseX
        {
            get { return ShapesLayer._lastMouseX; }
            set { ShapesLayer._lastMouseX = value; }
        }

        protected double _lastMouseY
        {
            get { return ShapesLayer._lastMouseY; }
            set { ShapesLayer._lastMouseY = value; }
        }

        internal bool OvercamePrecision
        {
            get { return ShapesLayer._overcamePrecision; }
            set { ShapesLayer._overcamePrecision = value; }
        }

        protected internal bool Visible
        {
            get { return _visible; }
            set
            {
                // Any assignment, even of the same value, schedules a fresh OnRender.
                _visible = value;
                InvalidateVisual();
            }
        }

        internal ShapesLayer ShapesLayer => _shapeAdorner.Owner;

        internal WpfVisualShape VisualShape => _shapeAdorner.VisualShape;

        internal GrapeCity.Spreadsheet.Drawing.Shape GcShape => _shapeAdorner.GcShape;

        internal ShapeAdorner _shapeAdorner;
    

        public BaseAdornerElement(ShapeAdorner shapeAdorner)
        {
            this._shapeAdorner = shapeAdorner;
        }

        /// <summary>
        /// Drops the press and the capture without the base mouse-up handling; the shared drag flag
        /// and the layer's IsProcessing are left as they are.
        /// </summary>
        internal void CancelAction()
        {
            _isPress = false;
            this.ReleaseMouseCapture();
        }


        /// <summary>
        /// Rotates point in place about center by angle degrees; an angle of zero leaves it
        /// untouched. Example: (10,0) about (0,0) by 90 gives (0,10), which is clockwise on screen
        /// because y grows downward.
        /// </summary>
        protected void Rotate(double angle, ref GrapeCity.Drawing.Point point, ref GrapeCity.Drawing.Point center)
        {
            if (angle != 0)
            {
                // Convert angle to radians
                var a = angle * Math.PI / 180;
                var sin = Math.Sin(a);
                var cos = Math.Cos(a);
                // Calculate the rotation transform.
                var x = point.X;
                var y = point.Y;
                var cx = center.X;
                var cy = center.Y;
                var newx = cos * (x - cx) - sin * (y - cy) + cx;
                var newy = sin * (x - cx) + cos * (y - cy) + cy;
                // Return the result.
                point.X = newx;
                point.Y = newy;
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // Written to the fields shared on ShapesLayer, not kept per handle.
            var point = ShapesLayer.GetPointOnViewport(e, false);
            _lastMouseX = point.X;
            _lastMouseY = point.Y;

            _isPress = true;
            // Capture keeps move and up events coming to this handle after the pointer leaves it.
            this.CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
        }

        /// <summary>
        /// The pointer on the viewport while this handle is pressed, once it has gone
        /// MIN_SIZE_PROCESS pixels from (fromX, fromY); the layer is processing from then on.
        /// Null before that, and when the handle is not pressed.
        /// </summary>
        protected Point? GetDragPoint(MouseEventArgs e, double fromX, double fromY)
        {
            if (!_isPress)
            {
                return null;
            }
            var point = ShapesLayer.GetPointOnViewport(e, false);
            // Both offsets must stay under MIN_SIZE_PROCESS to hold the drag back. From (100,100),
            // a move to (102,101) returns null, while one to (103,100) starts the drag. Once the
            // shared flag is set, every later move counts.
            if (!OvercamePrecision && Math.Abs(point.X - fromX) < MIN_SIZE_PROCESS && Math.Abs(point.Y - fromY) < MIN_SIZE_PROCESS)
            {
                return null;
            }
            OvercamePrecision = true;
            ShapesLayer.IsProcessing = true;
            return point;
        }

        /// <summary>
        /// Ends a drag on release: false when the press never went past MIN_SIZE_PROCESS, else
        /// the layer stops processing and the handle applies its result.
        /// </summary>
        protected bool EndDrag(bool dragged)
        {
            if (!dragged)
            {
                return false;
            }
            OvercamePrecision = false;
            ShapesLayer.IsProcessing = false;
            return true;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (_isPress)
            {
                _isPress = false;
                this.ReleaseMouseCapture();
                // The base class's handling runs only for a press this handle started.
                base.OnMouseUp(e);
            }
        }



        protected internal virtual Rect Bounds => SpreadsheetHelper.ToWpfRect(_shapeAdorner.VisualShape.Bounds);

        /// <summary>
        /// The explicit IRect member forwards to the virtual property, so layout in ShapeAdorner
        /// sees subclass overrides such as BoundaryAdorner's.
        /// </summary>
        Rect IRect.Bounds => Bounds;
    }
}
