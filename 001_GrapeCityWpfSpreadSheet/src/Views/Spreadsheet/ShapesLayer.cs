using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GrapeCity.Drawing;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Drawing;
using GrapeCity.Wpf.SpreadSheet.UI;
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

        // The object a press on it is dragging, where the press was and how far it has gone.
        private DrawingObject _moving;
        private Point _pressPoint;
        private Vector _moveOffset;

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

        /// <summary>
        /// The zoom alone: the layer draws in WPF units, which already include the display's
        /// scale, as the cells are laid out at the zoom alone.
        /// </summary>
        public double ZoomScaleIncludeDpi()
        {
            return ZoomScale;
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
                foreach (WpfVisualShape child in visual.GetSelectedChild())
                {
                    child.Shape.Selected = false;
                }
            }
            Select(null);
            ShowAdorner(false);
        }

        /// <summary>
        /// Makes the object (its topmost group) the only selected one of the sheet, or none for
        /// null; a change is shown in every pane and told through the control's ShapeChanged.
        /// </summary>
        internal void Select(DrawingObject drawingObject)
        {
            Worksheet sheet = Viewport.GetMajorWorksheet();
            WorksheetDrawing drawing = sheet?.Drawing;
            if (drawing == null)
            {
                return;
            }
            DrawingObject[] before = drawing.GetProcessingDrawingObjects();
            if (WpfWorksheetDrawing.Select(drawing, drawingObject))
            {
                DrawingObject changed = drawingObject != null ? drawingObject.Root : before[0];
                Spread.WpfUIManager_ShapeChanged(new ShapeEventArgs(changed, ShapeChangeType.Select));
                // The cell selection is hidden while a drawing object is selected.
                Spread.InvalidateSelections(false);
            }
        }

        /// <summary>
        /// Moves or sizes a drawing object (sheet units) through the command manager, so it can be undone.
        /// </summary>
        internal void SetBounds(DrawingObject drawingObject, double left, double top, double width, double height)
        {
            Workbook workbook = Workbook;
            workbook.WorkbookSet.CommandManager.Execute(new ShapeBoundsCommand(drawingObject, left, top, width, height), workbook);
        }

        /// <summary>
        /// The shape or chart a press landed on, from its visual or its adorner's outline; null for
        /// anything else, the adorner's handles included.
        /// </summary>
        private DrawingObject FindPressedShape(DependencyObject element)
        {
            DrawingObject pressed = null;
            while (element is Visual && element != this)
            {
                if (element is BaseAdornerElement && !(element is BoundaryAdorner))
                {
                    return null;
                }
                if (element is WpfVisualShape visual)
                {
                    pressed = visual.Shape;
                }
                else if (element is ShapeAdorner adorner)
                {
                    pressed = adorner.GcShape;
                }
                element = VisualTreeHelper.GetParent(element);
            }
            return element == this ? pressed : null;
        }

        /// <summary>
        /// A press on a shape or chart, or on its outline, selects it alone and shows its adorners;
        /// dragging it on moves it once it has gone MIN_SIZE_PROCESS pixels.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DrawingObject pressed = e.Handled || IsShapeTextEditing ? null : FindPressedShape(e.OriginalSource as DependencyObject);
            if (pressed == null)
            {
                return;
            }
            pressed = pressed.Root;
            Select(pressed);
            Spread.Focus();
            _pressPoint = GetPointOnViewport(e, false);
            _moveOffset = new Vector();
            if (pressed.CanMove != Moving.None)
            {
                _moving = pressed;
                CaptureMouse();
            }
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (_moving == null)
            {
                return;
            }
            Vector offset = GetPointOnViewport(e, false) - _pressPoint;
            if (!IsProcessing && Math.Abs(offset.X) < BaseAdornerElement.MIN_SIZE_PROCESS && Math.Abs(offset.Y) < BaseAdornerElement.MIN_SIZE_PROCESS)
            {
                return;
            }
            IsProcessing = true;
            _moveOffset = offset;
            InvalidateVisual();
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            DrawingObject moving = _moving;
            if (moving == null)
            {
                return;
            }
            bool moved = IsProcessing;
            _moving = null;
            IsProcessing = false;
            ReleaseMouseCapture();
            InvalidateVisual();
            if (moved)
            {
                double zoom = ZoomScale > 0 ? ZoomScale : 1;
                SetBounds(moving, moving.Left + _moveOffset.X / zoom, moving.Top + _moveOffset.Y / zoom, moving.Width, moving.Height);
            }
            e.Handled = true;
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            if (_moving != null)
            {
                _moving = null;
                IsProcessing = false;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// While an object is dragged, a dashed outline shows where it goes.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            if (_moving != null && IsProcessing)
            {
                Rect rect = GetShapeRect(_moving, true);
                rect.Offset(_moveOffset);
                dc.DrawRectangle(null, new Pen(System.Windows.Media.Brushes.Gray, 1) { DashStyle = DashStyles.Dash }, rect);
            }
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
        /// Shapes place themselves from their bounds inside the layer; an adorner sits at its
        /// shape's bounds.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double x = -Viewport.OffsetX;
            double y = -Viewport.OffsetY;
            foreach (UIElement child in Children)
            {
                if (child is ShapeAdorner adorner)
                {
                    Rect bounds = ((IRect)adorner).Bounds;
                    bounds.Offset(x, y);
                    child.Arrange(bounds);
                    continue;
                }
                child.Arrange(new Rect(x, y, Math.Max(finalSize.Width - x, 0), Math.Max(finalSize.Height - y, 0)));
            }
            return finalSize;
        }
    }
}
