/*
 * Renders a spreadsheet shape with 3D formatting as a WPF Viewport3D scene. On the first measure
 * pass it pushes its viewport, offsets, camera and rotation settings down through its 3D children.
 * It then builds a viewport with camera and lights and turns each shape's geometry into mesh
 * models: explicit 3D positions, grid-line points, or flattened 2D paths extruded to depth with
 * widened borders. Finally it reorders the models so opaque ones come before translucent ones, and
 * adds non-3D children as ordinary UI children. Later measure passes only re-measure the built
 * viewport, which HitTest also uses to map a ray hit back to a selectable shape, so children must
 * be attached through AddChild before the first measure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using GrapeCity.Spreadsheet.Drawing;
using GrapeCity.Spreadsheet.Charts;
using GrapeCity.Spreadsheet.Charts.Drawing;
using Geo = GrapeCity.Drawing;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Shapes
{
    class WpfVisualShape3D : WpfVisualShape
    {
        /// <summary>
        /// Pixel size of the drawing area. Build3DViewport sizes the Viewport3D from it and
        /// MeasureOverride returns it as the desired size. Its larger side is the baseSize that
        /// normalizes coordinates. AddChild and CorrectingViewport overwrite it on 3D children with
        /// the parent's value.
        /// </summary>
        internal Size _viewport;
        /// <summary>
        /// Position of this shape inside the top 3D shape. AddChild seeds it from the child's
        /// bounds and CorrectingViewport adds the parent's offset, so nested offsets accumulate.
        /// Only the grid-line point conversion reads it.
        /// </summary>
        internal Point _offset;
        private double _contourWidth;
        /// <summary>
        /// Extrusion depth, passed unnormalized to mesh building in From2DTo3D and to model
        /// creation in AppendVisual3DModelToViewport.
        /// </summary>
        private double _depth;
        /// <summary>
        /// Front-face Z of the shape; divided by baseSize before it is used as a point coordinate.
        /// </summary>
        private double _z;
        /// <summary>
        /// Applied to the camera in MeasureOverride; a perspective camera also takes its look
        /// direction from this Z value.
        /// </summary>
        private GrapeCity.Spreadsheet.Drawing.Point3D _cameraPosition;
        /// <summary>
        /// Width given to the orthographic camera; used only with the OrthographicFront preset.
        /// </summary>
        private double _cameraWidth;
        private Color _depthColor;
        private Color _contourColor;
        /// <summary>
        /// Chooses which light set SetupLighting adds; the direction below only changes the Chilly
        /// rig.
        /// </summary>
        private LightRigType _lightingType;
        private LightRigDirection _lightingDirection;
        /// <summary>
        /// OrthographicFront means an orthographic camera and keeps grid-line thickness in pixels
        /// unless rendering as bitmap; any other value means a perspective camera.
        /// </summary>
        private Geo.PresetCamera _presetCamera;
        /// <summary>
        /// Set from the chart perspective only when the shape belongs to a chart graphic frame;
        /// otherwise it stays 0.
        /// </summary>
        private double _fieldOfView;
        /// <summary>
        /// True only when the chart both supports and enables right-angle axes; the rotation
        /// helpers receive its negation.
        /// </summary>
        private bool _rightAngleAxes;
        /// <summary>
        /// Created on the first AddChild; null means no children, which ChildCount and the indexer
        /// treat as empty.
        /// </summary>
        private List<WpfVisualShape> _children;
        /// <summary>
        /// Set by AddChild on 3D children; while it is set, Bounds reports an origin-based
        /// rectangle.
        /// </summary>
        private WpfVisualShape _parent;
        /// <summary>
        /// Becomes true once the first measure pass has built the 3D scene; later passes only
        /// re-measure.
        /// </summary>
        private bool _controlCreated;
        /// <summary>
        /// Null until the first measure pass; HitTest runs against it.
        /// </summary>
        private Viewport3D _viewport3D;

        /// <summary>
        /// Reads all 3D settings from the shape, which is expected to implement IThreeDFormat.
        /// Field of view and right-angle axes come from the chart only when a chart graphic frame
        /// is found. Extrusion and contour colors are resolved into WPF colors through the spread's
        /// shared objects.
        /// </summary>
        internal WpfVisualShape3D(ShapesLayer owner, Shape shape, double dpi, Size viewport) : base(owner, shape, dpi)
        {
            _viewport = viewport;
            _offset = new Point();
            var shape3D = shape as IThreeDFormat;
            _depth = shape3D.Depth;
            _z = shape3D.Z;
            var graphicFrame = shape.FindChartShape() as GraphicFrame;
            if (graphicFrame != null)
            {
                var chart = graphicFrame.GraphicObject as ChartObject;
                var chartRef = (IChart)graphicFrame.GraphicObject;
                var fieldOfView = Chart3DHelper.GetFieldOfView(chartRef.Perspective);
                _fieldOfView = fieldOfView;
                // Both the chart's availability flag and its own RightAngleAxes setting must be
                // true.
                _rightAngleAxes = chart.RightAngleAxesAvailable && chartRef.RightAngleAxes;
            }
            _contourWidth = shape3D.ContourWidth;
            _lightingDirection = shape3D.PresetLightingDirection;
            _lightingType = shape3D.PresetLighting;
            _presetCamera = shape3D.PresetCamera;
            _cameraPosition = shape3D.CameraPosition;
            _cameraWidth = shape3D.CameraWidth;

            var spread = owner.Spread;
            var depthColor = shape3D.ExtrusionColor;
            var contourColor = shape3D.ContourColor;
            // Colors are read into locals first because GetColor takes them by ref.
            _depthColor = spread.SharedObjects.GetColor(ref depthColor);
            _contourColor = spread.SharedObjects.GetColor(ref contourColor);
        }

        /// <summary>
        /// Copies the 3D view state onto a target that must be a WpfVisualShape3D because of the
        /// cast. Viewport, depth, camera position, camera width and children are not copied here.
        /// Clone gets the first four from the constructor and rebuilds the children itself.
        /// </summary>
        internal override void CopyTo(WpfVisualShape target)
        {
            base.CopyTo(target);
            var dst = (WpfVisualShape3D)target;
            dst._offset = this._offset;
            dst._z = this._z;
            dst._fieldOfView = this._fieldOfView;
            dst._rightAngleAxes = this._rightAngleAxes;
            dst._contourWidth = this._contourWidth;
            dst._lightingDirection = this._lightingDirection;
            dst._lightingType = this._lightingType;
            dst._presetCamera = this._presetCamera;
            dst._depthColor = this._depthColor;
            dst._contourColor = this._contourColor;
        }

        /// <summary>
        /// Creates a shape on the given layer with this viewport and copies state into it. It then
        /// deep-clones each non-null child and attaches the clones through AddChild, so they take
        /// the new shape as parent and inherit its viewport. Bounds is copied last.
        /// </summary>
        internal override WpfVisualShape Clone(ShapesLayer owner)
        {
            var res = new WpfVisualShape3D(owner, Shape, owner.DpiX, _viewport);
            CopyTo(res);
            if (ChildCount > 0)
            {
                for (int i = 0; i < ChildCount; i++)
                {
                    WpfVisualShape c = _children[i];
                    if (c != null)
                    {
                        res.AddChild(c.Clone(owner));
                    }
                }
            }
            // The value comes through this type's Bounds getter, so for a shape that has a parent
            // it is the origin-based rectangle rather than the layer position.
            res.Bounds = Bounds;
            return res;
        }        

        /// <summary>
        /// Clears the base children as well as the shape-children list; ChildCount then reports 0.
        /// </summary>
        internal override void ClearChildren()
        {
            base.ClearChildren();
            _children?.Clear();
        }

        /// <summary>
        /// Indexes the shape-children list, not the Children collection that MeasureOverride fills
        /// with the Viewport3D.
        /// </summary>
        protected override UIElement GetChildAt(int i)
        {
            return _children[i];
        }

        /// <summary>
        /// Null until MeasureOverride has built the scene.
        /// </summary>
        internal Viewport3D Viewport3D
        {
            get
            {
                return _viewport3D;
            }
        }
        public override int ChildCount
        {
            get
            {
                return _children?.Count ?? 0;
            }
        }
        /// <summary>
        /// Returns null when no child was ever added; an out-of-range index on an existing list
        /// still throws.
        /// </summary>
        public override Geo.IVisualShape this[int index]
        {
            get
            {
                if (_children != null)
                    return _children[index];
                return null;
            }
        }

        /// <summary>
        /// Prefers the 3D parent link set by AddChild and falls back to the base parent.
        /// </summary>
        internal override WpfVisualShape VisualShapeParent
        {
            get
            {
                return _parent ?? base.VisualShapeParent;
            }
        }
        /// <summary>
        /// A nested 3D shape reports its size at the origin, because its position is carried in
        /// _offset. For example, base bounds (40,30,100,50) with a parent read as (0,0,100,50). A
        /// top-level shape reports the base bounds, and the setter always writes the base value.
        /// </summary>
        public override Geo.Rectangle Bounds
        {
            get
            {
                if (_parent == null)
                {
                    return base.Bounds;
                }
                return new Geo.Rectangle(new Geo.Point(), base.Bounds.Size);
            }
            set
            {
                base.Bounds = value;
            }
        }

        /// <summary>
        /// A 3D child inherits this viewport, stores its own position as offset and links back to
        /// this shape. Every child is added to the list and must be a WpfVisualShape, or the cast
        /// fails.
        /// </summary>
        public override void AddChild(Geo.IVisualShape child)
        {
            if (child is WpfVisualShape3D child3D)
            {
                child3D._viewport = this._viewport;
                // Read before _parent is set, so the child's Bounds getter still returns its real
                // position rather than the origin.
                child3D._offset = new Point(child.Bounds.X, child.Bounds.Y);
                child3D._parent = this;
            }
            if (_children == null)
                _children = new List<WpfVisualShape>();
            _children.Add((WpfVisualShape)child);
        }      

        /// <summary>
        /// The first call builds the whole 3D scene once; every call returns the stored viewport
        /// size, whatever availableSize is.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // After the first build only the Viewport3D children are re-measured. Children or
            // settings changed after that point are not rebuilt into the scene.
            if (_controlCreated)
            {
                var count = Children.Count;
                for (int i = 0; i < count; i++)
                {
                    if (Children[i] is Viewport3D viewport3D)
                    {
                        viewport3D.Measure(availableSize);
                    }
                }
            }
            else
            {
                // Must run before the meshes are built, because it pushes viewport, offsets,
                // camera, rotation and bitmap mode into the 3D children that Build3DMeshRecursive
                // reads.
                CorrectingViewport(_viewport);

                // Counted here; 3D children are drawn into the shared viewport, and only the other
                // children are added to Children below.
                var childrenCount = this.ChildCount;
                var viewport3D = Build3DViewport();
                Build3DMeshRecursive(viewport3D);
                viewport3D.Measure(availableSize);
                // Added before any 2D child, so it comes first in Children.
                Children.Add(viewport3D);
                // The casts assume Build3DViewport created an orthographic camera for
                // OrthographicFront and a perspective camera otherwise.
                if (_presetCamera == Geo.PresetCamera.OrthographicFront)
                {
                    var orthographicCamera = viewport3D.Camera as OrthographicCamera;
                    orthographicCamera.Width = _cameraWidth;
                    orthographicCamera.Position = new Point3D(_cameraPosition.X, _cameraPosition.Y, _cameraPosition.Z);
                }
                else
                {
                    var perspectiveCamera = viewport3D.Camera as PerspectiveCamera;
                    perspectiveCamera.Position = new Point3D(_cameraPosition.X, _cameraPosition.Y, _cameraPosition.Z);
                    // Looks straight down negative Z whatever the camera's X and Y are; a camera
                    // at Z=5 looks along (0,0,-5).
                    perspectiveCamera.LookDirection = new Vector3D(0, 0, -_cameraPosition.Z);
                }

                // Normally, when chart has many visual components, they will overlap with each other. In the WPF world, the rendering order
                // of visual components will dictate whether overlapping will occur. The visual component which is drawn last will cover
                // other visual components which is drawn earlier. So if we want to appear the front effect of 3D chart, we should
                ReorderGeometries(viewport3D);

                if (childrenCount > 0)
                {
                    for (int i = 0; i < childrenCount; i++)
                    {
                        // 3D children were already rendered into the shared viewport by
                        // Build3DMeshRecursive, so only other visual shapes become UI children.
                        var visualModel3D = this[i] as WpfVisualShape3D;
                        if (visualModel3D == null)
                        {
                            var visualModel2D = this[i] as WpfVisualShape;
                            if (visualModel2D != null)
                            {
                                Children.Add(visualModel2D);
                            }
                        }
                    }
                }
                _controlCreated = true;
                _viewport3D = viewport3D;
            }
            return new Size(_viewport.Width, _viewport.Height);
        }

        /// <summary>
        /// Recursively pushes this shape's view settings into the 3D subtree so every nested shape
        /// renders in one coordinate space. Each child is updated before it recurses. For example,
        /// a parent offset of (10,20) makes a child at (5,5) become (15,25), and that child's
        /// grandchild at (2,0) then becomes (17,25).
        /// </summary>
        private void CorrectingViewport(Size viewport)
        {
            int childrenCount = this.ChildCount;
            for (int i = 0; i < childrenCount; i++)
            {
                var visualModel = this[i];
                var visualShape3D = visualModel as WpfVisualShape3D;
                if (visualShape3D != null)
                {
                    visualShape3D._viewport = viewport;
                    if (!(visualShape3D.Shape is ThreeDGeometryShape))
                    {
                        // Offset is called on the field itself, so the Point struct is changed in
                        // place. Positions of a ThreeDGeometryShape are not shifted.
                        visualShape3D._offset.Offset(_offset.X, _offset.Y);
                    }
                    visualShape3D._rightAngleAxes = _rightAngleAxes;
                    visualShape3D._presetCamera = _presetCamera;
                    visualShape3D._fieldOfView = _fieldOfView;
                    visualShape3D.ThreeDRotation = ThreeDRotation;
                    visualShape3D.RenderAsBitmap = RenderAsBitmap;

                    visualShape3D.CorrectingViewport(viewport);
                }
            }
        }

        /// <summary>
        /// Splits the viewport's model visuals into opaque and translucent ones by the alpha of a
        /// solid diffuse brush. It then clears the viewport and re-adds a fresh lighting visual,
        /// the opaque models and then the translucent ones. Visuals whose content yields no
        /// GeometryModel3D are not re-added; this includes the lighting visual from
        /// Build3DViewport, which is why lighting is set up again here.
        /// </summary>
        private void ReorderGeometries(Viewport3D viewport3D)
        {
            var opaqueModels = new List<ModelVisual3D>();
            var translucentModels = new List<ModelVisual3D>();
            var cameraPositionPoint = ((ProjectionCamera)viewport3D.Camera).Position;
            foreach (ModelVisual3D model in viewport3D.Children)
            {
                GeometryModel3D geometryModel3D;
                var model3D = model.Content as Model3DGroup;
                if (model3D != null)
                {
                    // Only the first model of a group decides its class; an empty group counts as
                    // having no geometry.
                    geometryModel3D = model3D.Children.Count > 0 ? model3D.Children[0] as GeometryModel3D : null;
                }
                else
                {
                    geometryModel3D = model.Content as GeometryModel3D;
                }
                if (geometryModel3D != null)
                {
                    var diffuseMaterial = geometryModel3D.Material as DiffuseMaterial;
                    if (diffuseMaterial != null)
                    {
                        var solidColorBrush = diffuseMaterial.Brush as SolidColorBrush;
                        if (solidColorBrush != null)
                        {
                            // Any alpha below 255 counts as translucent; materials that are not a
                            // solid-color DiffuseMaterial count as opaque.
                            if (solidColorBrush.Color.A < 255)
                            {
                                translucentModels.Add(model);
                                continue;
                            }
                        }
                    }
                    opaqueModels.Add(model);
                }
            }

            viewport3D.Children.Clear();
            SetupLighting(viewport3D, this._lightingType, this._lightingDirection);
            if (opaqueModels.Count > 0)
            {
                foreach (var opaqueModel in opaqueModels)
                {
                    viewport3D.Children.Add(opaqueModel);
                }
            }
            if (translucentModels.Count > 0)
            {
                foreach (var translucentModel in translucentModels)
                {
                    viewport3D.Children.Add(translucentModel);
                }
            }
        }

        /// <summary>
        /// Uses the first child model when the content is a group, then measures to the center of
        /// that model's bounding box.
        /// </summary>
        private double GetDistanceFromCamera(Point3D cameraPosition, ModelVisual3D model)
        {
            GeometryModel3D geometryModel;
            var model3D = model.Content as Model3DGroup;
            if (model3D != null)
            {
                geometryModel = model3D.Children[0] as GeometryModel3D;
            }
            else
            {
                geometryModel = model.Content as GeometryModel3D;
            }
            return GetDistanceFromCamera(cameraPosition, geometryModel);
        }

        /// <summary>
        /// Example: bounds at (0,0,0) with size (2,2,2) have center (1,1,1), so a camera at (1,1,5)
        /// is 4 away.
        /// </summary>
        private double GetDistanceFromCamera(Point3D cameraPosition, GeometryModel3D model)
        {
            var geoRect = model.Bounds;
            var middlePoint = new Point3D(geoRect.X + geoRect.SizeX / 2f, geoRect.Y + geoRect.SizeY / 2f, geoRect.Z + geoRect.SizeZ / 2f);
            return (middlePoint - cameraPosition).Length;
        }

        /// <summary>
        /// Draws nothing itself; the visible content is the Viewport3D and the 2D children.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {

        }
        #region Method

        /// <summary>
        /// Drops the position for every shape and keeps only the size of Bounds.
        /// </summary>
        internal override System.Windows.Rect GetRenderBounds()
        {
            return new System.Windows.Rect(0, 0, Bounds.Width, Bounds.Height);
        }


        /// <summary>
        /// Hit-tests the built Viewport3D at the mouse position and maps a ray hit on a grid-line
        /// or shape visual to its Shape. The result is then walked up to the nearest selectable
        /// ancestor. Hits that resolve to nothing selectable let the test continue; null is
        /// returned when no hit matches.
        /// </summary>
        internal Shape HitTest(object sender, Point mouseposition)
        {
            var hitPoint3d = new System.Windows.Media.Media3D.Point3D(mouseposition.X, mouseposition.Y, 0);
            var hitPointParameters = new PointHitTestParameters(mouseposition);
            Shape hitShape = null;

            VisualTreeHelper.HitTest(_viewport3D, null, (HitTestResult htResult) =>
            {
                var result = htResult as RayHitTestResult;
                if (result != null)
                {
                    var visualModel = result.VisualHit;
                    var gl = visualModel as GridLine3D;
                    if (gl != null)
                    {
                        hitShape = gl.Shape;
                    }
                    else
                    {
                        var sv3D = visualModel as ShapeVisual3D;
                        if (sv3D != null)
                        {
                            hitShape = sv3D.Shape;
                        }
                    }
                    // Climbs the Shape parent chain, so a hit on a non-selectable part selects its
                    // nearest selectable ancestor.
                    while (hitShape != null && !hitShape.Selectable)
                    {
                        hitShape = hitShape.Parent as Shape;
                    }

                    if (hitShape == null)
                        return HitTestResultBehavior.Continue;
                    // Stops at the first hit that resolves to a selectable shape.
                    return HitTestResultBehavior.Stop;
                }
                return HitTestResultBehavior.Continue;

            },
            hitPointParameters);

            return hitShape;
        }

        public HitTestResultBehavior HTResult() => HitTestResultBehavior.Continue;

        /// <summary>
        /// Adds this shape's 3D visuals to the shared viewport, then recurses into 3D children in
        /// order. A ThreeDGeometryShape with positions is drawn as grid lines or as a triangle mesh
        /// with supplied indices. Otherwise the shape's 2D geometries from the base class go
        /// through From2DTo3D. Coordinates are scaled by baseSize.
        /// </summary>
        private void Build3DMeshRecursive(Viewport3D viewport3D)
        {
            var thisShape = this.Shape;
            var threeDGeometryShape = thisShape as ThreeDGeometryShape;
            if (threeDGeometryShape != null && threeDGeometryShape.Geometry3DPositions != null && threeDGeometryShape.Geometry3DPositions.Count > 0)
            {
                // Example: an 800x600 viewport gives a baseSize of 800.
                double baseSize = Math.Max(_viewport.Width, _viewport.Height);
                List<Point3D> trianglePoints;
                if (threeDGeometryShape.IsGridLines)
                {
                    var center = new Point(_viewport.Width / 2, _viewport.Height / 2);
                    // Grid points are centered and fully normalized. With viewport 800x600 and
                    // offset (0,0), point (400,300,80) maps to (0,0,0.1).
                    trianglePoints = threeDGeometryShape.Geometry3DPositions.Select(m => new Point3D((m.X + _offset.X - center.X) / baseSize, (m.Y + _offset.Y - center.Y) / baseSize, m.Z / baseSize)).ToList();
                    var spread = this.ShapesLayer.Spread;
                    var gridLinesPen = ShapesLayer.GetPen(spread, this, this.Stroke);
                    // Without a pen this returns at once, so neither the grid line nor any
                    // children of this shape are built.
                    if (gridLinesPen == null)
                        return;
                    for (int i = 0; i < trianglePoints.Count; i++)
                    {
                        var position = trianglePoints[i];
                        // Grid points are rotated here; the meshes in the other branches are
                        // rotated later, in AppendVisual3DModelToViewport.
                        Chart3DHelper.RotateMeshPosition(ref position, this.ThreeDRotation.X, this.ThreeDRotation.Y, !this._rightAngleAxes);
                        trianglePoints[i] = position;
                    }

                    var lineThickness = gridLinesPen.Thickness;
                    // Under a perspective camera or bitmap rendering, thickness is scaled like the
                    // points, so 2 px over a baseSize of 800 becomes 0.0025. An orthographic front
                    // view without bitmap keeps the pen thickness as is.
                    if (this._presetCamera != Geo.PresetCamera.OrthographicFront || RenderAsBitmap)
                    {
                        lineThickness = lineThickness / baseSize;
                    }

                    var strokeColor = Stroke.Brush.GetColor();
                    Color color;
                    if (strokeColor.IsTransparent())
                    {
                        color = System.Windows.Media.Colors.Transparent;
                    }
                    else
                    {
                        color = spread.SharedObjects.GetColor(strokeColor);
                    }

                    // A fully transparent color gets zero thickness.
                    if (color.A == 0) lineThickness = 0;

                    var viual3D = new GridLine3D(thisShape, trianglePoints, lineThickness, color);
                    viual3D.IsRendering = true;
                    viewport3D.Children.Add(viual3D);
                }
                else
                {
                    // Only Z is normalized in this branch; X and Y stay in viewport pixels,
                    // matching the viewport rect given to WpfPathGeometry3D.
                    trianglePoints = threeDGeometryShape.Geometry3DPositions.Select(m => new Point3D(m.X, m.Y, m.Z / baseSize)).ToList();
                    var wpfPathGeometry3D = new WpfPathGeometry3D(this, true, false, new Rect(new System.Windows.Point(), _viewport));
                    wpfPathGeometry3D.BuildMeshGeometry3D(trianglePoints, threeDGeometryShape.TriangleIndices);
                    AppendVisual3DModelToViewport(viewport3D, thisShape, new List<WpfPathGeometry3D> { wpfPathGeometry3D });
                }
            }
            else if (_geometries != null)
            {
                // Each 2D geometry becomes body meshes, border meshes, or both; nothing is
                // appended when none is produced.
                var ls = From2DTo3D(_geometries, viewport3D);
                if (ls.Count > 0)
                    AppendVisual3DModelToViewport(viewport3D, thisShape, ls);
                if (this.TextElement != null && ls.Count > 0)
                {
                    // The text rectangle starts at the first mesh's bounds corner and is sized
                    // from this shape's Bounds.
                    var rect = ls[0].MeshGeometry3D.Bounds;
                    var lp = rect.Location;
                    this.TextElement.TextRect3D = new Geo.Rectangle(lp.X, lp.Y, lp.X + Bounds.Width, lp.Y + Bounds.Height);
                }
            }

            // Children are built after this shape, so their visuals follow this shape's visuals in
            // the viewport until ReorderGeometries runs.
            if (ChildCount > 0)
            {
                for (int i = 0; i < ChildCount; i++)
                {
                    if (this[i] is WpfVisualShape3D childShape3D)
                    {
                        childShape3D.Build3DMeshRecursive(viewport3D);
                    }
                }
            }
        }

        /// <summary>
        /// Maps each position's X and Y into 0..1 over the bounding box of all positions, ignoring
        /// Z. Example: with X from 10 to 30 and Y from 0 to 40, point (20,10) maps to (0.5,0.25).
        /// </summary>
        private PointCollection CalculateTextureCoordinates(Point3DCollection positions)
        {
            double minX = double.MaxValue;
            double maxX = double.MinValue;
            double minY = double.MaxValue;
            double maxY = double.MinValue;
            foreach (var p in positions)
            {
                if (p.X < minX)
                {
                    minX = p.X;
                }
                if (p.X > maxX)
                {
                    maxX = p.X;
                }
                if (p.Y < minY)
                {
                    minY = p.Y;
                }
                if (p.Y > maxY)
                {
                    maxY = p.Y;
                }
            }

            double widthOffset = maxX - minX;
            double heightOffset = maxY - minY;

            var texture = new PointCollection();
            foreach (var p in positions)
            {
                var newX = (p.X - minX) / widthOffset;
                var newY = (p.Y - minY) / heightOffset;
                texture.Add(new System.Windows.Point(newX, newY));
            }
            return texture;
        }

        /// <summary>
        /// Converts 2D path geometries into extruded meshes: filled paths become bodies, and
        /// stroked paths with a pen also become border rings. Every entry must be a WpfPathGeometry
        /// holding a PathGeometry. Body and border meshes are returned in that order for each
        /// geometry.
        /// </summary>
        private List<WpfPathGeometry3D> From2DTo3D(List<IGeometry> geometries, Viewport3D viewport3D)
        {
            var width = viewport3D.Width;
            var height = viewport3D.Height;

            var wpfPathGeometry3Ds = new List<WpfPathGeometry3D>();

            var spread = this.ShapesLayer.Spread;
            var pen = ShapesLayer.GetPen(spread, this, this.Stroke);
            var baseSize = Math.Max(_viewport.Width, _viewport.Height);

            // With UseXAsZ, a figure's X becomes depth (Z = X / baseSize, X = 0), and bodies and
            // borders get zero extrusion.
            var suf = this.Shape.UseXAsZ;
            for (int i = 0; i < geometries.Count; i++)
            {
                var wpfGeometry = geometries[i] as WpfPathGeometry;
                var pathGeometry = wpfGeometry.GetGeometry() as PathGeometry;
                // Flattening turns curves into line segments, which GetPointsOfAFigure needs
                // because it reads only line and polyline segments.
                pathGeometry = pathGeometry.GetFlattenedPathGeometry();
                
                // Create body Viewport3D
                if (wpfGeometry.FillMode != GeometryFillMode.None)
                {
                    // Check if it is a hollow path such as "donut".
                    if (IsHollowPath(pathGeometry) == true)
                    {
                        var totalPathPoints = new List<Point3D>();
                        // All figures of a hollow path, outer and inner, go into one point list at
                        // (_z + 0.1) / baseSize, with depth _depth - 0.2. X stays X here even when
                        // UseXAsZ is set.
                        totalPathPoints.AddRange(GetPointsOfAFigure(pathGeometry.Figures[0], (_z + 0.1) / baseSize, false, baseSize));
                        for (int j = 1; j < pathGeometry.Figures.Count; j++)
                        {
                            var thisPathPoints = GetPointsOfAFigure(pathGeometry.Figures[j], (_z + 0.1) / baseSize, false, baseSize);
                            totalPathPoints.AddRange(thisPathPoints);
                        }
                        var wpfPathGeometry3D = new WpfPathGeometry3D(this, true, false, new Rect(new System.Windows.Point(), _viewport));
                        wpfPathGeometry3D.BuildMeshGeometry3D(totalPathPoints, null, _depth - 0.2);
                        wpfPathGeometry3Ds.Add(wpfPathGeometry3D);
                    }
                    else
                    {
                        foreach (var pathFigure in pathGeometry.Figures)
                        {
                            // With a border, the body starts 0.1 further in Z and its depth
                            // shrinks by 0.2, so _depth 10 becomes 9.8. Without a border the body
                            // uses _z and the full depth.
                            var borderWidth = wpfGeometry.Stroke && pen != null ? 0.1 : 0d;
                            var thisZ = (this._z + borderWidth) / baseSize;
                            var pathPoints = GetPointsOfAFigure(pathFigure, thisZ, suf, baseSize);

                            // Figures with two points or fewer enclose no area and are skipped.
                            if (pathPoints.Count > 2)
                            {
                                var depth = suf ? 0f : this._depth - borderWidth * 2;
                                var wpfPathGeometry3D = new WpfPathGeometry3D(this, true, false, new Rect(new System.Windows.Point(), _viewport));
                                wpfPathGeometry3D.BuildMeshGeometry3D(pathPoints, null, depth);
                                wpfPathGeometry3Ds.Add(wpfPathGeometry3D);
                            }
                        }
                    }
                }

                // Create border Viewport3D.
                if (wpfGeometry.Stroke && pen != null)
                {
                    // Borders sit at the unshifted front Z.
                    var thisZ = this._z / baseSize;
                    foreach (var pathFigure in pathGeometry.Figures)
                    {
                        var outerPoints = new List<Point3D>();
                        var innerPoints = new List<Point3D>();

                        var pathPoints = GetPointsOfAFigure(pathFigure, thisZ, false, baseSize);
                        // Each vertex's outer and inner corners come from the widened segments
                        // before and after it; closed figures wrap around at both ends.
                        for (int j = 0; j < pathPoints.Count; j++)
                        {
                            var point = pathPoints[j];
                            var nextPoint = GetNextPoint(pathPoints, j, pathFigure.IsClosed);
                            var previousPoint = GetPreviousPoint(pathPoints, j, pathFigure.IsClosed);

                            // If a closed figure is too small, same points will appear.
                            // To join widening figures, same points will cause troubles, need to ignore them.
                            if (pathFigure.IsClosed == true)
                            {
                                if (previousPoint.HasValue == true && previousPoint.Value == point) continue;
                                if (nextPoint.HasValue == true && nextPoint.Value == point) continue;
                            }

                            // A copy of the pen with miter joins and flat caps widens one segment
                            // into a rectangle, whose corners GetWidenPoints reads by index.
                            var cloned = pen.Clone();
                            cloned.LineJoin = System.Windows.Media.PenLineJoin.Miter;
                            cloned.StartLineCap = System.Windows.Media.PenLineCap.Flat;
                            cloned.EndLineCap = System.Windows.Media.PenLineCap.Flat;

                            Point3D outerPoint;
                            Point3D innerPoint;
                            this.GetWidenPoints(previousPoint, point, nextPoint, cloned, thisZ, suf, baseSize, out outerPoint, out innerPoint);
                            outerPoints.Add(outerPoint);
                            innerPoints.Add(innerPoint);
                            previousPoint = point;
                        }
                        // The outer and inner rings form the border mesh, extruded to the full
                        // depth, or to zero with UseXAsZ.
                        var square = new WpfPathGeometry3D(this, false, true, new Rect(new System.Windows.Point(), _viewport));
                        var borderDepth = suf ? 0 : _depth;
                        square.BuildMeshGeometry3D(outerPoints, innerPoints, borderDepth);
                        wpfPathGeometry3Ds.Add(square);
                    }
                }
            }
            return wpfPathGeometry3Ds;
        }

        /// <summary>
        /// Assumes the helper's viewport has a ModelVisual3D with Model3DGroup content as its first
        /// child and adds the lights there. ReorderGeometries later drops this visual and adds a
        /// new lighting visual.
        /// </summary>
        private Viewport3D Build3DViewport()
        {
            var result = Chart3DHelper.BuildViewport3D(_viewport.Width, _viewport.Height, _fieldOfView, this._presetCamera);
            var modelVisual = result.Children[0] as ModelVisual3D;
            var model3DGroup = modelVisual.Content as Model3DGroup;

            SetupLighting(model3DGroup, this._lightingType, this._lightingDirection);
            return result;
        }

        /// <summary>
        /// Returns null for index 0 of an open figure. On a closed figure it scans back from the
        /// last point past copies of the first, so A,B,C,A at index 0 gives C. If every point is
        /// equal, it returns the point itself.
        /// </summary>
        private Point3D? GetPreviousPoint(List<Point3D> pathPoints, int index, bool closedPath)
        {
            if (index == 0)
            {
                if (closedPath == false)
                {
                    return null;
                }
                else
                {
                    var count = pathPoints.Count - 1;
                    while (pathPoints[count] == pathPoints[index] && count != index)
                    {
                        count--;
                    }
                    return pathPoints[count];
                }
            }
            return pathPoints[index - 1];
        }

        /// <summary>
        /// Returns null for the last index of an open figure. On a closed figure it scans forward
        /// from the first point past copies of the last, so A,B,C,A at index 3 gives B.
        /// </summary>
        private Point3D? GetNextPoint(List<Point3D> pathPoints, int index, bool closedPath)
        {
            var count = pathPoints.Count;
            if (index == count - 1)
            {
                if (closedPath == false)
                {
                    return null;
                }
                else
                {
                    var newIndex = 0;
                    while (pathPoints[newIndex] == pathPoints[index] && newIndex != index)
                    {
                        newIndex++;
                    }
                    return pathPoints[newIndex];
                }
            }
            return pathPoints[index + 1];
        }

        // Check one figure is a hollow figure, I mean the polygon with a inner space, such as donut chart or doughnut chart.
        private bool IsHollowPath(PathGeometry pathGeometry)
        {
            // Tests each later figure against the fill of the first figure. Any result other than
            // Empty or NotCalculated, overlap as well as containment, counts as hollow. A path
            // with a single figure is never hollow.
            var figuresCount = pathGeometry.Figures.Count;
            if (figuresCount > 1)
            {
                var pathGeometry1 = new PathGeometry(new PathFigure[] { pathGeometry.Figures[0] });
                for (int i = 1; i < figuresCount; i++)
                {
                    var pathGeometry2 = new PathGeometry(new PathFigure[] { pathGeometry.Figures[i] });
                    var detailIntersection = pathGeometry1.FillContainsWithDetail(pathGeometry2);
                    if (detailIntersection != IntersectionDetail.Empty && detailIntersection != IntersectionDetail.NotCalculated)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the outer and inner border corners at endPoint. With both neighbours, it widens
        /// the incoming and outgoing segments and intersects their matching edges. With only a
        /// previous point both corners collapse onto endPoint at z. With only a next point they
        /// come from the start corners of the widened outgoing segment.
        /// </summary>
        private void GetWidenPoints(Point3D? startPoint, Point3D endPoint, Point3D? nextPoint, Pen pen,
            double z, bool useXAsZ, double basedSize, out Point3D outerPoint, out Point3D innerPoint)
        {
            outerPoint = innerPoint = endPoint;
            if (startPoint.HasValue == true)
            {
                var lineGeometry = CreateLineGeometry(startPoint.Value, endPoint);
                lineGeometry = lineGeometry.GetWidenedPathGeometry(pen);
                var polyLineSegment = lineGeometry.Figures[0].Segments[0] as PolyLineSegment;
                var point1 = new Geo.Point(polyLineSegment.Points[0].X, polyLineSegment.Points[0].Y);
                var point2 = new Geo.Point(polyLineSegment.Points[1].X, polyLineSegment.Points[1].Y);
                var point3 = new Geo.Point(polyLineSegment.Points[2].X, polyLineSegment.Points[2].Y);
                var point4 = new Geo.Point(polyLineSegment.Points[3].X, polyLineSegment.Points[3].Y);
                if (nextPoint.HasValue == true)
                {
                    var lineGeometry2 = CreateLineGeometry(endPoint, nextPoint.Value);
                    lineGeometry2 = lineGeometry2.GetWidenedPathGeometry(pen);
                    polyLineSegment = lineGeometry2.Figures[0].Segments[0] as PolyLineSegment;
                    var point5 = new Geo.Point(polyLineSegment.Points[0].X, polyLineSegment.Points[0].Y);
                    var point6 = new Geo.Point(polyLineSegment.Points[1].X, polyLineSegment.Points[1].Y);
                    var point7 = new Geo.Point(polyLineSegment.Points[2].X, polyLineSegment.Points[2].Y);
                    var point8 = new Geo.Point(polyLineSegment.Points[3].X, polyLineSegment.Points[3].Y);
                    var result1 = Geo.GeometryHelper.IntersectionVector(point1, point2, point5, point6);
                    var result2 = Geo.GeometryHelper.IntersectionVector(point3, point4, point7, point8);
                    // Both intersections must be numbers; otherwise both corners stay at endPoint
                    // as set at the top.
                    if (!double.IsNaN(result1.X) && !double.IsNaN(result2.X))
                    {
                        outerPoint = new Point3D(result1.X, result1.Y, z);
                        innerPoint = new Point3D(result2.X, result2.Y, z);
                    }
                }
                else
                {
                    outerPoint = new Point3D(endPoint.X, endPoint.Y, z);
                    innerPoint = new Point3D(endPoint.X, endPoint.Y, z);
                }
            }
            else if (nextPoint.HasValue == true)
            {
                var lineGeometry = CreateLineGeometry(endPoint, nextPoint.Value);
                lineGeometry = lineGeometry.GetWidenedPathGeometry(pen);
                var polyLineSegment = lineGeometry.Figures[0].Segments[0] as PolyLineSegment;
                var point1 = new Geo.Point(polyLineSegment.Points[0].X, polyLineSegment.Points[0].Y);
                var point2 = new Geo.Point(polyLineSegment.Points[1].X, polyLineSegment.Points[1].Y);
                var point3 = new Geo.Point(polyLineSegment.Points[2].X, polyLineSegment.Points[2].Y);
                var point4 = new Geo.Point(polyLineSegment.Points[3].X, polyLineSegment.Points[3].Y);
                outerPoint = new Point3D(point1.X, point1.Y, z);
                innerPoint = new Point3D(point4.X, point4.Y, z);
            }
            else
            {
                outerPoint = new Point3D(endPoint.X, endPoint.Y, z);
                innerPoint = new Point3D(endPoint.X, endPoint.Y, z);
            }

            // Reset Z-axis to X-axis.
            if (useXAsZ == true)
            {
                // Example: X 400 with basedSize 800 gives Z 0.5 and X 0.
                outerPoint.Z = outerPoint.X / basedSize;
                outerPoint.X = 0;
                innerPoint.Z = innerPoint.X / basedSize;
                innerPoint.X = 0;
            }
        }

        /// <summary>
        /// Puts every model from the given meshes into one ShapeVisual3D tied to the shape, so
        /// HitTest resolves a hit on any part to that shape. Each model's geometry, expected to be
        /// a MeshGeometry3D, is rotated by ThreeDRotation before it is added.
        /// </summary>
        private void AppendVisual3DModelToViewport(Viewport3D viewport3D, Shape shape, List<WpfPathGeometry3D> wpfPathGeometry3Ds)
        {
            var visual = new ShapeVisual3D(shape);
            var group = new Model3DGroup();
            foreach (var wpfPathGeometry3D in wpfPathGeometry3Ds)
            {
                var models = wpfPathGeometry3D.GetGeometryModel3Ds(_depth, 0, _depthColor, _contourColor);
                foreach (var model in models)
                {
                    MeshGeometry3D mg3d = model.Geometry as MeshGeometry3D;
                    Chart3DHelper.RotateMeshGeometry(mg3d, this.ThreeDRotation.X, this.ThreeDRotation.Y, !this._rightAngleAxes);
                    group.Children.Add(model);
                }
            }
            visual.Content = group;
            viewport3D.Children.Add(visual);
        }

        /// <summary>
        /// Adds a new visual holding a light group to the viewport; ReorderGeometries calls this
        /// right after clearing so that lights come first.
        /// </summary>
        private void SetupLighting(Viewport3D viewport3D, LightRigType lightRigType, LightRigDirection lightRigDirection)
        {
            var modelVisual3D = new ModelVisual3D();
            var model3DGroup = new Model3DGroup();
            modelVisual3D.Content = model3DGroup;
            viewport3D.Children.Add(modelVisual3D);
            SetupLighting(model3DGroup, lightRigType, lightRigDirection);
        }

        /// <summary>
        /// ThreePoint and Balanced add three fixed directional lights. TwoPoint adds white front
        /// and back lights plus two gray diagonal lights, each rotated by ThreeDRotation like the
        /// meshes. Chilly adds gray ambient light and one white light along (0,1,0.5) for TopLeft
        /// or (0,0,1) otherwise. Any other rig adds no light.
        /// </summary>
        private void SetupLighting(Model3DGroup model3DGroup, LightRigType lightRigType, LightRigDirection lightRigDirection)
        {
            DirectionalLight directionalLight;
            DirectionalLight directionalLight2;
            DirectionalLight directionalLight3;
            switch (lightRigType)
            {
                case LightRigType.ThreePoint:
                    directionalLight = new DirectionalLight(Colors.White, new Vector3D(0, -0.5, 1));
                    directionalLight2 = new DirectionalLight(Colors.White, new Vector3D(1, 0, 0));
                    directionalLight3 = new DirectionalLight(Colors.White, new Vector3D(0, 0.5, -1));
                    model3DGroup.Children.Add(directionalLight);
                    model3DGroup.Children.Add(directionalLight2);
                    model3DGroup.Children.Add(directionalLight3);
                    break;
                case LightRigType.Balanced:
                    directionalLight = new DirectionalLight(Colors.White, new Vector3D(0, 0, 1));
                    directionalLight2 = new DirectionalLight(Colors.LightGray, new Vector3D(-1, 0.5, 0.5));
                    directionalLight3 = new DirectionalLight(Colors.LightGray, new Vector3D(0.5, 1, 0.5));
                    model3DGroup.Children.Add(directionalLight);
                    model3DGroup.Children.Add(directionalLight2);
                    model3DGroup.Children.Add(directionalLight3);
                    break;
                case LightRigType.TwoPoint:
                    // Front and behind.
                    var point00z1 = new Point3D(0, 0, 1);
                    Chart3DHelper.RotateMeshPosition(ref point00z1, this.ThreeDRotation.X, this.ThreeDRotation.Y, !this._rightAngleAxes);
                    directionalLight = new DirectionalLight(Colors.White, new Vector3D(point00z1.X, point00z1.Y, point00z1.Z));
                    model3DGroup.Children.Add(directionalLight);
                    var point00zn1 = new Point3D(0, 0, -1);
                    Chart3DHelper.RotateMeshPosition(ref point00zn1, this.ThreeDRotation.X, this.ThreeDRotation.Y, !this._rightAngleAxes);
                    directionalLight = new DirectionalLight(Colors.White, new Vector3D(point00zn1.X, point00zn1.Y, point00zn1.Z));
                    model3DGroup.Children.Add(directionalLight);

                    // LeftTop and RightBottom
                    var point5nn5z0 = new Point3D(-0.5, 0.5, 0);
                    Chart3DHelper.RotateMeshPosition(ref point5nn5z0, this.ThreeDRotation.X, this.ThreeDRotation.Y, !this._rightAngleAxes);
                    directionalLight2 = new DirectionalLight(Colors.Gray, new Vector3D(point5nn5z0.X, point5nn5z0.Y, point5nn5z0.Z));
                    model3DGroup.Children.Add(directionalLight2);
                    var point55nz0 = new Point3D(0.5, -0.5, 0);
                    Chart3DHelper.RotateMeshPosition(ref point55nz0, this.ThreeDRotation.X, this.ThreeDRotation.Y, !this._rightAngleAxes);
                    directionalLight2 = new DirectionalLight(Colors.Gray, new Vector3D(point55nz0.X, point55nz0.Y, point55nz0.Z));
                    model3DGroup.Children.Add(directionalLight2);
                    break;
                case LightRigType.Chilly:
                    var ambientLight = new AmbientLight(Colors.Gray);
                    var vector3D = new Vector3D(0, 0, 1);
                    if (lightRigDirection == LightRigDirection.TopLeft)
                    {
                        vector3D = new Vector3D(0, 1, 0.5);
                    }
                    directionalLight = new DirectionalLight(Colors.White, vector3D);
                    model3DGroup.Children.Add(ambientLight);
                    model3DGroup.Children.Add(directionalLight);
                    break;
            }
        }

        // Creat 2D path to Point3D collection.
        private List<Point3D> GetPointsOfAFigure(PathFigure figure, double z, bool useXAsZ, double baseSize)
        {
            // Starts with the figure's start point, then appends each LineSegment point and every
            // PolyLineSegment point; other segment types are skipped, so callers flatten first.
            var path = new List<Point3D>();

            // The start point keeps its X and the given z even in UseXAsZ mode.
            path.Add(new Point3D(figure.StartPoint.X, figure.StartPoint.Y, z));
            var count = figure.Segments.Count;

            if (useXAsZ == true)
            {
                for (int i = 0; i < count; i++)
                {
                    var d = figure.Segments[i];
                    var polyLineSegment = d as PolyLineSegment;
                    if (polyLineSegment != null)
                    {
                        var pointsCount = polyLineSegment.Points.Count;
                        for (int j = 0; j < pointsCount; j++)
                        {
                            // UseXAsZ moves X into Z as X / baseSize and sets X to 0, so (400,120)
                            // with baseSize 800 becomes (0,120,0.5); z is not used for these
                            // points.
                            path.Add(new Point3D(0, polyLineSegment.Points[j].Y, polyLineSegment.Points[j].X / baseSize));
                        }
                    }
                    else
                    {
                        var lineSegment = d as LineSegment;
                        if (lineSegment != null)
                        {
                            path.Add(new Point3D(0, lineSegment.Point.Y, lineSegment.Point.X / baseSize));
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    var d = figure.Segments[i];
                    var polyLineSegment = d as PolyLineSegment;
                    if (polyLineSegment != null)
                    {
                        var pointsCount = polyLineSegment.Points.Count;
                        for (int j = 0; j < pointsCount; j++)
                        {
                            path.Add(new Point3D(polyLineSegment.Points[j].X, polyLineSegment.Points[j].Y, z));
                        }
                    }
                    else
                    {
                        var lineSegment = d as LineSegment;
                        if (lineSegment != null)
                        {
                            path.Add(new Point3D(lineSegment.Point.X, lineSegment.Point.Y, z));
                        }
                    }
                }
            }

            return path;
        }

        /// <summary>
        /// Builds a one-segment stroked path from the X and Y of two points, dropping Z, for
        /// GetWidenPoints to widen.
        /// </summary>
        private PathGeometry CreateLineGeometry(Point3D startPoint, Point3D endPoint)
        {
            var result = new PathGeometry();
            var pathFigure = new PathFigure();
            pathFigure.StartPoint = new System.Windows.Point(startPoint.X, startPoint.Y);
            var lineSegment = new LineSegment(new System.Windows.Point(endPoint.X, endPoint.Y), true);
            pathFigure.Segments.Add(lineSegment);
            result.Figures.Add(pathFigure);
            return result;
        }
        #endregion
    }
}
