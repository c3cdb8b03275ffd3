/*
 * Builds and manages the selection handles of one shape. On construction it fills its children
 * with a boundary frame, resize anchors, a rotate handle, adjust handles and connection sites. It
 * also adds a nested ShapeAdorner for each selected child inside a group. Each child is measured
 * and arranged at its own IRect.Bounds. Show and Hide set the handles' Visible flags, recursing
 * into nested adorners. Invalidate, UpdateResizeCursor and UpdateAdjustmentPoints refresh the
 * handles after the shape changes. If nothing was built because the shape hid its selection,
 * ArrangeOverride and Show try again.
 */
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Shapes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using System.Windows.Input;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Size = System.Windows.Size;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    [DebuggerDisplay("Selection {VisualShape}")]
    internal class ShapeAdorner : Panel, IRect
    {
        /// <summary>
        /// Same 8-pixel margin the boundary frame adds around groups, so a nested group adorner's
        /// area covers its drawn frame.
        /// </summary>
        internal const int GROUP_SELECTION_INFLATE = 8;

        /// <summary>
        /// Nested adorners for selected children, kept in their own list as well as in Children so
        /// ApplyTransform can reach them. Null until the first one is added.
        /// </summary>
        private List<ShapeAdorner> _childrenAdorners = null;

        internal GrapeCity.Spreadsheet.Drawing.Shape GcShape => VisualShape.Shape;

        internal ShapesLayer Owner { get; private set; }

        internal WpfVisualShape VisualShape { get; private set; }

        internal bool IsGroup => GcShape is GrapeCity.Spreadsheet.Drawing.GroupShape;

        /// <summary>
        /// Rect used when a parent ShapeAdorner arranges this one: the shape's position moved by
        /// ToClientPoint, its size kept, and 8 pixels added on every side for groups.
        /// </summary>
        Rect IRect.Bounds
        {
            get
            {
                var r = VisualShape.Bounds;
                var point = new Point(r.X, r.Y);
                ToClientPoint(ref point);
                var wpfRect = new Rect(point, new Size(r.Width, r.Height));
                if (IsGroup)
                {
                    wpfRect.Inflate(GROUP_SELECTION_INFLATE, GROUP_SELECTION_INFLATE);
                }
                return wpfRect;
            }
        }

        /// <summary>
        /// Adds the X and Y offsets of each ancestor except the outermost, whose VisualShapeParent
        /// is null. Example: a shape at (10,20) inside group A at (5,5), where A sits inside root
        /// group B, yields (15,25); B's own position is not added.
        /// </summary>
        internal void ToClientPoint(ref Point point)
        {
            var p = VisualShape.VisualShapeParent;
            if (VisualShape is WpfVisualShape3D subShape)
            {
                WpfVisualShape3D lastShape3D = null;
                while (p is WpfVisualShape3D shape3D)
                {
                    lastShape3D = shape3D;
                    p = p.VisualShapeParent;
                }

                point.Offset(lastShape3D.Bounds.X, lastShape3D.Bounds.Y);
            }

            while (p is { VisualShapeParent: { } })
            {
                point.Offset(p.Bounds.X, p.Bounds.Y);
                p = p.VisualShapeParent;
            }
        }

        internal ShapeAdorner(ShapesLayer owner, WpfVisualShape visualShape, bool showAdjustHandle = true)
        {
            this.VisualShape = visualShape;
            this.Owner = owner;
            CreateElements(showAdjustHandle);
        }

        /// <summary>
        /// Child order matters. The boundary goes first so handles draw over it, and adjust handles
        /// form one run directly before the connection sites, which Invalidate relies on.
        /// </summary>
        private void CreateElements(bool showAdjustHanlders = true)
        {
            var shape = GcShape;
            // Nothing is built for shapes that hide their selection. Children stays empty, so
            // ArrangeOverride and Show call this again later.
            if (!shape.ShowSelection)
                return;

            var boundary = CreateBoundaryAdorner(this, shape);
            Children.Add(boundary);

            // Top-left and bottom-right anchors exist for any sizable shape, connectors included.
            if (shape.CanSize != GrapeCity.Spreadsheet.Drawing.Sizing.None)
            {
                Children.Add(CreateResizeAdorner(this, shape, GrapeCity.Spreadsheet.Drawing.ResizeAnchor.TopLeft));
                Children.Add(CreateResizeAdorner(this, shape, GrapeCity.Spreadsheet.Drawing.ResizeAnchor.BottomRight));
            }

            var wpfRect = SpreadsheetHelper.ToWpfRect(VisualShape.Bounds);
            var canMoveWidth = (GcShape.CanSize & GrapeCity.Spreadsheet.Drawing.Sizing.CanMoveWidth) == GrapeCity.Spreadsheet.Drawing.Sizing.CanMoveWidth;
            var canMoveHeight = (GcShape.CanSize & GrapeCity.Spreadsheet.Drawing.Sizing.CanMoveHeight) == GrapeCity.Spreadsheet.Drawing.Sizing.CanMoveHeight;

            if (shape.CanSize != GrapeCity.Spreadsheet.Drawing.Sizing.None
                && !GcShape.Connector)
            {
                // An edge-centre anchor needs both the matching sizing flag and more than 23
                // pixels on that side. A 20-pixel-wide shape gets no top or bottom centre anchor.
                if (canMoveWidth && wpfRect.Width > 23)
                {
                    Children.Add(CreateResizeAdorner(this, shape, GrapeCity.Spreadsheet.Drawing.ResizeAnchor.TopCenter));
                    Children.Add(CreateResizeAdorner(this, shape, GrapeCity.Spreadsheet.Drawing.ResizeAnchor.BottomCenter));
                }
                if (canMoveHeight && wpfRect.Height > 23)
                {
                    Children.Add(CreateResizeAdorner(this, shape, GrapeCity.Spreadsheet.Drawing.ResizeAnchor.MiddleLeft));
                    Children.Add(CreateResizeAdorner(this, shape, GrapeCity.Spreadsheet.Drawing.ResizeAnchor.MiddleRight));
                }
                // The remaining two corners are left off connectors.
                Children.Add(CreateResizeAdorner(this, shape, GrapeCity.Spreadsheet.Drawing.ResizeAnchor.TopRight));
                Children.Add(CreateResizeAdorner(this, shape, GrapeCity.Spreadsheet.Drawing.ResizeAnchor.BottomLeft));
            }

            if (shape.ShowRotation)
            {
                Children.Add(new RotateHandlerAdorner(this));
            }

            var adjustmentPointsLength = GcShape.AdjustHandles.Count;
            // Adjust handles are skipped for groups, for shapes framed as chart elements, and when
            // the caller turns them off. Nested adorners pass the child's ShowAdjustHandles here.
            if (showAdjustHanlders && !VisualShape.IsGroup() && adjustmentPointsLength > 0 && !(boundary is ChartElementBoundaryAdorner))
            {
                for (int i = 0; i < adjustmentPointsLength; i++)
                {
                    Children.Add(new AdjustHandleAdorner(this, GcShape.AdjustHandles[i], i));
                }
            }

            // One adorner per connection site on every non-group shape. Show(false) never turns
            // these on; Show(true) does.
            if (!VisualShape.IsGroup() && GcShape.ConnectionSites.Count > 0)
            {
                for(int i = 0; i < GcShape.ConnectionSites.Count; i++)
                {
                    Children.Add(new ConnectionSiteAdorner(this, GcShape.ConnectionSites[i].Index));
                }
            }



            // Each selected child of a group gets a nested adorner. When a child names selection
            // shapes, it gets one adorner per named shape instead.
            if (VisualShape.ContainsSelectedChild())
            {
                var childShapes = VisualShape.GetSelectedChild();
                for (int i = 0; i < childShapes.Count; i++)
                {
                    var childShape = childShapes[i];
                    var showChildAdjustPoints = childShape.Shape.ShowAdjustHandles;
                    var selectionShapes = childShape.Shape.GetSelectionShapes();
                    if (selectionShapes != null)
                    {
                        for (int k = 0; k < selectionShapes.Length; k++)
                        {
                            WpfVisualShape selectedShape = null;
                            // Climbs from the child through its parents until one of them contains
                            // the named shape. childShape keeps the level where the search
                            // stopped, so the next name is searched from there. After a miss it is
                            // null, so no adorner is added for that name or any later one.
                            while (childShape != null && (selectedShape = childShape.FindChild(selectionShapes[k])) == null)
                            {
                                childShape = childShape.VisualShapeParent;
                            }

                            if (selectedShape != null)
                            {
                                var adorner = new ShapeAdorner(Owner, selectedShape, showChildAdjustPoints);
                                if (_childrenAdorners == null)
                                {
                                    _childrenAdorners = new List<ShapeAdorner>();
                                }
                                Children.Add(adorner);
                                _childrenAdorners.Add(adorner);

                            }
                        }
                    }
                    else
                    {
                        var adorner = new ShapeAdorner(Owner, childShape, showChildAdjustPoints);
                        if (_childrenAdorners == null)
                        {
                            _childrenAdorners = new List<ShapeAdorner>();
                        }
                        Children.Add(adorner);
                        _childrenAdorners.Add(adorner);

                    }
                }
            }

            // A shape that is already selected shows its handles at once.
            if (GcShape.Selected)
            {
                Show(false);
            }
        }

        /// <summary>
        /// The note check comes first, so notes get the note frame. Non-sizable shapes whose root
        /// is a chart get the chart-element frame, and every other shape gets the plain one.
        /// </summary>
        private BoundaryAdorner CreateBoundaryAdorner(ShapeAdorner owner, GrapeCity.Spreadsheet.Drawing.Shape shape)
        {
            var shapeType = shape.Type;
            if (shapeType == GrapeCity.Spreadsheet.Drawing.ShapeType.Note)
            {
                return new NoteBoundaryAdorner(owner);
            }

            var drawing = shape.Root.WorksheetDrawing;

            if (shape.CanSize == GrapeCity.Spreadsheet.Drawing.Sizing.None && shape.Root.Type == GrapeCity.Spreadsheet.Drawing.ShapeType.Chart)
            {
                return new ChartElementBoundaryAdorner(owner);
            }

            return new BoundaryAdorner(owner);
        }

        /// <summary>
        /// Notes get their own anchor type; all other shapes share one.
        /// </summary>
        private ResizeAnchorAdorner CreateResizeAdorner(ShapeAdorner owner, GrapeCity.Spreadsheet.Drawing.Shape shape, GrapeCity.Spreadsheet.Drawing.ResizeAnchor resizeAnchor)
        {
            var shapeType = shape.Type;
            if (shapeType == GrapeCity.Spreadsheet.Drawing.ShapeType.Note)
            {
                return new NoteResizeAnchorAdorner(owner, resizeAnchor);
            }
            return new ResizeAnchorAdorner(owner, resizeAnchor);
        }

        /// <summary>
        /// Applies the visual's transform about the centre of this adorner and of each adorner in
        /// its own nested list. Adorners nested deeper are not reached from here.
        /// </summary>
        internal void ApplyTransform(GrapeCity.Drawing.Rectangle rect)
        {
            var transform = VisualShape.GetTransform();

            RenderTransform = transform;
            RenderTransformOrigin = new Point(0.5, 0.5);

            if (_childrenAdorners != null && _childrenAdorners.Count > 0)
            {
                foreach (var child in _childrenAdorners)
                {
                    var childTransform = child.VisualShape.GetTransform();
                    child.RenderTransform = childTransform;
                    child.RenderTransformOrigin = new Point(0.5, 0.5);
                }
            }
        }

        protected override void OnQueryCursor(QueryCursorEventArgs e)
        {
            // Cursor choice is handed to the visual shape.
            VisualShape.DoQueryCursor(e);
        }

        /// <summary>
        /// Each child is measured at its own Bounds size, not at the space offered, and the panel
        /// claims all of availableSize.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            int nCount = Children.Count;
            for (int index = 0; index < nCount; index++)
            {
                UIElement child = Children[index];
                if (child is IRect rect)
                {
                    child.Measure(rect.Bounds.Size);
                }
            }
            return availableSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Retries the build for an adorner that had nothing to show when created.
            if (base.Children.Count == 0)
            {
                CreateElements();
            }
            
            var elements = Children;
            for (int i = 0; i < elements.Count; i++)
            {
                var child = Children[i];
                if (child is IRect rect)
                {
                    // Handle elements go to their shape-based Bounds, and nested adorners to the
                    // offset, group-inflated rect from IRect.Bounds above.
                    child.Arrange(rect.Bounds);
                }
            }

            return finalSize;
        }

        /// <summary>
        /// Finds the nested adorner for childShape, searching nested group adorners at any depth,
        /// and shows it. Adorners for other shapes are left as they are.
        /// </summary>
        internal void Show(GrapeCity.Spreadsheet.Drawing.Shape childShape, bool connectionSiteOnly)
        {
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] is ShapeAdorner adorner)
                {
                    if (adorner.IsGroup)
                    {
                        adorner.Show(childShape, connectionSiteOnly);
                    }
                    else if (adorner.GcShape == childShape)
                    {
                        adorner.Show(connectionSiteOnly);
                    }
                }
            }
        }

        internal void Show(bool connectionSiteOnly)
        {
            if (base.Children.Count == 0)
            {
                CreateElements();
            }

            var children = Children;

            // Connection-site mode turns on only connection sites, here and in every nested
            // adorner, and leaves every other handle as it was.
            if (connectionSiteOnly)
            {
                for (var i = 0; i < children.Count; i++)
                {
                    if (children[i] is ShapeAdorner adorner)
                    {
                        adorner.Show(connectionSiteOnly);
                    }
                    else if (children[i] is ConnectionSiteAdorner connectionSiteAdorner)
                    {
                        connectionSiteAdorner.Visible = true;
                    }
                }
                return;
            }

            var drawing = GcShape.Root.WorksheetDrawing;

            bool hasSingle = false;

            // Adjust handles show only when exactly one drawing object is selected and exactly one
            // is being processed. With two shapes selected they stay hidden.
            if (drawing.SelectedDrawingObjectCount== 1)
            {
                var shapes = drawing.GetProcessingDrawingObjects();
                if (shapes.Length == 1)
                {
                    hasSingle = true;
                }
            }

            for (var i = 0; i < children.Count; i++)
            {
                // A nested adorner is shown only when its own shape is selected. An unselected one
                // falls through and is skipped, since it is not a handle element; connection sites
                // are skipped here as well.
                if (children[i] is ShapeAdorner adorner && adorner.GcShape.Selected)
                {
                    adorner.Show(connectionSiteOnly);
                    continue;
                }
                else if(children[i] is BaseAdornerElement elementAdorner && elementAdorner is not ConnectionSiteAdorner)
                {
                    elementAdorner.Visible = true;

                    if (elementAdorner is AdjustHandleAdorner && !hasSingle)
                    {
                        elementAdorner.Visible = false;
                    }
                }
               
            }
        }

        /// <summary>
        /// Hides every handle at every depth. Any child that is not a ShapeAdorner is expected to
        /// be a BaseAdornerElement.
        /// </summary>
        internal void Hide()
        {
            var children = this.Children;
            for (var i = 0; i < children.Count; i++)
            {
                if (children[i] is ShapeAdorner)
                {
                    var adorner = children[i] as ShapeAdorner;
                    adorner.Hide();
                }
                else
                {
                    var baseAdorner = (Children[i] as BaseAdornerElement);
                    baseAdorner.Visible = false;
                }
            }
        }

        internal void Invalidate()
        {
            var children = Children;
            // A group repaints every child and recurses into nested group adorners.
            if (VisualShape.IsGroup())
            {
                for (int i = 0, len = children.Count; i < len; i++)
                {
                    if (children[i] is ShapeAdorner adorner)
                    {
                        if (adorner.IsGroup)
                        {
                            adorner.Invalidate();
                        }
                        else
                        {
                            var rect = Owner.GetShapeRect(adorner.GcShape, true);
                            rect.Offset(GROUP_SELECTION_INFLATE, GROUP_SELECTION_INFLATE);
                        }
                    }

                    children[i].InvalidateVisual();
                }
            }
            else
            {
                for (int i = 0, len = children.Count; i < len; i++)
                {
                    // Other shapes repaint children up to the first adjust handle, re-arrange the
                    // unbroken run of adjust handles, and stop there. Children after that run,
                    // such as connection sites, are not touched. With no adjust handles, every
                    // child is repainted.
                    if (children[i] is AdjustHandleAdorner)
                    {
                        (children[i] as AdjustHandleAdorner).InvalidateArrange();
                        while (++i < len)
                        {
                            if (!(children[i] is AdjustHandleAdorner))
                                break;
                            (children[i] as AdjustHandleAdorner).InvalidateArrange();
                        }
                        break;
                    }
                    else
                    {
                        children[i].InvalidateVisual();
                    }
                }
            }

            // Re-arranges this adorner so its children pick up new bounds.
            InvalidateArrange();
        }

        /// <summary>
        /// Resets the cursor of every resize anchor at every depth.
        /// </summary>
        internal void UpdateResizeCursor()
        {
            var children = Children;
            for (var i = 0; i < children.Count; i++)
            {
                if (children[i] is ShapeAdorner)
                {
                    (children[i] as ShapeAdorner).UpdateResizeCursor();
                }
                else if (children[i] is ResizeAnchorAdorner)
                {
                    (children[i] as ResizeAnchorAdorner).SetDefaultCursor();
                }
            }
        }

        /// <summary>
        /// Rebuilds the adjust handles and connection sites from the shape's current lists; groups
        /// pass the call on to their nested adorners.
        /// </summary>
        internal void UpdateAdjustmentPoints()
        {
            var children = Children;
            if (IsGroup)
            {
                for (int i = 0, len = children.Count; i < len; i++)
                {
                    if (children[i] is ShapeAdorner adorner)
                    {
                        adorner.UpdateAdjustmentPoints();
                    }
                }
            }
            else
            {
                // Skipped while the layer is processing a drag, which GetDragPoint turns on and
                // EndDrag turns off.
                if (!Owner.IsProcessing)
                {
                    var temp = new List<BaseAdornerElement>();

                    for (var i = 0; i < children.Count; i++)
                    {
                        if (children[i] is AdjustHandleAdorner || children[i] is ConnectionSiteAdorner)
                        {
                            temp.Add((BaseAdornerElement)children[i]);
                        }
                    }

                    
                    var visible = temp.Count > 0 ? temp[0].Visible : false;

                    for (var i = 0; i < temp.Count; i++)
                    {
                        // All old adjust and connection-site handles are removed. New ones are
                        // appended at the end of Children, adjust handles before connection sites,
                        // keeping them in one run after the other handles. The new handles start
                        // hidden until Show sets them.
                        base.Children.Remove(temp[i]);
                    }

                    var adjustmentPointsLength = GcShape.AdjustHandles.Count;
                    if (!VisualShape.IsGroup() && adjustmentPointsLength > 0)
                    {
                        for (int i = 0; i < adjustmentPointsLength; i++)
                        {
                            var adjustHandlerAdorner = new AdjustHandleAdorner(this, GcShape.AdjustHandles[i], i);
                            base.Children.Add(adjustHandlerAdorner);
                       
                        }
                    }

                    var connectionSiteLength = GcShape.ConnectionSites.Count;
                    if (!VisualShape.IsGroup() && connectionSiteLength > 0)
                    {
                        for (int i = 0; i < connectionSiteLength; i++)
                        {
                            base.Children.Add(new ConnectionSiteAdorner(this, GcShape.ConnectionSites[i].Index));
                        }
                    }
                }
            }
        }

    }
}
