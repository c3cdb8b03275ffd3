/*
 * Builds a WPF PathGeometry from path commands and adds the drawing work that plain WPF strokes
 * lack. The base class forwards MoveTo, LineTo, arc and Bézier calls to the overrides here, which
 * append segments to the current PathFigure; each MoveTo starts a new figure. Once the geometry is
 * built, GetGeometry exposes it and DrawLineCap draws arrowheads at both ends of each open figure.
 * GetRenderBounds measures the stroke together with those caps, using the same end-point and angle
 * logic. GetLineCompound splits each figure into parallel offset strands for double and triple
 * line styles.
 */
using GrapeCity.Drawing;
using GrapeCity.Spreadsheet.Drawing;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using Point = System.Windows.Point;
using WpfSize = System.Windows.Size;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Shapes
{
    internal sealed class WpfPathGeometry : WpfPathGeometryBase, IWpfGeometry
    {
        /// <summary>
        /// Holds every figure added by MoveTo, plus separate ellipse geometries added by
        /// AddEllipse.
        /// </summary>
        private PathGeometry _wpfGeometry;
        /// <summary>
        /// The figure that receives new segments. The segment overrides dereference it, so a MoveTo
        /// must come first.
        /// </summary>
        private PathFigure _figure;

        internal WpfPathGeometry() : base() => _wpfGeometry = new PathGeometry();

        internal Rect GetRenderBounds(GrapeCity.Drawing.Pen gcPen, System.Windows.Media.Pen pen)
        {
            // Starts from the stroke bounds and unions in the bounds of each cap, measured with
            // the same pen.
            var bounds = _wpfGeometry.GetRenderBounds(pen);
            
            foreach (var figure in _wpfGeometry.Figures)
            {
                var lineCapGeometries = this.GetLineCapGeometry(figure, gcPen, pen);
                if (lineCapGeometries != null)
                {
                    for (int i = 0; i < lineCapGeometries.Length; i++)
                    {
                        var lineCapBounds = lineCapGeometries[i].GetRenderBounds(pen);
                        bounds.Union(lineCapBounds);
                    }
                }
            }
            return bounds;
        }

        private Geometry[] GetLineCapGeometry(PathFigure figure, GrapeCity.Drawing.Pen gcPen, System.Windows.Media.Pen pen)
        {
            int segmentCount = figure.Segments.Count;
            // Closed figures and figures with only a start point get no caps. The method also
            // returns null when both ends are styled None.
            if (segmentCount == 0 || figure.IsClosed)
                return null;

            var linCapsGeometry = new List<Geometry>(0);
            var lineCapStlye = gcPen.LineEndHead.Type;
            if (lineCapStlye != ArrowheadStyle.None)
            {
                var lineCap = new LineCap() { LineCapSize = new ArrowHeadSize(gcPen.LineEndHead.Width, gcPen.LineEndHead.Length), LineCapType = lineCapStlye };
                var centerPoint = figure.StartPoint;
                var nextPoint = this.GetSegmentEndPoint(figure.Segments[0]);
                var deltaX = nextPoint.X - centerPoint.X;
                var deltaY = nextPoint.Y - centerPoint.Y;
                // Adding 180 reverses the first segment's direction, so the head points out of the
                // line's start. Example: start (0,0) and next (10,0) give atan2 = 0 and an angle
                // of 180, so the cap faces −X.
                var lineAngle = Math.Atan2(deltaY, deltaX) * 180 / Math.PI + 180;

                linCapsGeometry.Add(lineCap.GetGeometry(centerPoint, gcPen.Width, lineAngle));
            }

            lineCapStlye = gcPen.LineEndTail.Type;
            if (lineCapStlye != ArrowheadStyle.None)
            {
                var lineCap = new LineCap() { LineCapSize = new ArrowHeadSize(gcPen.LineEndTail.Width, gcPen.LineEndTail.Length), LineCapType = lineCapStlye };
                // The tail's direction runs from the previous segment's end (or the start when
                // there is only one segment) to the last end point. Curves are judged by their end
                // points, not their end tangents.
                var centerPoint = segmentCount > 1 ? this.GetSegmentEndPoint(figure.Segments[segmentCount - 2]) : figure.StartPoint;
                var nextPoint = this.GetSegmentEndPoint(figure.Segments[segmentCount - 1]);
                var deltaX = nextPoint.X - centerPoint.X;
                var deltaY = nextPoint.Y - centerPoint.Y;
                // No flip is applied here: (0,0) to (0,10) gives 90 degrees, pointing toward +Y.
                var lineAngle = Math.Atan2(deltaY, deltaX) * 180 / Math.PI;
                linCapsGeometry.Add(lineCap.GetGeometry(nextPoint, gcPen.Width, lineAngle));
            }

            if (linCapsGeometry.Count == 0)
                return null;

            return linCapsGeometry.ToArray();
        }

        public Geometry GetGeometry() => this._wpfGeometry;
        
        /// <summary>
        /// Uses the same end and angle selection as GetLineCapGeometry, but draws each cap straight
        /// away.
        /// </summary>
        private void DrawLineCap(DrawingContext dc, PathFigure figure, GrapeCity.Drawing.Pen gcPen, System.Windows.Media.Pen pen)
        {
            int segmentCount = figure.Segments.Count;
            if(segmentCount == 0||figure.IsClosed) 
                return;

            var lineCapStlye = gcPen.LineEndHead.Type;
            if (lineCapStlye != ArrowheadStyle.None)
            {
                var lineCap = new LineCap() { LineCapSize = new ArrowHeadSize(gcPen.LineEndHead.Width, gcPen.LineEndHead.Length), LineCapType = lineCapStlye };
                var centerPoint = figure.StartPoint;
                var nextPoint = this.GetSegmentEndPoint(figure.Segments[0]);
                var deltaX = nextPoint.X - centerPoint.X;
                var deltaY = nextPoint.Y - centerPoint.Y;
                var lineAngle = Math.Atan2(deltaY, deltaX) * 180 / Math.PI + 180;
                this.DrawLineCapGeometry(dc, lineCap.GetGeometry(centerPoint, gcPen.Width, lineAngle), lineCapStlye, pen);
            }

            lineCapStlye = gcPen.LineEndTail.Type;
            if (lineCapStlye != ArrowheadStyle.None)
            {
                var lineCap = new LineCap() { LineCapSize = new ArrowHeadSize(gcPen.LineEndTail.Width, gcPen.LineEndTail.Length), LineCapType = lineCapStlye };
                var centerPoint = segmentCount > 1 ? this.GetSegmentEndPoint(figure.Segments[segmentCount - 2]) : figure.StartPoint;
                var nextPoint = this.GetSegmentEndPoint(figure.Segments[segmentCount - 1]);
                var deltaX = nextPoint.X - centerPoint.X;
                var deltaY = nextPoint.Y - centerPoint.Y;
                var lineAngle = Math.Atan2(deltaY, deltaX) * 180 / Math.PI;
                this.DrawLineCapGeometry(dc, lineCap.GetGeometry(nextPoint, gcPen.Width, lineAngle), lineCapStlye, pen);
            }
        }

        /// <summary>
        /// Open caps are outlined with the line's pen and left unfilled. All other styles are
        /// filled with the pen's brush and have no outline, matching their unstroked segments.
        /// </summary>
        private void DrawLineCapGeometry(DrawingContext dc, Geometry geometry, ArrowheadStyle arrowStyle, System.Windows.Media.Pen pen)
        {
            System.Windows.Media.Brush brush; System.Windows.Media.Pen pen1;
            if (arrowStyle == ArrowheadStyle.Open)
            {
                brush = null;
                pen1 = pen;
            }
            else
            {
                brush = pen.Brush;
                pen1 = null;
            }
            dc.DrawGeometry(brush, pen1, geometry);
        }

        /// <summary>
        /// A QuadraticBezierSegment or any other type is not matched here and falls back to the
        /// start point recorded by the most recent MoveTo.
        /// </summary>
        private Point GetSegmentEndPoint(PathSegment segment)
        {
            switch (segment)
            {
                case LineSegment lineSeg:
                    return lineSeg.Point;
                case ArcSegment arcSeg:
                    return arcSeg.Point;
                case BezierSegment bezierSeg:
                    return bezierSeg.Point3;
                default:
                    return new Point(_firstX, _firstY);
            }
        }
        /// <summary>
        /// Returns every point of the segment in order. GetLineCompound reads the offset points
        /// back in this same order and count.
        /// </summary>
        private Point[] GetSegmentPoints(PathSegment segment)
        {
            switch (segment)
            {
                case LineSegment lineSeg:
                    return new Point[] { lineSeg.Point };
                case ArcSegment arcSeg:
                    return new Point[] { arcSeg.Point };
                case BezierSegment bezierSeg:
                    return new Point[] { bezierSeg.Point1, bezierSeg.Point2, bezierSeg.Point3 };
                case QuadraticBezierSegment quadraticSeg:
                    return new Point[] { quadraticSeg.Point1, quadraticSeg.Point2 };
                default:
                    return new Point[] { new Point(_firstX, _firstY) };
            }
        }

        /// <summary>
        /// A null pen draws nothing.
        /// </summary>
        public void DrawLineCap(DrawingContext dc, GrapeCity.Drawing.Pen gcPen, System.Windows.Media.Pen pen)
        {
            if (gcPen is null)
                return;

            foreach (var figure in _wpfGeometry.Figures)
            {
                this.DrawLineCap(dc, figure, gcPen, pen);
            }
        }

        private protected override void AddEllipse(Point center, double radiusX, double radiusY)
        {
            var geometry = new EllipseGeometry(center, radiusX, radiusY);
            // A figure holding only its MoveTo start is removed, so the ellipse does not leave an
            // empty figure behind.
            if (_figure.Segments.Count == 0)
            {
                _wpfGeometry.Figures.Remove(_figure);
            }
            _wpfGeometry.AddGeometry(geometry);
        }

        private protected override void AddArc(Point point, WpfSize size, double rotationAngle, bool isLargeArc, SweepDirection sweepDirection)
        {
            // The base Stroke flag becomes each segment's isStroked.
            _figure.Segments.Add(new ArcSegment(point, size, rotationAngle, isLargeArc, sweepDirection, this.Stroke));
        }

        public override void Close()
        {
            // A closed figure gets no caps from DrawLineCap or GetRenderBounds.
            _figure.IsClosed = true;
        }

        private protected override void AddCubicBezier(Point point1, Point point2, Point point3)
        {
            _figure.Segments.Add(new BezierSegment(point1, point2, point3, this.Stroke));
        }

        private protected override void LineTo(Point point)
        {
            _figure.Segments.Add(new LineSegment(point, this.Stroke));
        }

        private protected override void AddQuadraticBezier(Point point1, Point point2)
        {
            _figure.Segments.Add(new QuadraticBezierSegment(point1, point2, this.Stroke));
        }

        private protected override void MoveTo(Point point)
        {
            _figure = new PathFigure();
            _wpfGeometry.Figures.Add(_figure);
            _figure.StartPoint = point;
            // Fill is decided when the figure starts, so a later FillMode change affects only
            // later figures.
            _figure.IsFilled = this.FillMode != GrapeCity.Spreadsheet.Drawing.GeometryFillMode.NoFill;
        }

        /// <summary>
        /// Each array holds (start, end) pairs giving fractions of the pen width, one pair per
        /// strand. For example, Double gives two one-third strands separated by a one-third gap.
        /// </summary>
        static readonly float[] COMPOUND_DOUBLE = { 0f, 0.3333f, 0.6667f, 1f };
        static readonly float[] COMPOUND_THIN_THICK = { 0f, 1f / 4, 1f / 2, 1f };
        static readonly float[] COMPOUND_THICK_THIN = { 0f, 1f / 2, 3f / 4, 1f };
        static readonly float[] COMPOUND_THIN_THICK_THIN = { 0f, 0.1666f, 0.3333f, 0.6667f, 0.8333f, 1f };

        public Geometry[] GetLineCompound(GrapeCity.Drawing.Pen pen, out double[] thicknessScale)
        {
            // Any style other than the three named ones takes the thin-thick-thin layout.
            var compoundArray = pen.Style switch
            {
                LineStyle.Double => COMPOUND_DOUBLE,
                LineStyle.ThickThin => COMPOUND_THICK_THIN,
                LineStyle.ThinThick => COMPOUND_THIN_THICK,
                _ => COMPOUND_THIN_THICK_THIN,
            };

            thicknessScale = GetThicknessScaleFactors(compoundArray);

            // One geometry per strand. A slot stays null if there are no figures.
            var pathGeometryLength = compoundArray.Length / 2;
            var geometries = new PathGeometry[pathGeometryLength];
            foreach (var figure in _wpfGeometry.Figures)
            {
                GetLineCompound(figure, pen, compoundArray, geometries);
            }
            return geometries;
        }

        private double[] GetThicknessScaleFactors(float[] compoundArray)
        {
            var length = compoundArray.Length;
            // Each scale is the pair's span. Example: ThinThick gives (0, .25) and (.5, 1), so the
            // scales are .25 and .5.
            if(compoundArray.Length==0) return null;
            var resultArray = new double[compoundArray.Length / 2];
            for (int i = 0; i < length; i += 2)
            {
                resultArray[i / 2] = compoundArray[i + 1] - compoundArray[i];
            }
            return resultArray;
        }

        /// <summary>
        /// 将PathFigure转换为多个PathGeometry（复合线的情况）
        /// </summary>
        private void GetLineCompound(PathFigure pathFigure, GrapeCity.Drawing.Pen pen, float[] compoundArray, PathGeometry[] geometries)
        {
            // The list is given one slot up front so the start point can be written through the
            // span. The span is used only for that write, before AddRange grows the list.
            List<Point> points = new(1);
            CollectionsMarshal.SetCount(points, 1);
            var pointSpan = CollectionsMarshal.AsSpan(points);
            int pointIndex = 0; pointSpan[pointIndex++] = pathFigure.StartPoint;
            for (int j = 0, n = pathFigure.Segments.Count; j < n; j++)
            {
                var point = this.GetSegmentPoints(pathFigure.Segments[j]);
                points.AddRange(point);
            }

            var pointCollections = new PointCollection[geometries.Length];//存储的是每个线的点坐标信息
            for (int i = 0, n = compoundArray.Length; i < n; i += 2)
            {
                var currentIndex = i / 2;
                // Offset is the strand's midpoint measured from the pen centre. Example: ThinThick
                // with width 4 gives pair (0, .25), midpoint .125, offset 1.5; pair (.5, 1) gives
                // midpoint .75, offset −1.
                var offset = pen.Width * (0.5 - (compoundArray[i] + compoundArray[i + 1]) / 2);

                pointCollections[currentIndex] = this.GetParallelPoints(points, offset);
            }

            for (int i = 0; i < geometries.Length; i++)
            {
                var targetPoints = pointCollections[i];

                var newFigure = new PathFigure() { StartPoint = targetPoints[0], IsClosed = pathFigure.IsClosed };
                // Index 0 is the start point, so segment points are consumed from 1. Each segment
                // takes as many points as GetSegmentPoints gave it, and arcs keep their original
                // radii.
                int index = 1;
                for (int j = 0, n = pathFigure.Segments.Count; j < n; j++)
                {
                    var segment = pathFigure.Segments[j];
                    switch (segment)
                    {
                        case LineSegment line:
                            newFigure.Segments.Add(new LineSegment(targetPoints[index++], line.IsStroked));
                            break;
                        case BezierSegment bezier:
                            newFigure.Segments.Add(new BezierSegment(targetPoints[index++], targetPoints[index++], targetPoints[index++],bezier.IsStroked));
                            break;
                        case ArcSegment arcSeg:
                            newFigure.Segments.Add(new ArcSegment(targetPoints[index++],arcSeg.Size,arcSeg.RotationAngle,arcSeg.IsLargeArc,arcSeg.SweepDirection,arcSeg.IsStroked));
                            break;
                        case QuadraticBezierSegment quadraticSeg:
                            newFigure.Segments.Add(new QuadraticBezierSegment(targetPoints[index++], targetPoints[index++], quadraticSeg.IsStroked));
                            break;
                        default:
                            break;
                    }
                }

                // The ref lets the first figure create the strand's geometry in the array slot.
                // Later figures are appended to that same geometry.
                ref var geometry = ref geometries[i];
                var res = geometry ?? (geometry = new PathGeometry());
                res.Figures.Add(newFigure);
            }
        }

        /// <summary>
        /// 多个点坐标的偏移.
        /// </summary>
        private PointCollection GetParallelPoints(List<Point> points, double offset, double outerCcw = 1d)
        {
            PointCollection result = new PointCollection();
            int count = points.Count;
            

            for (int i = 0; i < count; ++i)
            {
                var point = points[i];

                var prePoint = i > 0 ? points[(i - 1) % count] : default;
                var nextPoint = i < (count - 1) ? points[i + 1] : default;
                // The end points have no neighbour on one side, so the existing neighbour is
                // mirrored through the point. This makes a straight virtual edge, and the shift
                // there is plain perpendicular.
                if (i == 0)
                    prePoint = new Point(2 * point.X - nextPoint.X, 2 * point.Y - nextPoint.Y);

                if (i == count - 1)
                    nextPoint = new Point(2 * point.X - prePoint.X, 2 * point.Y - prePoint.Y);

                var tangentVectorXAfter = nextPoint.X - point.X;
                var tangentVectorYAfter = nextPoint.Y - point.Y;

                NormalizeVector(tangentVectorXAfter, tangentVectorYAfter,
                   out var normalTangentVectorXAfter, out var normalTangentVectorYAfter);

                var normalNxAfter = normalTangentVectorYAfter;
                var normalNyAfter = -normalTangentVectorXAfter;

                var tangentVectorXBefore = point.X - prePoint.X;
                var tangentVectorYBefore = point.Y - prePoint.Y;

                NormalizeVector(tangentVectorXBefore, tangentVectorYBefore,
                    out var normalTangentVectorXBefore, out var normalTangentVectorYBefore);

                var normalNxBefore = normalTangentVectorYBefore * outerCcw;
                var normalNyBefore = -normalTangentVectorXBefore * outerCcw;

                var normalXintermediate = (normalNxAfter + normalNxBefore) * outerCcw;
                var normalYintermediate = (normalNyAfter + normalNyBefore) * outerCcw;
                NormalizeVector(normalXintermediate, normalYintermediate,
                    out var normalXnormalized, out var normalYnormalized);

                // The denominator is the cosine of half the turn between the normals, so the
                // strand stays `offset` away from both edges. Example: at a right angle the dot
                // product is 0, giving a factor of 1/√0.5 ≈ 1.414.
                var total = offset / Math.Sqrt((1 + normalNxAfter * normalNxBefore + normalNyAfter * normalNyBefore) / 2);
                result.Add(new Point(point.X + total * normalXnormalized, point.Y + total * normalYnormalized));
            }
            return result;
        }

        void NormalizeVector(double x, double y, out double u, out double v)
        {
            // Divides by the length to produce a unit vector.
            var hypotenuse = Math.Sqrt(x * x + y * y);
            u = x / hypotenuse;
            v = y / hypotenuse;
        }
    }
}
