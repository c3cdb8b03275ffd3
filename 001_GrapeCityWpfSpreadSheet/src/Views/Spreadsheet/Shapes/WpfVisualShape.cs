/*
 * Shows one spreadsheet drawing shape as a WPF panel. The drawing engine fills it through the
 * IVisualShape members with geometries, a drawn picture, a text element and nested child visuals
 * for grouped shapes, and OnRender paints the picture first and then the geometries. Refresh works
 * out Bounds from the owning ShapesLayer, reapplies the flip and rotation transforms, has the
 * model shape redraw itself, and puts the resulting visual at this visual's index in the layer's
 * Children and _shapes lists. Invalidate only sets a flag, and the next measure pass runs Refresh
 * once. Selection lookup, search, transform reapplication and reset all walk the nested child
 * visuals recursively. WpfTextGeometry wraps a prebuilt geometry so OnRender can draw it like the
 * other geometries.
 */
using GrapeCity.Drawing;
using GrapeCity.Spreadsheet.Drawing;
using GrapeCity.Wpf.SpreadSheet.UI;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Brush = GrapeCity.Drawing.Brush;
using Color = System.Windows.Media.Color;
using DrawingContext = System.Windows.Media.DrawingContext;
using Geometry = System.Windows.Media.Geometry;
using Pen = System.Windows.Media.Pen;
using Rect = System.Windows.Rect;
using Rectangle = GrapeCity.Drawing.Rectangle;
using Shape = GrapeCity.Spreadsheet.Drawing.Shape;
using Size = System.Windows.Size;
using Panel = System.Windows.Controls.Panel;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Shapes
{
    [System.Diagnostics.DebuggerDisplay("Visual Shape: {Shape}")]
    internal class WpfVisualShape : Panel, GrapeCity.Drawing.IVisualShape, IDisposable
    {
        /// <summary>
        /// Layer that supplies the spread, the workbook and shape rectangles to Refresh, OnRender
        /// and GetRenderBounds; it is fixed at construction, so Clone makes a new visual in order
        /// to move it to another layer.
        /// </summary>
        private readonly ShapesLayer _owner;
        /// <summary>
        /// Resolution given at construction; IsCompatible compares it with the drawing surface's
        /// horizontal DPI.
        /// </summary>
        private double _dpi;

        /// <summary>
        /// Refresh copies this onto the replacement visual, so it survives a redraw.
        /// </summary>
        internal FrameworkElement PreviewShape { get; set; }
        public bool AntiAlias { get; set; } = true;
        public bool DpiAwareness { get; set; } = true;
        /// <summary>
        /// Null until the first AddGeometry call; OnRender draws the entries in list order, so
        /// later geometries paint over earlier ones.
        /// </summary>
        internal List<IGeometry> _geometries;
        /// <summary>
        /// Set by DrawText; CopyTo passes the same instance to the copy instead of making a new
        /// one.
        /// </summary>
        private ShapeTextElement _textElement;
        // The picture the engine drew for the shape (a chart's), shown over Bounds.
        private System.Windows.Media.Drawing _picture;

        /// <summary>
        /// Only stores its arguments; the visual is not added to a parent and gets no transform
        /// until ApplyTransform, Clone or Refresh runs.
        /// </summary>
        internal WpfVisualShape(ShapesLayer owner, GrapeCity.Spreadsheet.Drawing.Shape shape, double dpi)
        {
            _owner = owner;
            Shape = shape;
            _dpi = dpi;
        }

        /// <summary>
        /// Copies appearance state only. The geometry list is new, but it holds the same geometry
        /// objects, and children are left for Clone to copy. RenderTransform is not copied, so the
        /// caller has to reapply transforms, as Clone does.
        /// </summary>
        internal virtual void CopyTo(WpfVisualShape target)
        {
            target.Bounds  = this.Bounds;
            target.Fill    = this.Fill;
            target.Stroke  = this.Stroke;
            target.Effects = this.Effects;
            target.AntiAlias = this.AntiAlias;
            target.DpiAwareness = this.DpiAwareness;
            target.ThreeDRotation = this.ThreeDRotation;
            target._textElement = this._textElement;
            target._picture = this._picture;
            target.ClipToBounds = this.ClipToBounds;
            if (_geometries != null)
            {
                target._geometries = new List<IGeometry>(_geometries);
            }
        }

        /// <summary>
        /// Builds the copy for another layer. Shape children are cloned recursively with the new
        /// owner, other children are copied only if they implement ICloneable, and all other
        /// children are dropped. The last step rebuilds the render transforms across the whole
        /// copied tree, because CopyTo does not copy them.
        /// </summary>
        internal virtual WpfVisualShape Clone(ShapesLayer owner)
        {
            var shape = new WpfVisualShape(owner, this.Shape, _dpi);
            CopyTo(shape);
            
            if (ChildCount > 0)
            {
                for (int i = 0; i < ChildCount; i++)
                {
                    if (this.Children[i] is WpfVisualShape child)
                    {
                        shape.AddChild(child.Clone(owner));
                    }
                    else if (this.Children[i] is ICloneable ce) 
                    {
                        shape.Children.Add((UIElement)ce.Clone());
                    }
                }
            }
            shape.ApplyTransformPrivate(this.Shape, this.Bounds, true);
            return shape;
        }

        internal ShapeTextElement TextElement
        {
            get { return _textElement; }
        }

        internal GrapeCity.Spreadsheet.Drawing.Shape Shape { get; set; }

        internal ShapesLayer ShapesLayer
        {
            get { return _owner; }
        }

        /// <summary>
        /// Returns null for children that are not visual shapes, such as the text element that
        /// DrawText adds, so callers test the result with a type check.
        /// </summary>
        public virtual GrapeCity.Drawing.IVisualShape this[int index]
        {
            get { return this.Children[index] as GrapeCity.Drawing.IVisualShape; }
        }

        public GrapeCity.Drawing.Effects.Effect[] Effects { get; set; }

        public virtual int ChildCount => this.Children.Count;

        internal System.Windows.Media.Media3D.Point3D ThreeDRotation { get; set; }

        public virtual Rectangle Bounds { get; set; }

        public Brush Fill { get; set; }

        public GrapeCity.Drawing.Pen Stroke { get; set; }

        /// <summary>
        /// 我们不使用TextElement.而是直接绘制在后面。
        /// </summary>
        public GrapeCity.Drawing.IVisualShape TextVisualElement { get { return null; } set { } }

        public bool IsSupportedText()
        {
            return true;
        }

        GrapeCity.Drawing.IVisualShape GrapeCity.Drawing.IVisualShape.Parent
        {
            get { return this.VisualShapeParent; }
        }

        internal bool IsGroup()
        {
            return Shape is GroupShape;
        }

        /// <summary>
        /// Null for a top-level shape, whose visual parent is the layer and not another shape
        /// visual.
        /// </summary>
        internal virtual WpfVisualShape VisualShapeParent
        {
            get { return this.VisualParent as WpfVisualShape; }
        }

        internal bool RenderAsBitmap { get; set; }

        /// <summary>
        /// Only the first selected shape child decides the result. If that child shows selection,
        /// the answer is true; otherwise the answer comes from recursing into it. A group that is
        /// selected itself but hides its own selection is looked through in this way.
        /// </summary>
        internal bool ContainsSelectedChild()
        {
            int count = this.ChildCount;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    if (GetChildAt(i) is WpfVisualShape shape && shape.Shape.Selected)
                    {
                        if (shape.Shape.ShowSelection)
                        {
                            return true;
                        }
                        return shape.ContainsSelectedChild();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Override point for subclasses whose drawn children differ from the Children collection;
        /// ContainsSelectedChild goes through it, while the indexer reads Children directly.
        /// </summary>
        protected virtual UIElement GetChildAt(int i)
        {
            return this.Children[i];
        }


        /// <summary>
        /// Searches depth-first, checking each child before its descendants, and compares model
        /// shapes by reference. It returns null when no visual in the subtree belongs to the shape.
        /// </summary>
        internal WpfVisualShape FindChild(Shape shape)
        {
            for (int i = 0; i < this.ChildCount; i++)
            {
                if (this[i] is WpfVisualShape child)
                {
                    if (child.Shape == shape)
                    {
                        return child;
                    }
                    WpfVisualShape result = child.FindChild(shape);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces each selected child that contains a visibly selected descendant with the
        /// descendants found by recursion. Example: group G is selected and its child A is selected
        /// and shows selection, so calling this on G's parent returns [A] instead of [G]. A child
        /// that is not selected is skipped together with its subtree.
        /// </summary>
        internal List<WpfVisualShape> GetSelectedChild()
        {
            List<WpfVisualShape> s = new List<WpfVisualShape>();
            int count = this.ChildCount;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    WpfVisualShape shape = this[i] as WpfVisualShape;
                    if (shape != null && shape.Shape.Selected)
                    {
                        if (shape.ContainsSelectedChild())
                        {
                            var ss = shape.GetSelectedChild();
                            if (ss.Count > 0)
                            {
                                s.AddRange(ss);
                            }
                        }
                        else
                        {
                            s.Add(shape);
                        }
                    }
                }
            }

            return s;
        }

        public virtual void AddChild(GrapeCity.Drawing.IVisualShape child)
        {
            // The cast throws InvalidCastException for any other IVisualShape implementation.
            WpfVisualShape shape = (WpfVisualShape)child;
            this.Children.Add(shape);
        }

        /// <summary>
        /// The picture must come from a WpfDrawingVisual; InvalidateVisual makes OnRender draw it
        /// offset to the Bounds origin.
        /// </summary>
        public void AddPicture(IDrawingVisual picture)
        {
            _picture = ((GrapeCity.Wpf.SpreadSheet.Shapes.WpfDrawingVisual)picture).Picture;
            InvalidateVisual();
        }

        public virtual void AddGeometry(IGeometry geometry)
        {
            if (_geometries is null)
                _geometries = new List<IGeometry>();
            _geometries.Add(geometry);
        }

        /// <summary>
        /// Rebuilds the 2D transform for this visual alone, without its children, then stores the
        /// model's 3D rotation angles for use elsewhere.
        /// </summary>
        public void ApplyTransform(GrapeCity.Spreadsheet.Drawing.IShape shape, Rectangle rect)
        {
            ApplyTransformPrivate(shape, rect, false);

            ThreeDRotation = new System.Windows.Media.Media3D.Point3D(shape.ThreeD.RotationX,
                                                                      shape.ThreeD.RotationY,
                                                                      shape.ThreeD.RotationZ);
        }

        private void ApplyTransformPrivate(GrapeCity.Spreadsheet.Drawing.IShape shape, Rectangle rect, bool includedChildren)
        {
            System.Windows.Media.Transform t = this.GetTransform();
            // A null result from GetTransform clears any earlier transform, so an unflipped,
            // unrotated shape renders untransformed.
            this.RenderTransform = t;

            // Makes flips and rotation pivot on the panel's centre, so a flipped shape mirrors in
            // place instead of around its top-left corner.
            this.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);

            if (includedChildren)
            {
                if (ChildCount > 0)
                {
                    for (int i = 0; i < ChildCount; i++)
                    {
                        if (this[i] is WpfVisualShape child)
                        {
                            child.ApplyTransformPrivate(child.Shape, child.Bounds, includedChildren);
                        }
                    }
                }
            }
        }

        internal System.Windows.Media.Transform GetTransform()
        {
            return GetTransform(Shape, Bounds);
        }

        /// <summary>
        /// Returns null when there is no net flip and no rotation. Otherwise it returns a mirror
        /// matrix, a rotation, or both in a TransformGroup with the flip first. Only the direct
        /// parent is taken into account, and the cast requires the shape to be a DrawingObject.
        /// </summary>
        internal static System.Windows.Media.Transform GetTransform(Shape s, Rectangle bounds)
        {
            System.Windows.Media.Transform t = null;

            bool flipH = s.HorizontalFlip;
            bool flipV = s.VerticalFlip;
            double rotation = s.Rotation;

            Shape pg = ((DrawingObject)s).Parent as Shape;
            if (pg != null)
            {
                // A flip on both child and parent cancels out: true XOR true gives no flip.
                flipH ^= pg.HorizontalFlip;
                flipV ^= pg.VerticalFlip;

                // 输入参数形状旋转 >> X轴上的反射  >> Y轴上的反射 >> 组合变换矩阵  
                // 目标旋度 r= s.rot - pg.rot
                // 就Excel而言。翻转后的旋转不反转。但是PPT正向反制旋转
                // 这里假设Excel方向
                rotation -= pg.Rotation;
                // Example: child rotation 30 and parent rotation 10 give 20. If the parent is
                // flipped on exactly one axis the sign is reversed, giving -20. A parent flipped
                // on both axes keeps 20.
                if ((pg.HorizontalFlip ^ pg.VerticalFlip))
                {
                    rotation = -rotation;
                }
            }

            if (flipH || flipV)
            {
                double xoffset = flipH ? -1 : 1;
                double yoffset = flipV ? -1 : 1;
                // Scales by -1 on each flipped axis; with the centre origin set above, this
                // mirrors within the panel's bounds.
                t = new System.Windows.Media.MatrixTransform(xoffset, 0, 0, yoffset, 0, 0);
            }

            if (rotation != 0d)
            {
                if (t != null)
                {
                    System.Windows.Media.TransformGroup group = new System.Windows.Media.TransformGroup();
                    group.Children.Add(t);
                    System.Windows.Media.RotateTransform rotate =
                      new System.Windows.Media.RotateTransform(rotation);
                    // 旋转初始化
                    group.Children.Add(rotate);

                    t = group;
                }
                else
                {
                    t = new System.Windows.Media.RotateTransform(rotation);
                }
            }

            return t;
        }

        /// <summary>
        /// Composes the existing transform first and then the mirror steps; it returns an empty
        /// group, not null, when nothing applies. The vertical branch mirrors, shifts and then
        /// turns 180 degrees about the centre, which nets out to x mapping to Width minus x.
        /// Example with Width 100 and Height 40: the point (10,5) goes to (10,-5), then (10,35),
        /// then (90,5).
        /// </summary>
        internal static System.Windows.Media.Transform GetTextTransform(bool flipV, bool flipH, System.Windows.Rect shapeRect, System.Windows.Media.Transform currentTransform)
        {
            System.Windows.Media.TransformGroup transform = new System.Windows.Media.TransformGroup();
            if (currentTransform != null)
            {
                transform.Children.Add(currentTransform);
            }
            if (flipH)
            {
                transform.Children.Add(new System.Windows.Media.ScaleTransform(-1, 1));
                // Mirroring about x = 0 moves content to negative x; shifting by the width brings
                // it back into 0..Width.
                transform.Children.Add(new System.Windows.Media.TranslateTransform(shapeRect.Width, 0));
            }
            if (flipV)
            {
                transform.Children.Add(new System.Windows.Media.ScaleTransform(1, -1));
                transform.Children.Add(new System.Windows.Media.TranslateTransform(0, shapeRect.Height));
                transform.Children.Add(new System.Windows.Media.RotateTransform(180, shapeRect.Width / 2, shapeRect.Height / 2));
            }
            return transform;
        }

        /// <summary>
        /// Override point that lets subclasses supply another geometry type to CreateGeometry.
        /// </summary>
        private protected virtual IGeometry CreateGeometryInstance()
        {
            return new WpfPathGeometry();
        }

        /// <summary>
        /// With add set to false, the geometry is returned but never stored, so OnRender never
        /// draws it.
        /// </summary>
        public IGeometry CreateGeometry(bool add = true)
        {
            IGeometry geom = CreateGeometryInstance();
            if (add)
                AddGeometry(geom);
            return geom;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The result depends only on the model shape's brush, so a shape with no visible fill
        /// reports no hit.
        /// </summary>
        public bool HitTest(double x, double y, Shape shape, Rectangle shapeRect)
        {
            if (shape.Brush != null && shape.Brush.Visible)
            {
                return true;
            }
            return false;
        }

        public bool IsCompatible(IDrawingContext drawingSurface)
        {
            // Exact comparison: any difference from the surface's horizontal DPI makes this false.
            return _dpi == drawingSurface.DpiX;
        }

        /// <summary>
        /// Clears nested visuals and geometries, then unlinks the model shape from this visual. The
        /// picture and text element fields are left as they are.
        /// </summary>
        public void Reset()
        {
            ClearChildren();
            if (_geometries != null)
            {
                _geometries.Clear();
            }
            ((DrawingObject)Shape).VisualElement = null;
        }

        /// <summary>
        /// Each shape child is reset recursively and unlinked from its model before the collection
        /// is emptied; other children, such as the text element, are only removed.
        /// </summary>
        internal virtual void ClearChildren()
        {
            var count = this.ChildCount;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    if (this[i] is WpfVisualShape child)
                    {
                        child.Reset();
                        ((DrawingObject)child.Shape).VisualElement = null;
                    }
                }
                this.Children.Clear();
            }
        }

        public void TextOut(IDrawingContext drawingContext, string text, bool cjk, Rectangle textRect, TextFormat format,
            bool wordWrap, TextAlign textAlign,
            GrapeCity.Spreadsheet.Drawing.VerticalAnchor verticalAnchor, GrapeCity.Spreadsheet.Drawing.TextOrientation textOrientation,
            TextOverflowType horizontalOverflow, TextOverflowType verticalOverflow,
            GrapeCity.Spreadsheet.Workbook workbook)
        {
        }

        /// <summary>
        /// Keeps alpha and weights the channels with the Rec. 709 luma factors. Example: pure red
        /// (255,0,0) gives 54.213, which rounds to gray 54.
        /// </summary>
        private Color ConvertColorToGrayscale(Color c)
        {
            byte gray = (byte)Math.Round((double)c.R * 0.2126 + (double)c.G * 0.7152 + (double)c.B * 0.0722,
                MidpointRounding.AwayFromZero);
            return Color.FromArgb(c.A, gray, gray, gray);
        }

        /// <summary>
        /// Returns Bounds only; unlike GetRenderBounds, it does not widen the result for strokes or
        /// geometry extents.
        /// </summary>
        internal Rect MeasureGeometryDrawing(bool measurePathOnly = false)
        {
            return new Rect(this.Bounds.X, this.Bounds.Y, this.Bounds.Width, this.Bounds.Height);
        }

        /// <summary>
        /// Set by Invalidate and cleared in MeasureOverride, so any number of Invalidate calls
        /// before a layout pass lead to one Refresh.
        /// </summary>
        private bool _repaintRequired;

        protected override Size MeasureOverride(Size availableSize)
        {
            // Refresh runs before children are measured because it can recompute Bounds and
            // replace this visual in its layer.
            if (_repaintRequired)
            {
                this.Refresh();
                _repaintRequired = false;
            }

            if (this.ChildCount > 0)
            {
                for (int i = 0; i < this.ChildCount; i++)
                {
                    UIElement child = this.Children[i];
                    // Hosted elements that are neither nested shapes nor the text element are
                    // stretched to the size the layer offers.
                    if (!(child is WpfVisualShape) && !(child is ShapeTextElement))
                    {
                        if (child is System.Windows.FrameworkElement fe)
                        {
                            fe.Width = availableSize.Width;
                            fe.Height = availableSize.Height;
                        }
                    }
                    child.Measure(availableSize);
                }
            }

            // The base implementation reports zero, so the panel's size comes from how the layer
            // arranges it, not from its children.
            return base.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // A zero width with a positive height, and positive model width, is raised to one
            // device pixel in device-independent units, which keeps thin shapes such as straight
            // lines visible. Example: at 150% scaling M11 is 1.5, giving about 0.667. The height
            // case is checked only when the width is non-zero.
            if (finalSize.Width == 0)
            {
                if (finalSize.Height > 0)
                {
                    if (Bounds.Width > 0)
                    {
                        PresentationSource presentationSource = PresentationSource.FromVisual(this);
                        finalSize.Width = presentationSource != null ? 1 / presentationSource.CompositionTarget.TransformToDevice.M11 : 1;
                    }
                }
            }
            else if (finalSize.Height == 0)
            {

                if (Bounds.Height > 0)
                {
                    PresentationSource presentationSource = PresentationSource.FromVisual(this);
                    finalSize.Height = presentationSource != null ? 1 / presentationSource.CompositionTarget.TransformToDevice.M22 : 1;
                }
            }
            var children = Children;
            var count = children.Count;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    var c = children[i];
                    if (c is WpfVisualShape wvs)
                    {
                        // Child bounds are already relative to this panel, because Refresh offsets
                        // each nested shape by its parent group's rectangle.
                        wvs.Arrange(SpreadsheetHelper.ToWpfRect(wvs.Bounds));
                    }
                    else if (c is ShapeTextElement stElement)
                    {
                        stElement.Arrange(SpreadsheetHelper.ToWpfRect(stElement.TextRect));
                    }
                    else
                    {
                        // Children other than shapes and text are placed at the origin with the
                        // size they measured, which MeasureOverride set to the available size.
                        c.Arrange(new System.Windows.Rect(new System.Windows.Point(), c.DesiredSize));
                    }
                }
            }

            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// 给查找合适的填充色来绘制文本。
        /// </summary>
        protected internal Brush PaintedFill
        {
            get
            {
                WpfVisualShape shape = this;
                Brush fill = this.Fill;
                for (; shape != null && fill == Brush.Group; shape = shape.VisualShapeParent, fill = shape?.Fill)
                {
                }
                return fill;
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            var renderSize = this.RenderSize;
            // The check requires both dimensions to be near zero, so a straight line with zero
            // width but some height is still drawn.
            if (renderSize.Width <= 0.0000001 && renderSize.Height <= 0.0000001)
            {
                return;
            }

            if (_picture != null)
            {
                // The picture is drawn first, offset to the Bounds origin, so geometries paint on
                // top of it.
                dc.PushTransform(new TranslateTransform(Bounds.X, Bounds.Y));
                dc.DrawDrawing(_picture);
                dc.Pop();
            }

            if (_geometries != null)
            {
                BelnoRex spread = _owner.Spread;
                List<IGeometry> geometries = _geometries;
                int count = geometries.Count;
                Brush fill = this.PaintedFill;
                Pen pen = ShapesLayer.GetPen(spread,this, this.Stroke);
                double strokeWidth = pen == null ? 0 : pen.Thickness;
                // A transparent brush still counts for WPF hit testing, so this pen, 4 units wider
                // than the stroke, gives outlined geometries a 2-unit margin on each side for
                // clicks. Example: a 1-unit stroke gets a 5-unit band.
                Pen strokeWidthPen = new Pen(new SolidColorBrush(Colors.Transparent), strokeWidth + 4 );
                CombinedBrush combinated = fill as CombinedBrush;
                if (combinated != null)
                {
                    // All brushes except the last are painted as fill layers under the outline;
                    // the last one is painted with the pen. Example: three brushes give brushCount
                    // 2, so brushes[0] and brushes[1] go underneath and brushes[2] goes on top.
                    System.Windows.Media.Brush[] brushes = ShapesLayer.GetBrush(spread,this, combinated);

                    int brushCount = brushes.Length - 1;
                    for (int i = 0; i < count; i++)
                    {
                        IGeometry geom = geometries[i];
                        IWpfGeometry g = geom as IWpfGeometry;
                        if (g != null)
                        {
                            Geometry gm = g.GetGeometry();
                            // here not paint background for Darkenslinghtly fill mode.
                            if (geom.FillMode != GrapeCity.Spreadsheet.Drawing.GeometryFillMode.Darkenslinghtly)
                            {
                                for (int j = 0; j < brushCount; j++)
                                {
                                    dc.DrawGeometry(ShapesLayer.GetBrush(brushes[j], geom.FillMode), null, gm);
                                }
                            }
                            // The wide transparent band goes on before the visible fill and
                            // stroke, so it never covers them.
                            if (geom.Stroke&& strokeWidth>0)
                            {
                                dc.DrawGeometry(null, strokeWidthPen,gm);
                            }
                            dc.DrawGeometry(ShapesLayer.GetBrush(brushes[brushCount], geom.FillMode),
                                             geom.Stroke ? pen : null, gm);
                            g.DrawLineCap(dc, Stroke, pen);
                        }
                    }
                }
                else
                {
                    // The shape's fill is converted once for all geometries; each geometry then
                    // adapts it to its own fill mode.
                    System.Windows.Media.Brush gzFillBrush = ShapesLayer.GetBrush(spread,this, fill);
                    for (int i = 0; i < count; i++)
                    {
                        IGeometry geom = geometries[i];
                        IWpfGeometry g = geom as IWpfGeometry;
                        if (g != null)
                        {
                            Geometry gm = g.GetGeometry();
                            if (geom.Stroke && strokeWidth > 0)
                            {
                                dc.DrawGeometry(null, strokeWidthPen, gm);
                            }
                            System.Windows.Media.Brush brush = ShapesLayer.GetBrush(gzFillBrush, geom.FillMode);
                            bool drawDefault = true;
                            // Solid outlines use the plain pen. Other line styles on path
                            // geometries are split by GetLineCompound into separate strokes, each
                            // with a width factor.
                            if (geom.Stroke && Stroke !=null && Stroke.Style != LineStyle.Solid)
                            {
                                if (gm is System.Windows.Media.PathGeometry)
                                {
                                    drawDefault = false;
                                    double[] strokeWidthScales;
                                    Geometry[] lines = g.GetLineCompound(Stroke, out strokeWidthScales);
                                    if (lines != null && lines.Length > 0)
                                    {
                                        for (int j = 0; j < lines.Length; j++)
                                        {
                                            // Each compound stroke scales its own cloned pen by
                                            // its factor. Example: a 3-unit pen with factors 0.3
                                            // and 0.3 draws two strokes 0.9 units wide.
                                            Pen p = pen.Clone();//Used to make a new copy to avoid modifying the original Pen.
                                            p.Thickness = p.Thickness * strokeWidthScales[j];
                                            dc.DrawGeometry(brush,p, lines[j]);
                                        }
                                    }
                                }
                            }
                            if (drawDefault)
                            {
                                dc.DrawGeometry(brush, geom.Stroke ? pen : null, gm);
                            }
                            // Line caps are added only for stroked geometries that have a resolved
                            // pen.
                            if (geom.Stroke && pen != null) 
                                g.DrawLineCap(dc, Stroke, pen);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts from Bounds and adds each path geometry's stroke-aware extent, so arrowheads and
        /// thick pens that reach past the shape are included; other geometry types add nothing.
        /// </summary>
        internal virtual Rect GetRenderBounds()
        {
            Rect bounds = SpreadsheetHelper.ToWpfRect(Bounds);

            BelnoRex spread = _owner.Spread;
            Pen pen = ShapesLayer.GetPen(spread, this, this.Stroke);
            var geometries = _geometries;
            if (geometries != null)
            {
                int count = geometries.Count;
                for (int i = 0; i < count; i++)
                {
                    if (geometries[i] is WpfPathGeometry geom)
                    {
                        bounds.Union(geom.GetRenderBounds(this.Stroke, pen));
                    }
                }
            }

            return bounds;
        }

        protected override void OnQueryCursor(QueryCursorEventArgs e)
        {
            DoQueryCursor(e);
        }

        /// <summary>
        /// Marks the event handled in every case. Precedence: Ctrl held shows the Duplicate cursor;
        /// otherwise a shape with an assigned action shows a hand; otherwise a movable shape shows
        /// HandGesture and any other shape shows Default. A negative cursor type leaves e.Cursor
        /// unset.
        /// </summary>
        internal void DoQueryCursor(QueryCursorEventArgs e)
        {
            e.Handled = true;
            SpreadCursorType cursorType;
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
                cursorType = SpreadCursorType.Duplicate;
            else
            {
                if (Shape != null && Shape.IsAssignedAction())
                {
                    e.Cursor = System.Windows.Input.Cursors.Hand;
                    return;
                }
                cursorType = Shape.CanMove != GrapeCity.Spreadsheet.Drawing.Moving.NoMove
                    ? SpreadCursorType.HandGesture : SpreadCursorType.Default;
            }

            if ((int)cursorType >= 0)
                e.Cursor = SpreadCursors.GetCursor(cursorType);
        }

        /// <summary>
        /// 我们可以在绘制重绘大量形状时关闭整体布局的绘制。因为 Invalidate 只会在 DrawShape 时调用。
        /// 现在在Factory中设置了ContainerLayout = false，如果以后需要再打开。
        /// </summary>
        internal void Invalidate()
        {
            // Only the first call between layout passes schedules a measure; later calls find the
            // flag already set and do nothing.
            if (!_repaintRequired)
            {
                _repaintRequired = true;
                this.InvalidateMeasure();
            }
        }

        internal virtual void Refresh()
        {
            // Layer coordinates; a nested shape is moved into its parent group's coordinates next.
            // Example: a parent at (100,50) and a child at (130,70) leave the child at (30,20).
            Rect rect = _owner.GetShapeRect(Shape, false);
            if (((DrawingObject)Shape).Parent != null)
            {
                Rect parentRect = _owner.GetShapeRect(((DrawingObject)Shape).Parent, false);
                rect.Offset(-parentRect.X, -parentRect.Y);
            }

            // 尤其是 flipv 或者 fliph , 最后会重置转换矩阵.
            Bounds = new Rectangle(rect.X, rect.Y, rect.Right, rect.Bottom);

            ApplyTransformPrivate(Shape, Bounds, true);

            // The model shape redraws itself into a visual, which may be this instance or a new
            // one that must take this one's place.
            var shape = Shape.DrawShape(_owner.Workbook, _owner, Bounds.Size);
            var shape2 = (WpfVisualShape)shape;

            // getting parent control
            DependencyObject parentShapesLayer = this.Parent;
            // Only top-level visuals sit directly in a ShapesLayer, so for a grouped shape the
            // layer is found through the visual of the group's root shape.
            if (((GrapeCity.Spreadsheet.Drawing.IShapeBase)this.Shape).ParentGroup != null)
            {
                WpfVisualShape rootShape = _owner.FindWpfVisualShape(this.Shape.Root);
                if (rootShape != null)
                {
                    // 形状组内部的形状应该修改到整个图形组被替换.
                    parentShapesLayer = rootShape.Parent;
                }
            }

            if (parentShapesLayer is ShapesLayer parent)
            {
                if (shape2 != this && shape2 != null)
                {
                    var vp = parent.Viewport;
                    // The replacement takes the same index in both Children and _shapes, which
                    // keeps the z-order and the two lists aligned.
                    var index = parent.Children.IndexOf(this);

                    parent.Children.RemoveAt(index);


                    int pIndex = parent._shapes.IndexOf(this);
                    parent._shapes.RemoveAt(pIndex);

                    if (shape2 != null)
                    {
                        //如果不是初始化的自己view下添加的形状，需要复制形状所在的view上显示。
                        if (shape2.Parent is ShapesLayer shapeParent)
                        {
                            var vp2 = shapeParent.Viewport;
                            // A WPF element can have only one visual parent, so a visual that
                            // already belongs to another pane's layer is cloned into this layer
                            // instead of being moved.
                            if (vp.PaneColumn != vp2.PaneColumn || vp.PaneRow != vp2.PaneRow)
                            {
                                shape2 = shape2.Clone(parent);
                            }
                        }

                        parent.Children.Insert(index, shape2);
                        parent._shapes.Insert(pIndex, shape2);

                        // 保持之前的图像，以便进行动态文本编辑填充背景色
                        if (this.PreviewShape != null)
                        {
                            shape2.PreviewShape = this.PreviewShape;
                        }
                        shape2.Bounds = this.Bounds;
                    }
                }
                // For a selected shape, the layer's adorner is shown again after the redraw.
                if (Shape.Selected)
                {
                    parent.ShowAdorner(false);
                }
            }
        }

        public virtual bool DrawText(IDrawingContext drawingContext, TextDocument txDoc, Rectangle textRect)
        {
            WpfWorkbook context = (WpfWorkbook)drawingContext.Workbook; 
            BelnoRex spread = context.Spread;
            TextBodyProperties txBodyProperties = txDoc.BodyProperties;
            if (txBodyProperties != null)
            {
                // Each inset moves one edge inward and stops at the opposite edge. Example: a
                // rectangle from 0 to 100 with a left inset of 8 gets a left edge of 8; an inset
                // of 150 stops at 100.
                textRect.Left = Math.Min(textRect.X + txBodyProperties.InsetLeft, textRect.Right);
                textRect.Right = Math.Max(textRect.Right - txBodyProperties.InsetRight, textRect.X);
                textRect.Top = Math.Min(textRect.Y + txBodyProperties.InsetTop, textRect.Bottom);
                textRect.Bottom = Math.Max(textRect.Bottom - txBodyProperties.InsetBottom, textRect.Y);
            }

            _textElement = ShapeTextElement.Create(spread, txDoc, Shape, textRect, drawingContext.ZoomScale);

            // A 3D visual still keeps the created text element in _textElement, but it is not
            // added as a child here.
            if (_textElement != null && !(this is WpfVisualShape3D))
            {
                Children.Add(_textElement);
            }

            return true;
        }

        /// <summary>
        /// Returns a snapshot copy. The result is null if no geometry was ever added, and an empty
        /// array after Reset.
        /// </summary>
        public IGeometry[] GetGeometries()
        {
            if (_geometries != null)
            {
                return _geometries.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Forwards to WPF's own ClipToBounds, so clipping follows the interface setting.
        /// </summary>
        bool GrapeCity.Drawing.IVisualShape.ClipToBounds {
            get {
                return this.ClipToBounds;
            }
            set {
                this.ClipToBounds = value;
            }
        }
    }

   /// <summary>
    /// TextGeometry.
    /// </summary>
    internal sealed partial class WpfTextGeometry : IWpfGeometry
    {
        private Geometry _geometry;

        /// <summary>
        /// Wraps a geometry built elsewhere; GetGeometry returns this same instance on every call,
        /// so all callers share it.
        /// </summary>
        public WpfTextGeometry(Geometry geometry, System.Windows.Media.Brush brush, Pen pen)
        {
            _geometry = geometry;
            this.Brush = brush;
            this.Pen = pen;
        }

        /// <summary>
        /// Starts at the enum's default. OnRender uses it to choose the brush and, in the
        /// combined-brush case, to skip the fill layers.
        /// </summary>
        public GrapeCity.Spreadsheet.Drawing.GeometryFillMode FillMode
        {
            get;
            set;
        }

        /// <summary>
        /// False by default, so OnRender fills this geometry without an outline unless it is set.
        /// </summary>
        public bool Stroke
        {
            get;
            set;
        }

        internal System.Windows.Media.Brush Brush { get; private set; }

        internal Pen Pen { get; private set; }

        public Geometry GetGeometry()
        {
            return _geometry;
        }

        /// <summary>
        /// Empty body: text geometries get no line caps when OnRender runs its cap step.
        /// </summary>
        public void DrawLineCap(System.Windows.Media.DrawingContext dc, GrapeCity.Drawing.Pen gcPen, System.Windows.Media.Pen pen)
        {
        }
    }
   
}
