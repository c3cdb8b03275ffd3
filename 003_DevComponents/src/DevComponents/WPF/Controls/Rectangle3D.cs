/*
 * A 3D viewport that shows flat rectangles whose width-to-height proportion follows the control's
 * own arranged size. The constructor adds a white ambient light, and the indexer creates
 * Viewport2DVisual3D children on demand. Material and Transform changes are pushed onto the first
 * of these children, which the indexer creates if it is missing. Each arrange pass replaces the
 * camera and rebuilds every rectangle's geometry for the new ratio, so each rectangle spans the
 * camera's whole horizontal field of view.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace DevComponents.WPF.Controls
{
	[System.ComponentModel.DesignTimeVisibleAttribute(false)]
	public class Rectangle3D : Viewport3D
    {
        public static readonly DependencyProperty MaterialProperty
                    = DependencyProperty.Register("Material", typeof(Material), typeof(Rectangle3D), new UIPropertyMetadata(null, (o, e) => ((Rectangle3D)o)[0].Material = (Material)e.NewValue));
        public static readonly DependencyProperty TransformProperty
                    = DependencyProperty.Register("Transform", typeof(Transform3D), typeof(Rectangle3D), new UIPropertyMetadata(null, (o, e) => ((Rectangle3D)o)[0].Transform = (Transform3D)e.NewValue));
        public Rectangle3D()
            : base()
        {
            // Ambient light lights every face evenly, whatever its normal.
            var lightVisual = new ModelVisual3D
            {
                Content = new AmbientLight(Colors.White)
            };
            Children.Add(lightVisual);
        }

        /// <summary>
        /// Lazily initialize viewport
        /// </summary>
        public Viewport2DVisual3D this[int index]
        {
            get
            {
                // Only Viewport2DVisual3D children are counted, so the light child does not shift
                // the indexes.
                var viewports = Children.OfType<Viewport2DVisual3D>().ToList();
                if (viewports.Count > index)
                    return viewports[index];
                // Only the next free index creates a viewport. With one viewport, [1] adds a
                // second, while [2] returns null.
                if (viewports.Count == index)
                    return AddViewport();
                return null;
            }
        }

        public Viewport2DVisual3D AddViewport()
        {
            var viewport = new Viewport2DVisual3D();
            // Before the first layout ActualWidth and ActualHeight are 0, which gives a NaN ratio;
            // ArrangeOverride replaces this geometry with one built from the arranged size.
            viewport.Geometry = CreateGeometry(ActualWidth / ActualHeight);
            Children.Add(viewport);
            return viewport;
        }

        public Material Material
        {
            get { return (Material)GetValue(MaterialProperty); }
            set { this.SetCurrentValue(MaterialProperty, value); }
        }

        public Transform3D Transform
        {
            get { return (Transform3D)GetValue(TransformProperty); }
            set { this.SetCurrentValue(TransformProperty, value); }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // An arranged size of 300 by 200 gives ratio 1.5, so each rectangle spans x from -1.5
            // to 1.5 and y from -1 to 1.
            var ratio = finalSize.Width / finalSize.Height;
            Camera = CreateCamera(ratio);
            foreach (var viewport in Children.OfType<Viewport2DVisual3D>())
            {
                viewport.Geometry = CreateGeometry(ratio);
            }
            return base.ArrangeOverride(finalSize);
        }
        private MeshGeometry3D CreateGeometry(double ratio)
        {
            MeshGeometry3D mesh = new MeshGeometry3D();
            var points = mesh.Positions;
            mesh.Positions = null;
            points.Add(new Point3D(-ratio, 1, 0));
            points.Add(new Point3D(ratio, 1, 0));
            points.Add(new Point3D(ratio, -1, 0));
            points.Add(new Point3D(-ratio, -1, 0));
            mesh.Positions = points;

            mesh.Normals.Add(new Vector3D(0, 0, 1));
            mesh.Normals.Add(new Vector3D(0, 0, 1));
            mesh.Normals.Add(new Vector3D(0, 0, 1));
            mesh.Normals.Add(new Vector3D(0, 0, 1));

            // Both triangles wind counterclockwise as seen from +Z, so their front faces point
            // toward the camera.
            mesh.TriangleIndices = new Int32Collection(new int[] { 0, 3, 2, 0, 2, 1 });

            // The texture coordinates place (0,0) at the top-left corner, so the 2D content
            // appears upright.
            mesh.TextureCoordinates.Add(new Point(0, 0));
            mesh.TextureCoordinates.Add(new Point(1, 0));
            mesh.TextureCoordinates.Add(new Point(1, 1));
            mesh.TextureCoordinates.Add(new Point(0, 1));

            return mesh;
        }

        private Camera CreateCamera(double ratio)
        {
            PerspectiveCamera camera = new PerspectiveCamera();
            camera.FieldOfView = 60;
            camera.LookDirection = new Vector3D(0, 0, -1);
            camera.UpDirection = new Vector3D(0, 1, 0);
            // WPF's FieldOfView is horizontal, so the 30 degree half angle must cover the half
            // width, ratio. For ratio 1.5, z = 1.5 / 0.577, about 2.6.
            var z = ratio / System.Math.Tan(System.Math.PI / 6); // tan(FOV/2°)=ratio/z
            camera.Position = new Point3D(0, 0, z);
            return camera;
        }
    }
}
