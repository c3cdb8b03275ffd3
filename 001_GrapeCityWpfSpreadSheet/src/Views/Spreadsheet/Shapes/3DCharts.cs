/*
 * Turns a shape's 2D path points into WPF 3D meshes: a front face, optionally extruded by a depth
 * into a back face and side walls, plus a thin box along each outline segment for the contour.
 * Callers first run one of the BuildMeshGeometry3D overloads, which fill the front and side meshes
 * held in fields, and then GetGeometryModel3Ds, which adds edge boxes and pairs each mesh with a
 * material. Every position is first moved by the shape's offset and rescaled around the viewport
 * centre so the longer viewport side spans one unit. GridLine3D and ShapeVisual3D are visuals that
 * only carry the Shape they were built for.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using GrapeCity.Spreadsheet.Drawing;
using GrapeCity.Wpf.SpreadSheet.Media3D;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Shapes
{
    sealed class WpfPathGeometry3D : WpfPathGeometryBase
    {
        /// <summary>
        /// Front-face mesh; after a build with depth above zero it also holds the back face, with
        /// the back copies in the second half of Positions.
        /// </summary>
        MeshGeometry3D _frondGeometry;
        /// <summary>
        /// Side-wall mesh joining the front and back rings; set only by the outline overload of
        /// BuildMeshGeometry3D when depth is above zero.
        /// </summary>
        MeshGeometry3D _sidesGeometry;
        WpfVisualShape3D _visualShape;

        Brush _fillBrush;
        Rect _viewport;
        /// <summary>
        /// True after an outer-only build, whose positions are stored in zigzag order rather than
        /// outline order; GenerateSidesAndEdges uses it to walk the outline through OutlineIndex.
        /// </summary>
        bool _zigzagPositions;

        /// <summary>
        /// The front face takes the painted fill brush when fill is set, otherwise the stroke pen's
        /// brush when stroke is set; with neither, or with no pen, the brush stays null.
        /// </summary>
        internal WpfPathGeometry3D(WpfVisualShape3D visualShape, bool fill, bool stroke, Rect viewport)
        {
            var spread = visualShape.ShapesLayer.Spread;
            _visualShape = visualShape;
            _viewport = viewport;
            if (fill)
            {
                _fillBrush = ShapesLayer.GetBrush(spread, visualShape, visualShape.PaintedFill);
            }
            else if (stroke)
            {
                _fillBrush = ShapesLayer.GetPen(spread, visualShape, visualShape.Stroke)?.Brush;
            }
        }

        internal MeshGeometry3D MeshGeometry3D
        {
            get { return _frondGeometry; }
        }


        /// <summary>
        /// Builds only the front mesh, from points already grouped into triangles or from explicit
        /// indices; no depth, side walls or zigzag order are involved.
        /// </summary>
        internal void BuildMeshGeometry3D(List<Point3D> points, int[] triangleIndices)
        {
            _zigzagPositions = false;
            var visualShape = _visualShape;
            _frondGeometry = new MeshGeometry3D();
            var viewport = _viewport.Size;
            var maxRect = Math.Max(viewport.Width, viewport.Height);
            for (int i = 0; i < points.Count; i++)
            {
                var item = points[i];
                ToRelative(ref item, viewport);
                _frondGeometry.Positions.Add(item);
            }
            // Without indices every three consecutive points form one triangle, e.g. six points
            // give triangles (0,1,2) and (3,4,5).
            if (triangleIndices == null)
            {
                for (int i = 0; i < points.Count; i += 3)
                {
                    _frondGeometry.TriangleIndices.Add(i);
                    _frondGeometry.TriangleIndices.Add(i + 1);
                    _frondGeometry.TriangleIndices.Add(i + 2);
                }
            }
            else
            {
                _frondGeometry.TriangleIndices = new Int32Collection(triangleIndices);
            }
        }

        /// <summary>
        /// Builds the front mesh either as a ring between an outer and an inner outline or, with no
        /// inner outline, as a filled polygon; a positive depth then adds a back face and side
        /// walls.
        /// </summary>
        internal void BuildMeshGeometry3D(List<Point3D> outerPoints, List<Point3D> innerPoints, double depth)
        {
            _zigzagPositions = innerPoints == null;
            var visualShape = _visualShape;
            _frondGeometry = new MeshGeometry3D();
            var viewport = _viewport.Size;
            var maxRect = Math.Max(viewport.Width, viewport.Height);
            // Positions hold every outer point followed by every inner point, so outer point i
            // pairs with inner point i at index i plus the outer count, and the inner list needs
            // at least as many points as the outer one.
            if (innerPoints != null)
            {
                for (int i = 0; i < outerPoints.Count; i++)
                {
                    var item = outerPoints[i];
                    ToRelative(ref item, viewport);
                    _frondGeometry.Positions.Add(item);
                }
                for (int i = 0; i < innerPoints.Count; i++)
                {
                    var item = innerPoints[i];
                    ToRelative(ref item, viewport);
                    _frondGeometry.Positions.Add(item);
                }
                int pointsCount = outerPoints.Count;

                // Each step covers the quad between outer points cur and cur+1 and their inner
                // partners with two triangles.
                for (int cur = 0; cur < pointsCount; cur++)
                {
                    // The last quad wraps back to index 0 and to the first inner point at index
                    // pointsCount, closing the ring.
                    if (cur == pointsCount - 1)
                    {
                        var vector3D = new Vector3D(cur, cur + pointsCount, 0);
                        AddTrianglesToGeometry(_frondGeometry, vector3D);
                        vector3D = new Vector3D(cur + pointsCount, pointsCount, 0);
                        AddTrianglesToGeometry(_frondGeometry, vector3D);
                    }
                    else
                    {
                        var vector3D = new Vector3D(cur, cur + pointsCount, cur + 1);
                        AddTrianglesToGeometry(_frondGeometry, vector3D);
                        vector3D = new Vector3D(cur + pointsCount, cur + pointsCount + 1, cur + 1);
                        AddTrianglesToGeometry(_frondGeometry, vector3D);
                    }
                }
            }
            else
            {
                // Points are stored alternately from both ends of the outline; for five points the
                // positions become p0, p4, p1, p3, p2.
                int mid = outerPoints.Count / 2, right = outerPoints.Count - 1;
                for (int i = 0; i <= mid; i++)
                {
                    var point = outerPoints[i];
                    ToRelative(ref point, viewport);
                    _frondGeometry.Positions.Add(point);
                    if (right > mid)
                    {
                        point = outerPoints[right];
                        ToRelative(ref point, viewport);
                        _frondGeometry.Positions.Add(point);
                        right--;
                    }
                }
                // Three or fewer points give a single triangle.
                if (outerPoints.Count <= 3)
                {
                    AddTrianglesToGeometry(_frondGeometry, new Vector3D(0, 1, 2));
                }
                else
                {
                    // Consecutive zigzag positions form a triangle strip across the polygon; for
                    // five points i=0 gives (0,1,2) and (1,3,2), and i=2 gives (2,3,4), i.e.
                    // p0-p4-p1, p4-p3-p1 and p1-p3-p2.
                    for (int i = 0; i <= outerPoints.Count - 3; i += 2)
                    {
                        var vector3D = new Vector3D(i, i + 1, i + 2);
                        AddTrianglesToGeometry(_frondGeometry, vector3D);
                        if (i + 3 < outerPoints.Count)
                        {
                            vector3D = new Vector3D(i + 1, i + 3, i + 2);
                            AddTrianglesToGeometry(_frondGeometry, vector3D);
                        }
                    }
                }
            }
            // Depth is divided by the longer viewport side, the same scale ToRelative applies to X
            // and Y.
            if (depth > 0)
            {
                // Back copies go after the front positions, so front index k has its back copy at
                // k + positionCount; GenerateSidesAndEdges relies on this halving.
                int positionCount = _frondGeometry.Positions.Count;
                for (int i = 0; i < positionCount; i++)
                {
                    var point = _frondGeometry.Positions[i];
                    point.Z += depth / maxRect;
                    _frondGeometry.Positions.Add(point);
                }
                int triangleCount = _frondGeometry.TriangleIndices.Count;
                for (int i = 0; i < triangleCount; i += 3)
                {
                    var a = _frondGeometry.TriangleIndices[i];
                    var b = _frondGeometry.TriangleIndices[i + 1];
                    var c = _frondGeometry.TriangleIndices[i + 2];
                    // Swapping b and c reverses the winding so the back triangles face the
                    // opposite way from the front ones.
                    _frondGeometry.TriangleIndices.Add(a + positionCount);
                    _frondGeometry.TriangleIndices.Add(c + positionCount);
                    _frondGeometry.TriangleIndices.Add(b + positionCount);
                }

                // Side walls follow the outer outline, or the inner one when its bounds are wider
                // or taller.
                Point3DCollection sidesPoints = new Point3DCollection();
                for (int i = 0; i < outerPoints.Count; i++)
                {
                    var point = outerPoints[i];
                    ToRelative(ref point, viewport);
                    sidesPoints.Add(point);
                }
                if (innerPoints != null)
                {
                    var outerRect = GetBounds(outerPoints); //取外轮廓大小
                    var innerRect = GetBounds(innerPoints);
                    if (outerRect.Width < innerRect.Width || outerRect.Height < innerRect.Height)//如果内轮廓大于外轮廓大小，取内轮廓油厚边为侧边
                    {
                        sidesPoints.Clear();
                        for (int i = 0; i < innerPoints.Count; i++)
                        {
                            var point = innerPoints[i];
                            ToRelative(ref point, viewport);
                            sidesPoints.Add(point);
                        }
                    }
                }

                // Positions get the front ring first and then the same ring shifted by depth, so
                // ring point i has its back copy at i + pointsCount.
                _sidesGeometry = new MeshGeometry3D();

                _sidesGeometry.Positions = sidesPoints;
                int pointsCount = sidesPoints.Count;
                for (int i = 0; i < pointsCount; i++)
                {
                    var item = _sidesGeometry.Positions[i];
                    item.Z += depth / maxRect;
                    _sidesGeometry.Positions.Add(item);
                }

                // Each outline segment becomes two triangles between front points a, b and back
                // points c, d; the last segment wraps b to 0 and d to pointsCount.
                for (int cur = 0; cur < pointsCount; cur++)
                {
                    int a, b, c, d;

                    if (cur == pointsCount - 1)
                    {
                        a = cur;
                        b = 0;
                        c = cur + pointsCount;
                        d = pointsCount;
                    }
                    else
                    {
                        a = cur;
                        b = cur + 1;
                        c = cur + pointsCount;
                        d = cur + pointsCount + 1;
                    }
                    var vector3D = new Vector3D(a, b, c);
                    if (_sidesGeometry != null)
                    {
                        AddTrianglesToGeometry(_sidesGeometry, vector3D);
                    }
                    vector3D = new Vector3D(c, b, d);
                    if (_sidesGeometry != null)
                    {
                        AddTrianglesToGeometry(_sidesGeometry, vector3D);
                    }
                }
            }
        }

        /// <summary>
        /// Axis-aligned bounds of the X and Y values; Z is ignored.
        /// </summary>
        internal static Rect GetBounds(List<Point3D> points)
        {
            double minLeft, maxLeft, minTop, maxTop;
            // Seeds are integer extremes; on an empty list the width and height come out negative
            // and the Rect constructor throws.
            minLeft = int.MaxValue;
            maxLeft = int.MinValue;
            minTop = int.MaxValue;
            maxTop = int.MinValue;
            for (int i = 0; i < points.Count; i++)
            {
                minLeft = Math.Min(minLeft, points[i].X);
                maxLeft = Math.Max(maxLeft, points[i].X);
                minTop = Math.Min(minTop, points[i].Y);
                maxTop = Math.Max(maxTop, points[i].Y);
            }
            return new Rect(minLeft, minTop, maxLeft - minLeft, maxTop - minTop);
        }

        /// <summary>
        /// Returns the front mesh with the fill brush, then one contour-coloured box per outline
        /// segment, then the side walls in the depth colour; meshes not built are left out.
        /// </summary>
        internal List<GeometryModel3D> GetGeometryModel3Ds(double depth, double contourWidth, System.Windows.Media.Color depthColor, System.Windows.Media.Color contourColor)
        {
            List<GeometryModel3D> geometryModel3Ds = new List<GeometryModel3D>();
            var frontGeometry = _frondGeometry;
            if (frontGeometry != null)
            {
                MeshGeometry3D[] edgeGeometries;
                // Depth here only tells GenerateSidesAndEdges whether the front mesh also holds a
                // back face.
                GenerateSidesAndEdges(frontGeometry, depth, contourWidth, out edgeGeometries);
                var diffuseMaterial = new DiffuseMaterial();
                diffuseMaterial.Brush = _fillBrush;
                switch (_fillBrush)
                {
                    case GradientBrush _:
                        // Gradient brushes get the four unit-square corners as texture coordinates
                        // for the first four positions.
                        frontGeometry.TextureCoordinates = new PointCollection { new Point(0, 0), new Point(0, 1), new Point(1, 1), new Point(1, 0) };
                        break;
                    case DrawingBrush _:
                        PointCollection pc = new PointCollection();
                        foreach (var item in frontGeometry.Positions)
                        {
                            // Adding 0.5 and multiplying by the longer viewport side turns
                            // relative coordinates into a range from 0 to that side: with 200,
                            // -0.5 maps to 0 and 0.5 to 200.
                            var xx = (item.X + 0.5) * Math.Max(_viewport.Height, _viewport.Width);
                            var yy = (item.Y + 0.5) * Math.Max(_viewport.Height, _viewport.Width);
                            pc.Add(new Point(xx, yy));
                        }
                        frontGeometry.TextureCoordinates = pc;
                        break;
                    default:
                        break;
                }



                var geometryModel3D = new GeometryModel3D(frontGeometry, diffuseMaterial);
                geometryModel3Ds.Add(geometryModel3D);

                if (edgeGeometries != null)
                {
                    diffuseMaterial = new DiffuseMaterial();
                    // All edge boxes share one solid contour-colour material.
                    diffuseMaterial.Brush = new SolidColorBrush(contourColor);
                    for (int i = 0; i < edgeGeometries.Length; i++)
                    {
                        var sidesGeometryModel3D = new GeometryModel3D(edgeGeometries[i], diffuseMaterial);
                        geometryModel3Ds.Add(sidesGeometryModel3D);
                    }
                }
            }
            if (_sidesGeometry != null)
            {
                var diffuseMaterial = new DiffuseMaterial();
                diffuseMaterial.Brush = new SolidColorBrush(depthColor);
                var sidesGeometryModel3D = new GeometryModel3D(_sidesGeometry, diffuseMaterial);
                geometryModel3Ds.Add(sidesGeometryModel3D);
            }
            return geometryModel3Ds;
        }

        /// <summary>
        /// Shifts the point by the shape's offset, then subtracts the viewport centre and divides
        /// by the longer side; for a 200 by 100 viewport, (200,100) becomes (0.5,0.25). Z is left
        /// as is.
        /// </summary>
        void ToRelative(ref Point3D point, Size viewport)
        {
            point.Offset(_visualShape._offset.X, this._visualShape._offset.Y, 0d);
            var center = new Point(viewport.Width / 2, viewport.Height / 2);
            var maxRect = Math.Max(viewport.Width, viewport.Height);
            point = new Point3D((point.X - center.X) / maxRect, (point.Y - center.Y) / maxRect, point.Z);
        }

        /// <summary>
        /// 生成形状边框
        /// </summary>
        /// <returns></returns>
        MeshGeometry3D GenerateEdgeGeometries(Point3D point1, Point3D point2, double thickness)
        {
            // Thickness goes through the same scaling as positions, and half of it is the offset
            // to each side of the segment.
            var maxRect = Math.Max(_viewport.Width, _viewport.Height);
            thickness = thickness / maxRect;

            var actualthickness = thickness / 2;
            var geometry = new MeshGeometry3D();
            // A vertical segment divides by zero here, giving infinity and an angle of pi/2, so
            // the offset becomes purely horizontal. Two equal points give NaN.
            var tan = Math.Abs(point1.Y - point2.Y) / Math.Abs(point1.X - point2.X);
            var arctan = Math.Atan(tan);
            // The sine and cosine of the segment's angle to the horizontal, scaled by half the
            // thickness, give the perpendicular offset; a horizontal segment gets 0 and the full
            // half thickness, so its offset is purely vertical.
            var sin = actualthickness * Math.Sin(arctan);
            var cos = actualthickness * Math.Cos(arctan);
            Point3D positon1, position2, position3, position4;

            // Segments where X rises as Y falls, taken in either direction, use the perpendicular
            // (sin, cos); the others use (sin, -cos).
            if ((point1.X <= point2.X && point1.Y >= point2.Y) || (point2.X <= point1.X && point2.Y >= point1.Y))
            {
                // The first four corners sit half a thickness in front of the outline's Z and the
                // next four a full thickness behind them, so the box is centred on the outline in
                // depth.
                point1.Z += actualthickness;
                point2.Z += actualthickness;
                positon1 = point1;
                positon1.Offset(-sin, -cos, 0);
                position2 = point1;
                position2.Offset(sin, cos, 0);
                position3 = point2;
                position3.Offset(sin, cos, 0);
                position4 = point2;
                position4.Offset(-sin, -cos, 0);
            }
            else
            {
                point1.Z += actualthickness;
                point2.Z += actualthickness;
                positon1 = point1;
                positon1.Offset(-sin, cos, 0);
                position2 = point1;
                position2.Offset(sin, -cos, 0);
                position3 = point2;
                position3.Offset(sin, -cos, 0);
                position4 = point2;
                position4.Offset(-sin, cos, 0);
            }
            geometry.Positions.Add(positon1);
            geometry.Positions.Add(position2);
            geometry.Positions.Add(position3);
            geometry.Positions.Add(position4);
            positon1.Z -= thickness;
            position2.Z -= thickness;
            position3.Z -= thickness;
            position4.Z -= thickness;
            geometry.Positions.Add(positon1);
            geometry.Positions.Add(position2);
            geometry.Positions.Add(position3);
            geometry.Positions.Add(position4);


            // Two fan triangles close each cap: (0,1,2),(0,2,3) in front and (4,5,6),(4,6,7) at
            // the back.
            int pointCount = 4;
            for (int i = 1; i < pointCount - 1; i++)
            {
                var vector3D = new Vector3D(0, i, i + 1);
                AddTrianglesToGeometry(geometry, vector3D);
            }
            for (int i = 1; i < pointCount - 1; i++)
            {
                var vector3D = new Vector3D(pointCount, i + pointCount, i + 1 + pointCount);
                AddTrianglesToGeometry(geometry, vector3D);
            }
            // Four side quads join front corner i to back corner i+4, wrapping from corner 3 to
            // corner 0.
            for (int i = 0; i < pointCount; i++)
            {
                if (i == pointCount - 1)
                {
                    var vector3D = new Vector3D(i, i + pointCount, 0);
                    AddTrianglesToGeometry(geometry, vector3D);
                    vector3D = new Vector3D(0, i + pointCount, pointCount);
                    AddTrianglesToGeometry(geometry, vector3D);
                }
                else
                {
                    var vector3D = new Vector3D(i, i + pointCount, i + 1);
                    AddTrianglesToGeometry(geometry, vector3D);
                    vector3D = new Vector3D(i + 1, i + pointCount, i + pointCount + 1);
                    AddTrianglesToGeometry(geometry, vector3D);
                }
            }


            return geometry;
        }

        /// <summary>
        /// Only edge boxes are produced; the out array is null when edgeThickness is not above
        /// zero, and otherwise holds one box per outline segment.
        /// </summary>
        void GenerateSidesAndEdges(MeshGeometry3D meshGeometry, double depth, double edgeThickness, out MeshGeometry3D[] edgeGeometries)
        {
            edgeGeometries = null;
            int maxPointsCount = meshGeometry.Positions.Count;
            if (depth > 0)
            {
                // With depth the second half of positions are back copies, so only the front half
                // is walked.
                maxPointsCount = meshGeometry.Positions.Count / 2;
            }
            if (edgeThickness > 0)
            {
                edgeGeometries = new MeshGeometry3D[0];
                for (int i = 0; i < maxPointsCount; i++)
                {
                    // j wraps to 0 so the last point connects back to the first, closing the
                    // outline.
                    int j = (i == maxPointsCount - 1) ? 0 : i + 1;
                    // After a zigzag build, indices are mapped back into outline order so each box
                    // spans two neighbouring outline points.
                    var point1 = meshGeometry.Positions[_zigzagPositions ? OutlineIndex(i, maxPointsCount) : i];
                    var point2 = meshGeometry.Positions[_zigzagPositions ? OutlineIndex(j, maxPointsCount) : j];
                    var oldLength = edgeGeometries.Length;
                    Array.Resize(ref edgeGeometries, oldLength + 1);
                    edgeGeometries[oldLength] = GenerateEdgeGeometries(point1, point2, edgeThickness);

                }
            }
        }

        /// <summary>
        /// Maps outline index i to its zigzag storage slot: the first half sits at even slots, the
        /// rest at odd slots counted from the end; for count 5, i=0..4 gives 0, 2, 4, 3, 1.
        /// </summary>
        static int OutlineIndex(int i, int count)
        {
            return i < (count + 1) / 2 ? 2 * i : 2 * (count - 1 - i) + 1;
        }

        /// <summary>
        /// The vector serves only as a holder of three integer indices, appended as one triangle.
        /// </summary>
        void AddTrianglesToGeometry(MeshGeometry3D meshGeometry3D, Vector3D vector3D)
        {
            meshGeometry3D.TriangleIndices.Add((int)vector3D.X);
            meshGeometry3D.TriangleIndices.Add((int)vector3D.Y);
            meshGeometry3D.TriangleIndices.Add((int)vector3D.Z);
        }
    }


    /// <summary>
    /// Line visual built from points, thickness and colour and tagged with its Shape; the debugger
    /// shows the Shape.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Shape}")]
    class GridLine3D : LinesVisual3D
    {
        internal GridLine3D(Shape shape,
            IEnumerable<Point3D> points,
            double thickness,
            Color color)
        {
            this.Points = new Point3DCollection(points);
            this.Thickness = thickness;
            this.Color = color;
            this.Shape = shape;
        }

        internal Shape Shape { get; set; }
    }

    /// <summary>
    /// Model visual that only records the Shape it renders; the debugger shows the Shape.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Shape}")]
    class ShapeVisual3D : ModelVisual3D
    {
        internal ShapeVisual3D(Shape shape)
        {
            this.Shape = shape;
        }

        internal Shape Shape { get; set; }
    }
}
