/*
 * Builds a flat triangle mesh from pairs of 3D points and shows it as the content of a
 * ModelVisual3D. Changing Points, Thickness or Color through their dependency properties, or
 * flipping IsRendering, calls UpdateGeometry. UpdateGeometry rebuilds the whole mesh and an unlit
 * material from scratch. Nothing carries over between rebuilds except the one GeometryModel3D that
 * stays the visual's Content.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace GrapeCity.Wpf.SpreadSheet.Media3D
{
    /// <summary>
    /// A visual that draws line segments in 3D: <see cref="Points"/> holds the segments as pairs of
    /// end points, each drawn as a flat band <see cref="Thickness"/> wide in <see cref="Color"/>.
    /// </summary>
    class LinesVisual3D : ModelVisual3D
    {
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register(
            "Points", typeof(Point3DCollection), typeof(LinesVisual3D), new PropertyMetadata(null, OnGeometryChanged));

        public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register(
            "Thickness", typeof(double), typeof(LinesVisual3D), new PropertyMetadata(1d, OnGeometryChanged));

        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
            "Color", typeof(Color), typeof(LinesVisual3D), new PropertyMetadata(Colors.Black, OnGeometryChanged));

        /// <summary>
        /// Created once and kept as Content; only its geometry and materials are swapped.
        /// </summary>
        readonly GeometryModel3D _model = new GeometryModel3D();
        /// <summary>
        /// Starts false, so nothing is drawn until IsRendering is set to true.
        /// </summary>
        bool _isRendering;

        public LinesVisual3D()
        {
            Content = _model;
        }

        public Point3DCollection Points
        {
            get { return (Point3DCollection)GetValue(PointsProperty); }
            set { SetValue(PointsProperty, value); }
        }

        public double Thickness
        {
            get { return (double)GetValue(ThicknessProperty); }
            set { SetValue(ThicknessProperty, value); }
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        /// <summary>
        /// While true the mesh is kept in step with the points, thickness and color; while false
        /// the visual shows nothing.
        /// </summary>
        public bool IsRendering
        {
            get { return _isRendering; }
            set
            {
                // Rebuilds only when the value really changes.
                if (_isRendering != value)
                {
                    _isRendering = value;
                    UpdateGeometry();
                }
            }
        }

        static void OnGeometryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LinesVisual3D)d).UpdateGeometry();
        }

        void UpdateGeometry()
        {
            var points = Points;
            // Fewer than two points, or a zero or negative thickness, leaves the model empty.
            if (!_isRendering || points == null || points.Count < 2 || Thickness <= 0)
            {
                _model.Geometry = null;
                _model.Material = null;
                return;
            }
            var mesh = new MeshGeometry3D();
            double half = Thickness / 2;
            // Points are taken two at a time; with an odd count the last point has no partner and
            // is ignored.
            for (int i = 0; i + 1 < points.Count; i += 2)
            {
                Point3D p1 = points[i];
                Point3D p2 = points[i + 1];
                Vector3D direction = p2 - p1;
                // A zero-length segment gives no direction for its band and adds nothing.
                if (direction.Length == 0)
                {
                    continue;
                }
                // The band lies across the segment in the XY plane, or along Y for a segment that
                // runs straight along Z.
                Vector3D side = Vector3D.CrossProduct(direction, new Vector3D(0, 0, 1));
                if (side.Length == 0)
                {
                    side = new Vector3D(0, 1, 0);
                }
                // Example: (0,0,0) to (2,0,0) with thickness 1 gives a cross product of (0,-2,0),
                // normalised and halved to (0,-0.5,0). The corners are then (0,0.5,0), (0,-0.5,0),
                // (2,-0.5,0) and (2,0.5,0).
                side.Normalize();
                side *= half;
                // Every segment shares one mesh, so indices are offset past the corners of earlier
                // quads.
                int start = mesh.Positions.Count;
                mesh.Positions.Add(p1 - side);
                mesh.Positions.Add(p1 + side);
                mesh.Positions.Add(p2 + side);
                mesh.Positions.Add(p2 - side);
                // Triangles (0,1,2) and (0,2,3) over the four corners fill the quad.
                mesh.TriangleIndices.Add(start);
                mesh.TriangleIndices.Add(start + 1);
                mesh.TriangleIndices.Add(start + 2);
                mesh.TriangleIndices.Add(start);
                mesh.TriangleIndices.Add(start + 2);
                mesh.TriangleIndices.Add(start + 3);
            }
            // EmissiveMaterial shows the colour regardless of scene lights; it is also the back
            // material, so the band shows from both sides.
            var material = new EmissiveMaterial(new SolidColorBrush(Color));
            _model.Geometry = mesh;
            _model.Material = material;
            _model.BackMaterial = material;
        }
    }
}
