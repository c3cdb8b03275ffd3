using System;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using Geo = GrapeCity.Drawing;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Shapes
{
    /// <summary>
    /// The scene of a 3-D chart: its viewport and camera, and the turning of its points by the
    /// chart's X and Y rotation.
    /// </summary>
    internal static class Chart3DHelper
    {
        /// <summary>
        /// The camera's field of view in degrees for a chart's perspective, which the file keeps
        /// in half degrees (0 to 240, 30 by default, i.e. 15 degrees).
        /// </summary>
        internal static double GetFieldOfView(int perspective)
        {
            return Math.Max(0, Math.Min(240, perspective)) / 2d;
        }

        /// <summary>
        /// Turns a point about the vertical axis by rotationX degrees and then, when
        /// rotateAboutX is set (axes not held at right angles), tilts it about the horizontal
        /// axis by rotationY degrees. E.g. (1, 0, 0) turned by 90 about the vertical axis becomes
        /// (0, 0, -1).
        /// </summary>
        internal static void RotateMeshPosition(ref Point3D position, double rotationX, double rotationY, bool rotateAboutX)
        {
            double x = position.X, y = position.Y, z = position.Z;
            if (rotationX != 0)
            {
                double a = rotationX * Math.PI / 180;
                double cos = Math.Cos(a), sin = Math.Sin(a);
                double nx = x * cos + z * sin;
                double nz = -x * sin + z * cos;
                x = nx;
                z = nz;
            }
            if (rotateAboutX && rotationY != 0)
            {
                double a = rotationY * Math.PI / 180;
                double cos = Math.Cos(a), sin = Math.Sin(a);
                double ny = y * cos - z * sin;
                double nz = y * sin + z * cos;
                y = ny;
                z = nz;
            }
            position = new Point3D(x, y, z);
        }

        /// <summary>
        /// Turns every position of a mesh as RotateMeshPosition does; normals are left to WPF.
        /// </summary>
        internal static void RotateMeshGeometry(MeshGeometry3D meshGeometry, double rotationX, double rotationY, bool rotateAboutX)
        {
            if (meshGeometry == null)
            {
                return;
            }
            var positions = meshGeometry.Positions;
            var rotated = new Point3DCollection(positions.Count);
            for (int i = 0; i < positions.Count; i++)
            {
                var position = positions[i];
                RotateMeshPosition(ref position, rotationX, rotationY, rotateAboutX);
                rotated.Add(position);
            }
            meshGeometry.Positions = rotated;
            meshGeometry.Normals = null;
        }

        /// <summary>
        /// A viewport the given size with the preset's camera (orthographic straight on, else
        /// perspective with the field of view) looking down -Z at the scene. Its first child is
        /// the model visual whose Model3DGroup receives the lights.
        /// </summary>
        internal static Viewport3D BuildViewport3D(double width, double height, double fieldOfView, Geo.PresetCamera presetCamera)
        {
            var viewport3D = new Viewport3D();
            viewport3D.Width = width;
            viewport3D.Height = height;
            viewport3D.ClipToBounds = true;
            if (presetCamera == Geo.PresetCamera.OrthographicFront)
            {
                viewport3D.Camera = new OrthographicCamera(new Point3D(0, 0, 1), new Vector3D(0, 0, -1), new Vector3D(0, 1, 0), 1);
            }
            else
            {
                viewport3D.Camera = new PerspectiveCamera(new Point3D(0, 0, 1), new Vector3D(0, 0, -1), new Vector3D(0, 1, 0),
                    fieldOfView > 0 ? fieldOfView : 1);
            }
            var lights = new ModelVisual3D();
            lights.Content = new Model3DGroup();
            viewport3D.Children.Add(lights);
            return viewport3D;
        }
    }
}
