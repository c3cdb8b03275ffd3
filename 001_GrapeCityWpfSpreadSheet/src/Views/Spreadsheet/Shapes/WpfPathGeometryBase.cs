/*
 * Adapts the drawing library's IGeometry path interface to WPF coordinates. It tracks the current
 * point (_lastX/_lastY) and the start of the latest MoveTo (_firstX/_firstY). Each interface call
 * converts its points and forwards them to a private protected virtual hook, which is empty here,
 * and then updates the current point. ArcTo turns an arc described by radii, start angle and sweep
 * into WPF's end-point arc. It locates the current point on the ellipse at the start angle to find
 * the centre, then computes the end point. Arcs with a zero or negative radius become straight
 * lines.
 */
using GrapeCity.Drawing;
using GrapeCity.Spreadsheet.Drawing;
using System;
using System.Windows;
using System.Windows.Media;
using Point = System.Windows.Point;
using WpfSize = System.Windows.Size;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Shapes
{
    internal abstract class WpfPathGeometryBase : IGeometry
    {
        /// <summary>
        /// The current pen position, updated after every segment call.
        /// </summary>
        private protected double _lastX;
        private protected double _lastY;
        /// <summary>
        /// The start of the most recent MoveTo, which subclasses use as a fallback point.
        /// </summary>
        private protected double _firstX;
        private protected double _firstY;

        internal WpfPathGeometryBase()
        {
            // Segments are stroked unless a caller clears Stroke.
            this.Stroke = true;
        }

        public GeometryFillMode FillMode { get; set; }
        public bool Stroke { get; set; }
        public void ArcTo(double radiusX, double radiusY, double startAngle, double swingAngle)
        {
            // Any NaN argument skips the arc without moving the current point.
            if (double.IsNaN(radiusX) || double.IsNaN(radiusY) || double.IsNaN(startAngle) || double.IsNaN(swingAngle))
                return;

            // 容错处理: 当面积是线段的时候
            if (radiusY <= 0 || radiusX <= 0)
            {
                // 当宽高有一个小于等于0的时候，弧形会显示为线段。当宽高都小于等于0的时候，会导致PathGeometry对象无法使用。
                if (radiusX <= 0 && radiusY <= 0)
                {
                    return;
                }
                else if (radiusX <= 0)
                {
                    // With no horizontal radius the arc collapses to a vertical line of length
                    // min(2, swing/90) × radiusY, so a sweep of 180 or more spans the full
                    // diameter. The sign is flipped according to the sweep's sign and the half the
                    // start angle lies in.
                    var deltaY = Math.Min(2, swingAngle / 90) * radiusY;
                    if (swingAngle > 0)
                    {
                        if (startAngle >= 90 && startAngle < 270)
                            deltaY = -deltaY;
                    }
                    else if (startAngle > 90 && startAngle <= 270)
                        deltaY = -deltaY;

                    // The public LineTo is used so that the current point also advances.
                    this.LineTo(new Drawing.Point(this._lastX, this._lastY + deltaY));
                    return;
                }
                else if (radiusY <= 0)
                {
                    var deltaX = Math.Min(2, swingAngle / 90) * radiusX;

                    if (swingAngle > 0)
                    {
                        if (startAngle >= 0 && startAngle < 180)
                            deltaX = -deltaX;
                    }
                    else if (startAngle > 0 && startAngle <= 180)
                        deltaX = -deltaX;

                    this.LineTo(new Drawing.Point(this._lastX + deltaX, this._lastY));
                    return;
                }
            }


            // Offsets the start point from the centre. Example: radii 10 and 5 with start 0 give
            // (10, 0); a current point of (20, 0) puts the centre at (10, 0). A sweep of 90 then
            // ends at (0, 5) + centre = (10, 5).
            this.GetLocationOnEllipse(radiusX, radiusY, startAngle, out double X, out double Y);
            // 得到的X,Y是相对路径的起始点的位置，此时将坐标转换到相对于正坐标轴的位置
            var orginX = this._lastX - X;
            var orginY = this._lastY - Y;

            // 得到弧线的终点位置，也是相对起点的位置，将坐标转换到相对于正坐标轴的位置
            this.GetLocationOnEllipse(radiusX, radiusY, startAngle + swingAngle, out X, out Y);
            this._lastX = X + orginX;
            this._lastY = Y + orginY;

            var sweepAngle = swingAngle;
            this.NormalizeAngle(ref sweepAngle);
            // A whole-turn sweep is drawn as an ellipse around the computed centre, because an arc
            // whose start and end coincide cannot describe a full ellipse. Otherwise the large-arc
            // flag is set for |swing| > 180, and a positive swing sweeps clockwise.
            if (sweepAngle % 360 == 0 && swingAngle != 0)
                this.AddEllipse(new System.Windows.Point(orginX, orginY), radiusX, radiusY);
            else
                this.AddArc(new Point(this._lastX, this._lastY), new WpfSize(radiusX, radiusY), 0, Math.Abs(swingAngle) > 180, swingAngle > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise);
        }

        private protected virtual void AddArc(Point point, WpfSize size, double rotationAngle, bool isLargeArc, SweepDirection sweepDirection)
        {
            
        }
        private protected virtual void AddEllipse(Point center, double radiusX, double radiusY)
        {

        }

        /// <summary>
        /// Maps any angle into [0, 360); for example −90 becomes 270 and 450 becomes 90.
        /// </summary>
        private void NormalizeAngle(ref double angle) => angle = (angle % 360 + 360) % 360;

        private void GetLocationOnEllipse(double radiusX, double radiusY, double angle, out double x, out double y)
        {
            NormalizeAngle(ref angle);
            var radian = angle * Math.PI / 180;
            double tanValue = Math.Tan(radian);

            // Intersects the ray at this polar angle with the ellipse: x = ab / √(b² + a²tan²).
            // The sign is negated between 90 and 270 degrees, and y follows from the ellipse
            // equation, negated above 180 degrees.
            x = (radiusX * radiusY) / Math.Sqrt(radiusY * radiusY + radiusX * radiusX * tanValue * tanValue);
            if (radian > Math.PI / 2 && radian < Math.PI * 3 / 2)
                x = -x;

            y = x / radiusX;
            y = Math.Sqrt(Math.Abs(1 - y * y)) * radiusY;
            if (radian < 0 || radian > Math.PI)
                y = -y;
        }

        public virtual void Close()
        {

        }
        private protected virtual void AddCubicBezier(Point point1, Point point2, Point point3)
        {

        }
        void IGeometry.CubicBezierTo(Drawing.Point control1, Drawing.Point control2, Drawing.Point end)
        {
            // Each interface method forwards to its hook and then moves the current point to the
            // segment's end.
            AddCubicBezier(new Point(control1.X, control1.Y), new Point(control2.X, control2.Y), new Point(end.X, end.Y));
            this._lastX = end.X;
            this._lastY = end.Y;
        }
        private protected virtual void LineTo(Point point)
        {

        }
        public void LineTo(Drawing.Point point)
        {
            LineTo(new Point(point.X, point.Y));
            this._lastX = point.X;
            this._lastY = point.Y;
        }
        private protected virtual void MoveTo(Point point)
        {

        }
        void IGeometry.MoveTo(Drawing.Point point)
        {
            MoveTo(new Point(point.X, point.Y));
            // MoveTo resets both the figure start and the current point.
            this._firstX = this._lastX = point.X;
            this._firstY = this._lastY = point.Y;
        }
        private protected virtual void AddQuadraticBezier(Point point1, Point point2)
        {
        }
        void IGeometry.QuadraticBezierTo(Drawing.Point control, Drawing.Point end)
        {
            AddQuadraticBezier(new Point(control.X, control.Y), new Point(end.X, end.Y));
            this._lastX = end.X;
            this._lastY = end.Y;
        }
    }
}
