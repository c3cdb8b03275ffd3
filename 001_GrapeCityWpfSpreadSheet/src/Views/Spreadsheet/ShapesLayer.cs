using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GrapeCity.Drawing;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Drawing;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Shapes;
using Brush = System.Windows.Media.Brush;
using Pen = System.Windows.Media.Pen;
using Point = System.Windows.Point;
using Rectangle = GrapeCity.Drawing.Rectangle;
using Size = System.Windows.Size;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// The shapes and charts of the sheet in one viewport: a visual per drawing object, drawn by the
    /// engine through this layer as its drawing surface, and the adorners of the selected ones.
    /// Handles share the mouse state kept here.
    /// </summary>
    internal sealed class ShapesLayer : UILayer, IDrawingContext
    {
        internal readonly List<WpfVisualShape> _shapes = new List<WpfVisualShape>();
        private readonly List<ShapeAdorner> _adorners = new List<ShapeAdorner>();

        internal double _lastMouseX;
        internal double _lastMouseY;
        internal bool _overcamePrecision;

        public ShapesLayer(Viewport viewport) : base(viewport)
        {
        }

        /// <summary>
        /// Whether a shape is being moved or resized.
        /// </summary>
        internal bool IsProcessing { get; set; }

        /// <summary>
        /// Whether the text of a shape is being edited.
        /// </summary>
        internal bool IsShapeTextEditing { get; set; }

        internal Workbook Workbook => Spread.WorkbookInternal;

        internal double DpiX => Spread.DpiX;

        #region IDrawingContext

        IWorkbook IDrawingContext.Workbook => Spread.WorkbookInternal;

        public double ZoomScale => Spread.LayoutData.Zoom;

        double IDrawingContext.DpiX => Spread.DpiX;

        public double ZoomScaleIncludeDpi()
        {
            return ZoomScale * Spread.DpiX / 96d;
        }

        public Rectangle MeasureVisualShape(IVisualShape visualShape)
        {
            Rect rect = visualShape is WpfVisualShape wpfShape ? wpfShape.MeasureGeometryDrawing() : Rect.Empty;
            return rect.IsEmpty ? Rectangle.Empty : new Rectangle(rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        IVisualShape IDrawingContext.CreateVisualShape(GrapeCity.Spreadsheet.Drawing.Shape shape)
        {
            return new WpfVisualShape(this, shape, Spread.DpiX);
        }

        #endregion

        #region drawing

        public override void Draw(PaintingContext context, int row, int column, int row2, int column2, Size availableSize)
        {
            if (_shapes.Count != 0)
            {
                return;
            }
            Worksheet sheet = Viewport.GetMajorWorksheet();
            WorksheetDrawing drawing = sheet?.Drawing;
            if (drawing == null)
            {
                return;
            }
            for (int i = 0; i < drawing.Count; i++)
            {
                if (drawing[i] is Shape shape && ((IShapeBase)shape).ParentGroup == null)
                {
                    var visual = new WpfVisualShape(this, shape, Spread.DpiX);
                    _shapes.Add(visual);
                    Children.Add(visual);
                    visual.Refresh();
                }
            }
            ShowAdorner(false);
        }

        public override void Clear(int row, int column, int row2, int column2)
        {
            // Shapes do not belong to cells; they are rebuilt by Refresh.
        }

        internal override void Refresh()
        {
            _shapes.Clear();
            _adorners.Clear();
            Children.Clear();
            base.Refresh();
        }

        /// <summary>
        /// Places the shapes after a scroll; they keep their visuals.
        /// </summary>
        public override void Scroll(PaintingContext context, int oldIndex, int oldIndex2, int newIndex, int newIndex2, bool isHorizontal, double offset = 0)
        {
            InvalidateArrange();
        }

        /// <summary>
        /// The visual that shows a shape, searching inside groups too.
        /// </summary>
        internal WpfVisualShape FindWpfVisualShape(IShape shape)
        {
            foreach (WpfVisualShape visual in _shapes)
            {
                if (ReferenceEquals(visual.Shape, shape))
                {
                    return visual;
                }
                WpfVisualShape child = shape is Shape s ? visual.FindChild(s) : null;
                if (child != null)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// Where a drawing object lies on the sheet (layout pixels); with client, in this
        /// viewport's coordinates instead.
        /// </summary>
        internal Rect GetShapeRect(DrawingObject drawingObject, bool client)
        {
            // The drawing measures the object already zoomed.
            Rectangle r = Viewport.GetMajorWorksheet().Drawing.GetDisplayRectangle(this, drawingObject);
            var rect = new Rect(r.Left, r.Top, Math.Max(0, r.Width), Math.Max(0, r.Height));
            if (client)
            {
                rect.Offset(-Viewport.OffsetX, -Viewport.OffsetY);
            }
            return rect;
        }

        /// <summary>
        /// The mouse position in this viewport; with absolute, in sheet layout pixels.
        /// </summary>
        internal Point GetPointOnViewport(MouseEventArgs e, bool absolute)
        {
            Point point = e.GetPosition(Viewport);
            if (absolute)
            {
                point.Offset(Viewport.OffsetX, Viewport.OffsetY);
            }
            return point;
        }

        /// <summary>
        /// Puts an adorner on every selected shape, replacing the ones shown before (none while
        /// the control shows no selection, as in print); withFocus moves the keyboard focus to
        /// the control.
        /// </summary>
        internal void ShowAdorner(bool withFocus)
        {
            foreach (ShapeAdorner adorner in _adorners)
            {
                Children.Remove(adorner);
            }
            _adorners.Clear();
            foreach (WpfVisualShape visual in _shapes)
            {
                if (Spread.IsDisplaySelection && (visual.Shape.Selected || visual.ContainsSelectedChild()))
                {
                    var adorner = new ShapeAdorner(this, visual, true);
                    _adorners.Add(adorner);
                    Children.Add(adorner);
                }
            }
            if (withFocus && _adorners.Count != 0)
            {
                Spread.Focus();
            }
            InvalidateArrange();
        }

        /// <summary>
        /// Unselects every shape of the sheet.
        /// </summary>
        internal void DeselectAll()
        {
            foreach (WpfVisualShape visual in _shapes)
            {
                visual.Shape.Selected = false;
                foreach (WpfVisualShape child in visual.GetSelectedChild())
                {
                    child.Shape.Selected = false;
                }
            }
            ShowAdorner(false);
        }

        /// <summary>
        /// Drops the pictures kept of shapes whose text is being edited.
        /// </summary>
        internal void ClearPreviewShapes()
        {
            foreach (WpfVisualShape visual in _shapes)
            {
                if (visual.PreviewShape != null)
                {
                    visual.PreviewShape = null;
                    visual.Invalidate();
                }
            }
        }

        /// <summary>
        /// Escape unselects the shapes.
        /// </summary>
        internal void ProcessPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape && !IsProcessing)
            {
                DeselectAll();
                e.Handled = true;
            }
        }

        internal void ProcessPreviewKeyUp(KeyEventArgs e)
        {
        }

        #endregion

        #region brushes

        /// <summary>
        /// The WPF brush of a shape fill; null for no fill.
        /// </summary>
        internal static Brush GetBrush(BelnoRex spread, WpfVisualShape visualShape, GrapeCity.Drawing.Brush fill)
        {
            if (fill == null || ReferenceEquals(fill, GrapeCity.Drawing.Brush.Empty))
            {
                return null;
            }
            uint argb = fill.Argb;
            var brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb));
            brush.Freeze();
            return brush;
        }

        /// <summary>The WPF brushes of a combined fill, bottom layer first.</summary>
        internal static Brush[] GetBrush(BelnoRex spread, WpfVisualShape visualShape, GrapeCity.Drawing.CombinedBrush fill)
        {
            var brushes = new Brush[fill.Brushes.Count];
            for (int i = 0; i < brushes.Length; i++)
            {
                brushes[i] = GetBrush(spread, visualShape, fill.Brushes[i]);
            }
            return brushes;
        }

        /// <summary>
        /// The brush a geometry of a shape is filled with: the shape's brush, none, or the brush
        /// darkened slightly (a fifth towards black), as for the shaded parts of a shape.
        /// </summary>
        internal static Brush GetBrush(Brush brush, GeometryFillMode fillMode)
        {
            switch (fillMode)
            {
                case GeometryFillMode.NoFill:
                    return null;
                case GeometryFillMode.Darkenslinghtly:
                    if (brush is SolidColorBrush solid)
                    {
                        System.Windows.Media.Color c = solid.Color;
                        var darker = new SolidColorBrush(System.Windows.Media.Color.FromArgb(c.A, (byte)(c.R * 0.8), (byte)(c.G * 0.8), (byte)(c.B * 0.8)));
                        darker.Freeze();
                        return darker;
                    }
                    return brush;
                default:
                    return brush;
            }
        }

        /// <summary>
        /// The WPF pen of a shape outline; null for no outline.
        /// </summary>
        internal static Pen GetPen(BelnoRex spread, WpfVisualShape visualShape, GrapeCity.Drawing.Pen stroke)
        {
            if (stroke == null || stroke.Width <= 0)
            {
                return null;
            }
            Brush brush = GetBrush(spread, visualShape, stroke.Brush);
            if (brush == null)
            {
                return null;
            }
            var pen = new Pen(brush, stroke.Width);
            pen.Freeze();
            return pen;
        }

        #endregion

        protected override Size MeasureOverride(Size availableSize)
        {
            Size size = new Size(
                double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);
            foreach (UIElement child in Children)
            {
                child.Measure(size);
            }
            return size;
        }

        /// <summary>
        /// Shapes and adorners place themselves from their bounds inside the layer.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double x = -Viewport.OffsetX;
            double y = -Viewport.OffsetY;
            foreach (UIElement child in Children)
            {
                child.Arrange(new Rect(x, y, Math.Max(finalSize.Width - x, 0), Math.Max(finalSize.Height - y, 0)));
            }
            return finalSize;
        }
    }
}
