/*
 * Draws the selection visuals for one viewport of a spreadsheet. These are the translucent fills
 * for selected ranges, the focus border panel around the active cell or single selection, an
 * animated dashed border around copied ranges, an outline around a dynamic array result, and the
 * bars that preview a drag. Every Draw, Scroll, Clear or Refresh call removes all children and
 * resets isCreateControl, so the next measure pass rebuilds everything through CreateControl from
 * the worksheet's current view state. CreateControl caches the focus cell rectangle, the selection
 * frame and each selection rectangle in viewport coordinates; MeasureOverride and ArrangeOverride
 * then size and place the children from those caches. SetRangeBorder and SetRangePath turn model
 * ranges into canvas positions through the row and column layout models. The layer also hands out
 * the mouse interaction consumer used for cell selection.
 */
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Data;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Animation;
using GrapeCity.Wpf.SpreadSheet.UI;
using GrapeCity.Wpf.SpreadSheet.Controls;
using GrapeCity.Wpf.SpreadSheet.Utilities;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet.Common;
using System.Windows.Controls.Primitives;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Adapters;
using GrapeCity.Wpf.SpreadSheet.Shapes;
using GrapeCity.Wpf.SpreadSheet.FormulaControl;
using GrapeCity.Spreadsheet.UI;
using Border = System.Windows.Controls.Border;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// Keeps its visuals as direct children positioned through Canvas.Left and Canvas.Top attached
    /// values, and arranges them itself in ArrangeOverride. Acting as the consumer provider means
    /// mouse presses on this layer are routed to a selection consumer.
    /// </summary>
    internal sealed class SelectionLayer : UILayer, IConsumerProvider
    {
        #region Fields
        /// <summary>
        /// Thickness of the copy marquee's white border and dashed stroke. It is also the negative
        /// margin that lays the dashed rectangle over the border, and it sets the animated dash
        /// offset distance (0 to -4).
        /// </summary>
        private const int COPYING_SIZE = 2;
        /// <summary>
        /// Thickness of each drag preview bar. CreateControl also uses it as the minimum width and
        /// height the anchor cell must exceed before a frame is drawn around it when several ranges
        /// are selected.
        /// </summary>
        private const int DRAGGING_SIZE = 3;
        /// <summary>
        /// Length of the short caps at both ends of the I-shaped marker drawn for table row or
        /// column drags. SetRangePath shifts each cap by 10 so it is centred on the edge it marks.
        /// </summary>
        private const int DRAGGING_TABLE_SIZE = 20;
        /// <summary>
        /// When the anchor cell lies inside the selection, the frame rectangle is moved left and up
        /// by this amount. For example, a selection at (10,20) becomes a frame starting at (8,18).
        /// </summary>
        internal static int ADJUST_CORD_SELECTION_BORDER = 2;
        /// <summary>
        /// Added to the width and height of the frame when the anchor cell is inside the selection.
        /// For example, 64×19 becomes 67×22, which together with the -2 shift leaves one extra
        /// pixel beyond the right and bottom edges.
        /// </summary>
        internal static int ADJUST_SIZE_SELECTION_BORDER = 3;
        /// <summary>
        /// Dash and gap lengths for the copy marquee, in units of stroke thickness as WPF measures
        /// them. At thickness 2 this gives a 7-pixel dash and a 2-pixel gap.
        /// </summary>
        private static readonly DoubleCollection CopyingDashArray = new DoubleCollection { 3.5, 1 };

        #region focus ranges
        /// <summary>
        /// Holds one rectangle per selection range whose viewport bounds are not empty, each with
        /// width and height reduced by 1. MeasureOverride collapses the focus indicator when more
        /// than one is cached. It is null until CreateControl builds visuals, which happens
        /// together with the creation of _focusIndicator, so it is only read when that field is
        /// set.
        /// </summary>
        private List<Rect> _cachedSelectionsLayout;
        /// <summary>
        /// The rectangle the focus indicator is arranged into. It stays Rect.Empty when
        /// CreateControl finds nothing with positive width or height to frame.
        /// </summary>
        private Rect _cachedSelectionFrameLayout = Rect.Empty;
        /// <summary>
        /// Viewport bounds of the anchor cell, or of its merged area, with width and height each
        /// reduced by 1. It is empty when the anchor has no bounds, and it is the area clipped out
        /// of selection fills.
        /// </summary>
        private Rect _cachedFocusCellLayout;
        #endregion

        /// <summary>
        /// Fill paths, one per selection range, added only when the selection style shows colour.
        /// Their geometry carries absolute coordinates, so ArrangeOverride arranges them over the
        /// whole layer. It is created together with backgroundPaths, which ArrangeOverride relies
        /// on.
        /// </summary>
        private List<Shape> Paths;
        /// <summary>
        /// White-stroked rectangles placed one pixel outside each fill path. They are arranged by
        /// their canvas position, not over the whole layer.
        /// </summary>
        private List<Shape> backgroundPaths;
        /// <summary>
        /// An extra child rectangle that ArrangeOverride places on the frame or on the focus cell.
        /// It is created alongside _focusIndicator and added first, so later children are drawn
        /// above it.
        /// </summary>
        private Rectangle _focusRectangle;
        /// <summary>
        /// Border around the first copied range when it belongs to this sheet. It is set only after
        /// SetRangeBorder gave it a positive width.
        /// </summary>
        private Border _copyingBorder;
        /// <summary>
        /// Rectangles of the current drag preview. The field is kept null whenever no preview
        /// rectangle exists, and IsNotDraggingBorderPainted reports exactly that.
        /// </summary>
        private List<Shape> _draggingPath;
        /// <summary>
        /// Outline around the dynamic array range that contains the anchor cell. It is stored only
        /// when SetRangeBorder produced a positive width.
        /// </summary>
        private Rectangle _dynamicArrayBorder;
        /// <summary>
        /// Dash offset animation of the copy marquee. Clear removes it from the shared storyboard,
        /// because that storyboard outlives each rebuild.
        /// </summary>
        private Timeline _copyingTimeline;
        /// <summary>
        /// The panel that draws the selection frame and fill handle. Its presence tells
        /// MeasureOverride and ArrangeOverride that CreateControl built visuals since the last
        /// Clear.
        /// </summary>
        private SelectionBorderPanel _focusIndicator;
        /// <summary>
        /// Lazily created through the Storyboard property and kept across Clear; only the
        /// individual timelines are removed from it.
        /// </summary>
        private Storyboard _storyboard;
        /// <summary>
        /// Set once CreateControl has built the selection visuals and reset by Clear. When
        /// CreateControl leaves early without building them, it stays false, so the next measure
        /// pass calls CreateControl again.
        /// </summary>
        private bool isCreateControl;
        #endregion

        #region .ctor
        /// <summary>
        /// Hit testing is turned on so mouse presses reach this layer and its consumer. Aliased
        /// edges keep 1-pixel borders on whole pixels instead of blending them across two.
        /// </summary>
        public SelectionLayer(Viewport viewport) : base(viewport)
        {
            IsHitTestVisible = true;
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
        }
        #endregion

        #region private
        /// <summary>
        /// Drops every child and reference so that CreateControl starts from nothing on the next
        /// measure. The copy timeline is removed only when a copy border exists, because both are
        /// assigned together in DrawCopyingBorder.
        /// </summary>
        private void Clear()
        {
            Children.Clear();
            isCreateControl = false;
            _dynamicArrayBorder = null;
            if (_copyingBorder != null)
            {
                Storyboard.Children.Remove(_copyingTimeline);
                _copyingBorder = null;
                _copyingTimeline = null;
            }
            _draggingPath = null;
            _focusRectangle = null;
            _focusIndicator = null;
            Paths = null;
            backgroundPaths = null;
        }

        #endregion

        #region public override
        /// <summary>
        /// The cell bounds are ignored: any cleared area discards all selection visuals, since they
        /// are rebuilt as a whole.
        /// </summary>
        public override void Clear(int startRow, int startColumn, int endRow, int endColumn)
        {
            Clear();
        }

        /// <summary>
        /// The painting arguments are ignored. The layer only empties itself here and rebuilds
        /// during the next measure pass, which this method does not request itself.
        /// </summary>
        public override void Draw(PaintingContext context, int row, int column, int row2, int column2, Size availableSize)
        {
            Clear();
        }

        /// <summary>
        /// Scrolling changes every visual's position, so everything is dropped and later recreated
        /// from the new viewport rows and columns.
        /// </summary>
        public override void Scroll(PaintingContext context, int oldIndex, int oldIndex2, int newIndex, int newIndex2, bool isHorizontal, double offset = 0.0)
        {
            Clear();
        }

        /// <summary>
        /// Unlike Draw and Scroll, this also invalidates measure, so MeasureOverride soon runs
        /// CreateControl again.
        /// </summary>
        internal override void Refresh()
        {
            Clear();
            InvalidateMeasure();
        }
        #endregion

        #region protected override
        /// <summary>
        /// Provides the behavior for the Measure pass of Avalon layout.  Classes can override this method to
        /// participate in determining their desired size.
        /// </summary>
        /// <param name="availableSize">The available size that the parent element can give to the child element.
        /// This is soft constraint and Infinity can be used if parent element is
        /// size to content.</param>
        /// <returns>The Size that this element determines it needs during layout, based on its calculations
        /// of child element sizes.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Builds the visuals only once per Clear. Later layout passes reuse the caches filled
            // here.
            if (!isCreateControl)
                CreateControl(availableSize);

            // The overlay borders get the whole available size; their actual size comes from Width
            // and Height set by SetRangeBorder.
            _dynamicArrayBorder?.Measure(availableSize);
            _copyingBorder?.Measure(availableSize);

            if (_focusIndicator != null)
            {
                // Selection border around AnchorCell.
                Rect selectionFrameLayout = _cachedSelectionFrameLayout;
                // When the anchor cell is outside every selected range, the frame is the focus
                // cell shrunk by 1 on each side. For example, (100,40,63,19) becomes
                // (101,41,61,17). Cells of 2 pixels or less keep the cached frame, so no negative
                // size is produced.
                if (!IsAnchorCellInSelection && !(_cachedFocusCellLayout.IsEmpty))
                {
                    Rect focusLayout = _cachedFocusCellLayout;
                    if (focusLayout.Width > 2 && focusLayout.Height > 2)
                        selectionFrameLayout = new Rect(focusLayout.Left + 1, focusLayout.Top + 1, focusLayout.Width - 2, focusLayout.Height - 2);

                    // The indicator is measured only while visible and when at most one selection
                    // rectangle is cached. Otherwise it is collapsed and stays so until the next
                    // rebuild creates a new panel.
                    if (FocusIndicator.Visibility == Visibility.Visible &&
                        _cachedSelectionsLayout.Count <= 1)
                    {
                        if (selectionFrameLayout.Width > 0 && selectionFrameLayout.Height > 0)
                            FocusIndicator.Measure(new Size(selectionFrameLayout.Width, selectionFrameLayout.Height));
                    }
                    else
                    {
                        FocusIndicator.Visibility = Visibility.Collapsed;
                    }
                }
            }

            // The layer always claims the whole space its parent offers.
            return availableSize;
        }

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines
        /// a size for a FrameworkElement derived class.
        /// </summary>
        /// <param name="arrangeSize">The final area within the parent that this object
        /// should use to arrange itself and its children.</param>
        /// <returns>The actual size that is used after the element is arranged in layout.</returns>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // Both borders are stored only after SetRangeBorder set their Canvas.Left and
            // Canvas.Top, so these reads return real positions for the arrange rectangle.
            var p = _dynamicArrayBorder;
            if (p != null)
            {
                p.Arrange(new Rect((double)p.GetValue(Canvas.LeftProperty),
                                    (double)p.GetValue(Canvas.TopProperty),
                                    p.Width,
                                    p.Height));
            }
            var border = _copyingBorder;

            if (border != null)
            {
                border.Arrange(new Rect((double)border.GetValue(Canvas.LeftProperty),
                                    (double)border.GetValue(Canvas.TopProperty),
                                    border.Width,
                                    border.Height));
            }

            // SetRangePath only ever adds Rectangle instances to this list, which is why the cast
            // holds.
            List<Shape> path = _draggingPath;
            if (path != null)
            {
                for (int i = 0; i < path.Count; i++)
                {
                    Rectangle rect = (Rectangle)path[i];
                    rect.Arrange(new Rect((double)rect.GetValue(Canvas.LeftProperty),
                                          (double)rect.GetValue(Canvas.TopProperty),
                                          rect.Width,
                                          rect.Height));
                }
            }

            var viewport = Viewport;
            var spread = viewport.Spread;
            var isNewRowSelected = spread.IsNewRowSelected;
            var worksheet = viewport.Worksheet;
            // A selected new row counts as one selection. This count decides whether the frame is
            // arranged as is or grown on its hidden sides.
            var count = isNewRowSelected ? 1 : worksheet.View.SelectionCount;

            path = Paths;
            if (path != null)
            {
                // Fill paths hold absolute geometry, so each is arranged over the full layer
                // rectangle. The white background rectangles are placed at their own canvas
                // positions.
                var rect = new Rect(new Point(), arrangeSize);
                for (int i = 0, len = backgroundPaths.Count; i < len; i++)
                {
                    var rc = (Rectangle)backgroundPaths[i];
                    rc.Arrange(new Rect(Canvas.GetLeft(rc),
                                        Canvas.GetTop(rc),
                                        rc.Width,
                                        rc.Height));
                }
                for (int i = 0, len = path.Count; i < len; i++)
                {
                    path[i].Arrange(rect);
                }

                if (_focusIndicator != null)
                {
                    // Selection border around AnchorCell.
                    Rect selectionFrameLayout = _cachedSelectionFrameLayout;
                    // Repeats the frame choice made in MeasureOverride so that measure and arrange
                    // agree. When the anchor is outside the selection, the inset focus cell
                    // replaces the cached frame.
                    if (!IsAnchorCellInSelection && !(_cachedFocusCellLayout.IsEmpty))
                    {
                        Rect focusLayout = _cachedFocusCellLayout;
                        if (focusLayout.Width > 2 && focusLayout.Height > 2)
                            selectionFrameLayout = new Rect(focusLayout.Left + 1, focusLayout.Top + 1, focusLayout.Width - 2, focusLayout.Height - 2);
                    }

                    if (FocusIndicator.Visibility == Visibility.Visible)
                    {
                        if (selectionFrameLayout.Width > 0 && selectionFrameLayout.Height > 0)
                        {
                            // With one selection the frame is used as is. With several, each side
                            // the indicator hides grows the rectangle by one pixel outward. Left
                            // or top does this by shifting back and widening; right or bottom only
                            // widens, and only when the opposite side is visible. For example,
                            // (50,30,40,20) with left and top hidden becomes (49,29,41,21).
                            if (count <= 1)
                            {
                                FocusIndicator.Arrange(selectionFrameLayout);
                            }
                            else
                            {
                                double left = selectionFrameLayout.X;
                                double top = selectionFrameLayout.Y;
                                double width = selectionFrameLayout.Width;
                                double height = selectionFrameLayout.Height;
                                if (!_focusIndicator.IsLeftVisible)
                                {
                                    left--;
                                    width++;
                                }
                                else if (!_focusIndicator.IsRightVisible)
                                {
                                    width++;
                                }
                                if (!_focusIndicator.IsTopVisible)
                                {
                                    top--;
                                    height++;
                                }
                                else if (!_focusIndicator.IsBottomVisible)
                                {
                                    height++;
                                }
                                FocusIndicator.Arrange(new Rect(left, top, width, height));
                            }
                        }
                    }
                    else
                    {
                        FocusIndicator.Visibility = Visibility.Collapsed;
                    }

                    // With several selections the extra rectangle follows the frame; otherwise it
                    // covers the focus cell. It is created together with _focusIndicator, so it is
                    // not null inside this block.
                    if (worksheet.View.SelectionCount > 1)
                    {
                        if (!selectionFrameLayout.IsEmpty)
                            _focusRectangle.Arrange(selectionFrameLayout);
                    }
                    else if (!_cachedFocusCellLayout.IsEmpty)
                        _focusRectangle.Arrange(_cachedFocusCellLayout);
                }
            }

            // Each arrange pass ends by asking the viewport's pane to update its active state,
            // after all children are placed.
            var p2 = Viewport.Pane;
            p2.UpdateActivePaneState();

            return arrangeSize;
        }
        #endregion

        #region BorderDrawer

        /// <summary>
        /// Removes the previous preview rectangles from the layer, then adds new ones to both
        /// Children and paths. In table column or row mode it draws an I-shaped marker and returns
        /// true. In range mode it draws up to four edge bars and returns false. It also returns
        /// false when the range cannot be mapped to view indexes. inflate pushes every bar that
        /// many pixels outward on each side; ShowDraggingBorder passes 1.
        /// </summary>
        bool SetRangePath(IList<Shape> paths, DraggingBorderInfo draggingBorderInfo, int inflate = 0)
        {
            var viewport = Viewport;
            var range = draggingBorderInfo.ModelRange;
            var tableSelection = draggingBorderInfo.TableSelection;
            var currentModelColumn = draggingBorderInfo.CurrentModelColumn;
            var currentModelRow = draggingBorderInfo.CurrentModelRow;
            var consumerObject = draggingBorderInfo.ConsumerObject;
            var mousePositionOnCellPart = draggingBorderInfo.MousePositionOnCellPart;

            int startRow = range.Row;
            int endRow = range.Row2;
            LayoutData layout = Viewport.Spread.LayoutData;
            LayoutModel rLayoutModel = layout.GetRowLayoutModel(ViewportType.Cell);
            foreach (var rectangle in paths)
            {
                Children.Remove(rectangle);
            }
            paths.Clear();

            // This is the row value CreateControl uses as the anchor row when the new row is
            // selected. It maps to the row count, the view index one past the last row.
            if (startRow == int.MaxValue - 1)
            {
                startRow = endRow = rLayoutModel.Count;
            }
            else if (!rLayoutModel.GetViewIndexes(ref startRow, ref endRow))
            {
                var n = rLayoutModel.Count;
                if (n == 0)
                {
                    startRow = endRow = -1;
                }
                else
                {
                    return false;
                }
            }

            int startColumn = range.Column;
            // A negative start column is turned back into an index by bitwise complement, so -3
            // becomes 2.
            if (startColumn < 0)
                startColumn = ~startColumn;
            int endColumn = range.Column2;
            LayoutModel cLayoutModel = layout.GetColumnLayoutModel(ViewportType.Cell);
            if (!cLayoutModel.GetViewIndexes(ref startColumn, ref endColumn))
            {
                var n = cLayoutModel.Count;
                if (n == 0)
                {
                    startColumn = endColumn = -1;
                }
                else
                {
                    return false;
                }
            }

            var dragDropMode = draggingBorderInfo._dragDropMode;
            // Bounds of the whole range in viewport coordinates. The table branches replace them
            // with the bounds of a single column or row.
            Rect rangeBounds = viewport.GetRangeBounds(new Reference(startRow, startColumn, endRow, endColumn), true);
            if (tableSelection != TableSelection.None)
            {
                if (tableSelection == TableSelection.Column)
                {
                    var table = (TableControl)consumerObject;
                    Reference tableRange = table.Source.Range;
                    // The column marker is drawn only when the dragged range is narrower than the
                    // table, covers exactly the table's rows, and the mouse column lies inside the
                    // table. Otherwise the code falls through to the range drawing.
                    if (range.ColumnCount != tableRange.ColumnCount &&
                        range.Row == tableRange.Row &&
                        range.Row2 == tableRange.Row2 &&
                        currentModelColumn >= tableRange.Column &&
                        currentModelColumn <= tableRange.Column2
                        )
                    {
                        currentModelColumn = cLayoutModel.GetViewIndex(currentModelColumn);
                        rangeBounds = viewport.GetRangeBounds(new Reference(startRow, currentModelColumn, endRow, currentModelColumn), true);
                        if (rangeBounds.Width == 0 || rangeBounds.Height == 0)
                        {
                            return false;
                        }
                        double x;
                        // A mouse on a right-hand part puts the marker on the right edge of the
                        // current column, otherwise on its left edge.
                        if (mousePositionOnCellPart == MousePositionOnCellPart.BottomRight || mousePositionOnCellPart == MousePositionOnCellPart.TopRight)
                        {
                            x = rangeBounds.Right;
                        }
                        else
                        {
                            x = rangeBounds.Left;
                        }
                        // The marker is two 20-pixel caps joined by a vertical bar, all 3 thick.
                        // For example, with x = 200 and inflate = 1, the caps are 22 wide starting
                        // at 189, and the bar is 3 wide at 198 and spans the height plus 3.
                        Rectangle rect = new Rectangle();
                        rect.Width = DRAGGING_TABLE_SIZE + inflate * 2;
                        rect.Height = DRAGGING_SIZE;
                        rect.SetValue(Canvas.TopProperty, rangeBounds.Y - 1 - inflate);
                        rect.SetValue(Canvas.LeftProperty, x - 10 - inflate);
                        rect.Fill = Spread.SpreadSkin.SelectionBorderBrush;
                        RenderOptions.SetEdgeMode(rect, EdgeMode.Aliased);
                        Children.Add(rect);
                        paths.Add(rect);

                        Rectangle rect2 = new Rectangle();
                        rect2.Width = DRAGGING_SIZE;
                        rect2.Height = rangeBounds.Height + 1 + inflate * 2;
                        rect2.SetValue(Canvas.TopProperty, rangeBounds.Y - 1 - inflate);
                        rect2.SetValue(Canvas.LeftProperty, x - 1 - inflate);
                        rect2.Fill = Spread.SpreadSkin.SelectionBorderBrush;
                        RenderOptions.SetEdgeMode(rect2, EdgeMode.Aliased);
                        Children.Add(rect2);
                        paths.Add(rect2);

                        Rectangle rect3 = new Rectangle();
                        rect3.Width = DRAGGING_TABLE_SIZE + inflate * 2;
                        rect3.Height = DRAGGING_SIZE;
                        rect3.SetValue(Canvas.TopProperty, rangeBounds.Bottom - 1 - inflate);
                        rect3.SetValue(Canvas.LeftProperty, x - 10 - inflate);
                        rect3.Fill = Spread.SpreadSkin.SelectionBorderBrush;
                        RenderOptions.SetEdgeMode(rect3, EdgeMode.Aliased);
                        Children.Add(rect3);
                        paths.Add(rect3);

                        return true;
                    }
                }
                else if (tableSelection == TableSelection.Row)
                {
                    var table = (TableControl)consumerObject;
                    Reference tableRange = table.Source.Range;
                    // A row drag qualifies when it covers fewer rows than the table body (one
                    // fewer than the table's rows when headers are shown), spans exactly the
                    // table's columns, and the mouse row is inside the table. For example, a table
                    // of 11 rows with headers needs a range under 10 rows.
                    if (range.RowCount < (table.Source.ShowHeaders ? tableRange.RowCount - 1 : tableRange.RowCount) &&
                        range.Column == tableRange.Column &&
                        range.Column2 == tableRange.Column2 &&
                        currentModelRow >= tableRange.Row &&
                        currentModelRow <= tableRange.Row2
                        )
                    {
                        currentModelRow = rLayoutModel.GetViewIndex(currentModelRow);
                        rangeBounds = viewport.GetRangeBounds(new Reference(currentModelRow, startColumn, currentModelRow, endColumn), true);
                        if (rangeBounds.Width == 0 || rangeBounds.Height == 0)
                        {
                            return false;
                        }
                        double y;
                        // A mouse on a top part puts the marker on the top edge of the current
                        // row, otherwise on its bottom edge.
                        if (mousePositionOnCellPart == MousePositionOnCellPart.TopLeft || mousePositionOnCellPart == MousePositionOnCellPart.TopRight)
                        {
                            y = rangeBounds.Y;
                        }
                        else
                        {
                            y = rangeBounds.Bottom;
                        }
                        // This is the column marker turned sideways: two vertical 20-pixel caps
                        // centred on y at the range's left and right edges, joined by a horizontal
                        // bar across the range width plus 1 and inflate.
                        Rectangle rect = new Rectangle();
                        rect.Width = DRAGGING_SIZE;
                        rect.Height = DRAGGING_TABLE_SIZE + inflate * 2;
                        rect.SetValue(Canvas.TopProperty, y - 10 - inflate);
                        rect.SetValue(Canvas.LeftProperty, rangeBounds.X - 1 - inflate);
                        rect.Fill = Spread.SpreadSkin.SelectionBorderBrush;
                        RenderOptions.SetEdgeMode(rect, EdgeMode.Aliased);
                        Children.Add(rect);
                        paths.Add(rect);

                        Rectangle rect2 = new Rectangle();
                        rect2.Width = rangeBounds.Width + 1 + inflate * 2;
                        rect2.Height = DRAGGING_SIZE;
                        rect2.SetValue(Canvas.TopProperty, y - 1 - inflate);
                        rect2.SetValue(Canvas.LeftProperty, rangeBounds.X - 1 - inflate);
                        rect2.Fill = Spread.SpreadSkin.SelectionBorderBrush;
                        RenderOptions.SetEdgeMode(rect2, EdgeMode.Aliased);
                        Children.Add(rect2);
                        paths.Add(rect2);

                        Rectangle rect3 = new Rectangle();
                        rect3.Width = DRAGGING_SIZE;
                        rect3.Height = DRAGGING_TABLE_SIZE + inflate * 2;
                        rect3.SetValue(Canvas.TopProperty, y - 10 - inflate);
                        rect3.SetValue(Canvas.LeftProperty, rangeBounds.Right - 1 - inflate);
                        rect3.Fill = Spread.SpreadSkin.SelectionBorderBrush;
                        RenderOptions.SetEdgeMode(rect3, EdgeMode.Aliased);
                        Children.Add(rect3);
                        paths.Add(rect3);
                        return true;
                    }
                }
            }
            if (dragDropMode == DragDropMode.Range)
            {
                // The viewport's visible view rows and columns are converted to a model reference,
                // so that each side of the range can be tested against what is on screen. When the
                // new row is shown, its row is first clamped into the real row span.
                var visibleVeiw = new Reference(viewport.Row, viewport.Column, viewport.Row2, viewport.Column2);
                if (viewport.ShowNewRow)
                {
                    if (visibleVeiw.Row == -1)
                    {
                        visibleVeiw.Row = 0;
                    }
                    else if (visibleVeiw.Row2 >= rLayoutModel.Count)
                    {
                        visibleVeiw.Row2 = rLayoutModel.Count - 1;
                    }
                }
                visibleVeiw = Spread.LayoutData.ConvertViewReferenceToModelReference(visibleVeiw);
                var manager = Worksheet.DataManager;
                if (draggingBorderInfo._dragDropMode == DragDropMode.Range)
                {
                    // Without frozen panes, or with frozen panes at row 0 and column 0, a range
                    // that does not touch the visible area draws nothing.
                    if (
                        !Worksheet.View.FreezePanes
                        ||
                        (Worksheet.View.SplitRow == 0 && Worksheet.View.SplitColumn == 0)
                        )
                    {
                        if (visibleVeiw.IntersectWith(ref range).IsEmpty())
                        {
                            return false;
                        }
                    }
                }
                if (draggingBorderInfo._dragDropMode != DragDropMode.Range)
                {
                    Rectangle rect1 = new Rectangle();
                    rect1.Width = rangeBounds.Width;
                    rect1.Height = rangeBounds.Height;
                    rect1.SetValue(Canvas.TopProperty, rangeBounds.Y);
                    rect1.SetValue(Canvas.LeftProperty, rangeBounds.X);
                    var s = viewport.Spread;
                    rect1.Fill = s.SpreadSkin.DefaultSelectionBackground;
                    RenderOptions.SetEdgeMode(rect1, EdgeMode.Aliased);
                    Children.Add(rect1);
                    paths.Add(rect1);
                }

                // Each edge bar is drawn only when that edge falls inside the visible area (the
                // top edge is also drawn when a new row is shown at the top) and its row or column
                // maps to a view index of at least 0. Bars are 3 thick and start 1 pixel outside
                // the bounds. For example, bounds (40,60,128,38) with inflate 1 give a top bar at
                // (38,58) that is 131 wide.
                if (viewport.ShowNewRow && manager.NewRowPosition == NewRowPosition.Top ||
                    range.Row >= visibleVeiw.Row)
                {
                    if (rLayoutModel.GetViewIndex(range.Row) >= 0)
                    {
                        Rectangle rect1 = new Rectangle();
                        rect1.Width = rangeBounds.Width + 1 + inflate * 2;
                        rect1.Height = DRAGGING_SIZE;
                        rect1.SetValue(Canvas.TopProperty, rangeBounds.Y - 1 - inflate);
                        rect1.SetValue(Canvas.LeftProperty, rangeBounds.X - 1 - inflate);
                        rect1.Fill = Spread.SpreadSkin.SelectionBorderBrush;
                        RenderOptions.SetEdgeMode(rect1, EdgeMode.Aliased);
                        Children.Add(rect1);
                        paths.Add(rect1);
                    }
                }

                // Left bar, running from one pixel above the range to one below. It is skipped
                // when the first column is left of the visible columns or has no view index.
                if (range.Column >= visibleVeiw.Column && cLayoutModel.GetViewIndex(range.Column) >= 0)
                {
                    Rectangle rect1 = new Rectangle();
                    rect1.Width = DRAGGING_SIZE;
                    rect1.Height = rangeBounds.Height + 1 + inflate * 2;
                    rect1.SetValue(Canvas.TopProperty, rangeBounds.Y - 1 - inflate);
                    rect1.SetValue(Canvas.LeftProperty, rangeBounds.X - 1 - inflate);
                    rect1.Fill = Spread.SpreadSkin.SelectionBorderBrush;
                    RenderOptions.SetEdgeMode(rect1, EdgeMode.Aliased);
                    Children.Add(rect1);
                    paths.Add(rect1);
                }

                // Bottom bar, placed on the range's bottom line. It is also drawn when a new row
                // is shown at the bottom.
                if (viewport.ShowNewRow && manager.NewRowPosition == NewRowPosition.Bottom ||
                    range.Row2 <= visibleVeiw.Row2)
                {
                    if (rLayoutModel.GetViewIndex(range.Row2) >= 0)
                    {
                        Rectangle rect1 = new Rectangle();
                        rect1.Width = rangeBounds.Width + 1 + inflate * 2;
                        rect1.Height = DRAGGING_SIZE;
                        rect1.SetValue(Canvas.TopProperty, rangeBounds.Bottom - 1 - inflate);
                        rect1.SetValue(Canvas.LeftProperty, rangeBounds.X - 1 - inflate);
                        rect1.Fill = Spread.SpreadSkin.SelectionBorderBrush;
                        RenderOptions.SetEdgeMode(rect1, EdgeMode.Aliased);
                        Children.Add(rect1);
                        paths.Add(rect1);
                    }
                }

                // Right bar, placed on the right boundary. It is skipped when the last column is
                // past the visible columns or has no view index.
                if (range.Column2 <= visibleVeiw.Column2 && cLayoutModel.GetViewIndex(range.Column2) >= 0)
                {
                    Rectangle rect1 = new Rectangle();
                    rect1.Width = DRAGGING_SIZE;
                    rect1.Height = rangeBounds.Height + 1 + inflate * 2;
                    rect1.SetValue(Canvas.TopProperty, rangeBounds.Y - 1 - inflate);
                    rect1.SetValue(Canvas.LeftProperty, rangeBounds.Right - 1 - inflate);
                    rect1.Fill = Spread.SpreadSkin.SelectionBorderBrush;
                    RenderOptions.SetEdgeMode(rect1, EdgeMode.Aliased);
                    Children.Add(rect1);
                    paths.Add(rect1);
                }
            }
            // Range-mode bars also end here with false. Callers that need to know whether anything
            // was drawn check the paths list instead.
            return false;
        }

        /// <summary>
        /// Sizes and places element so it encloses the model range with one extra pixel, plus
        /// inflate, on each side. For example, bounds (30,40,64,20) with inflate 0 give Left 29,
        /// Top 39, Width 65 and Height 21. When the range has no rows or columns, cannot be mapped,
        /// or has empty bounds, Width is set to 0 instead, and callers test Width &gt; 0.
        /// </summary>
        void SetRangeBorder(FrameworkElement element, Reference modelRange, int inflate = 0)
        {
            var viewport = Viewport;
            int viewStartRow = modelRange.Row;
            int viewEndRow = modelRange.Row2;
            LayoutData layout = Viewport.Spread.LayoutData;
            LayoutModel rLayoutModel = layout.GetRowLayoutModel(ViewportType.Cell);

            // The new-row marker skips the conversion through the short-circuit and is replaced by
            // the row count, one past the last view row.
            if (viewStartRow == int.MaxValue - 1 || rLayoutModel.GetViewIndexes(ref viewStartRow, ref viewEndRow))
            {
                if (viewStartRow == int.MaxValue - 1)
                {
                    viewStartRow = viewEndRow = rLayoutModel.Count;
                }
                var modelRowCount = modelRange.RowCount;
                if (modelRowCount > 0)
                {
                    int viewStartColumn = modelRange.Column;
                    if (viewStartColumn < 0)
                        viewStartColumn = ~viewStartColumn;
                    int viewEndColumn = modelRange.Column2;
                    // Column count of the range after the complement. For example, columns 2 to 5
                    // give 4, and a reversed or empty span gives 0 or less and stops here.
                    var n = viewEndColumn - viewStartColumn + 1;
                    if (n > 0)
                    {
                        LayoutModel cLayoutModel = layout.GetColumnLayoutModel(ViewportType.Cell);
                        if (cLayoutModel.GetViewIndexes(ref viewStartColumn, ref viewEndColumn))
                        {
                            var rect = viewport.GetRangeBounds(new Reference(viewStartRow, viewStartColumn, viewEndRow, viewEndColumn), true);

                            if (!rect.IsEmpty)
                            {
                                element.Width = rect.Width + 1 + inflate * 2;
                                element.Height = rect.Height + 1 + inflate * 2;
                                element.SetValue(Canvas.LeftProperty, rect.X - 1 - inflate);
                                element.SetValue(Canvas.TopProperty, rect.Y - 1 - inflate);
                                return;
                            }
                        }
                    }
                }
            }
            element.Width = 0.0;
        }
        #endregion


        /// <summary>
        /// Rebuilds every selection visual from the worksheet view. It first resolves the anchor
        /// cell and the visible scroll state. It then decides the frame rectangle, which edges of
        /// the frame show and where the fill handle goes. Next it adds one fill path per selection
        /// range, and finally draws the copy and drag borders. Several early returns leave some of
        /// this undone, but a drag preview is drawn on every path that does not return before it.
        /// </summary>
        void CreateControl(Size availableSize)
        {
            var viewport = Viewport;
            var worksheet = viewport.Worksheet;
            BelnoRex spread = viewport.Spread;

            int rowStart = viewport.Row;
            int rowEnd = viewport.Row2;
            int colStart = viewport.Column;
            int colEnd = viewport.Column2;
            // When the viewport shows no cells, or another worksheet is being worked on, only a
            // pending drag preview is drawn. isCreateControl stays false here.
            if (rowStart > rowEnd || colStart > colEnd ||
                (spread.WorkingWorksheet != null && spread.WorkingWorksheet != worksheet))
            {
                if (spread.DraggingBorderInfo == null)
                    return;
            }
            else
            {
                var isNewRowSelected = spread.IsNewRowSelected;
                bool isDrawingSelected = false;
                isDrawingSelected = worksheet.Drawing.ContainsSelectedDrawingObjects;
                // While drawing objects are selected, no frame or fills are built and
                // isCreateControl stays false. Copy and drag borders are still drawn below.
                if (!isDrawingSelected)
                {
                    isCreateControl = true;
                    _focusIndicator = new SelectionBorderPanel(Viewport);
                    Paths = new List<Shape>();
                    backgroundPaths = new List<Shape>();
                    _focusRectangle = new Rectangle();
                    // Added first, so the fills and the indicator added later are drawn above it.
                    Children.Add(_focusRectangle);

                    IsAnchorCellInSelection = false;
                    _cachedFocusCellLayout = Rect.Empty;
                    _cachedSelectionFrameLayout = Rect.Empty;
                    _cachedSelectionsLayout = new List<Rect>();

                    //Cell selection.
                    var worksheetView = worksheet.View;
                    int anchorRow, anchorColumn;
                    int n;
                    Reference anchorCell = Reference.Empty;
                    LayoutData layout = Spread.LayoutData;
                    LayoutModel cLayoutModel = Spread.LayoutData.GetColumnLayoutModel(viewport.ViewportType);
                    LayoutModel rLayoutModel = Spread.LayoutData.GetRowLayoutModel(viewport.ViewportType);

                    // For the new row, the anchor row is the row count, one past the last view
                    // row. A hidden anchor column gives a negative view index, which is
                    // complemented and paired with a column end of -1. No regular selections are
                    // counted.
                    if (isNewRowSelected)
                    {
                        var row = rLayoutModel.Count;
                        anchorColumn = spread._newRowAnchorColumn;
                        var i = cLayoutModel.GetViewIndex(anchorColumn);
                        if (i >= 0)
                        {
                            anchorCell = new Reference(row, i, row, i);
                        }
                        else
                        {
                            i = ~i;
                            anchorCell = new Reference(row, i, row, -1);
                        }
                        anchorRow = int.MaxValue - 1;
                        n = 0;
                    }
                    else
                    {
                        n = worksheet.View.SelectionCount;
                        // A sheet with no selection that is not the active sheet leaves the
                        // freshly created lists empty. Because isCreateControl is already true,
                        // nothing is retried until the next Clear.
                        if (n == 0 && worksheet != viewport.Spread.ActiveSheet)
                            return;
                        worksheet.View.GetActiveCell(out anchorRow, out anchorColumn);
                    }

                    bool isHScrollExist = false;
                    bool isVScrollExist = false;
                    bool isFreezePanes = worksheetView.FreezePanes;
                    bool isSplit = worksheetView.Split;
                    int viewMaxRow = rLayoutModel.Count - 1;
                    int viewMaxCol = cLayoutModel.Count - 1;

                    if (!isNewRowSelected)
                    {
                        var visibleHeight = availableSize.Height;
                        var visibleWidth = availableSize.Width;

                        // A scroll bar is assumed when the total size of the viewport's rows
                        // exceeds the available height, checked only for unfrozen sheets or the
                        // scrolling pane. The horizontal check works the same way. These flags
                        // later decide whether bottom and right frame edges show.
                        if ((isFreezePanes && viewport.PaneRow == 1) || !isFreezePanes)
                        {
                            if (rLayoutModel.GetSize(viewport.Row, viewport.Row2) > visibleHeight)
                            {
                                isVScrollExist = true;
                            }
                        }
                        if ((isFreezePanes && viewport.PaneColumn == 1) || !isFreezePanes)
                        {
                            if (cLayoutModel.GetSize(viewport.Column, viewport.Column2) > visibleWidth)
                            {
                                isHScrollExist = true;
                            }
                        }

                        // With dynamic arrays enabled, the range that holds the anchor cell gets a
                        // 1-pixel outline. A negative start column in that range selects the
                        // skin's dashed pattern.
                        if (worksheet.WorkbookSet.CalculationEngine.CalcFeatures.HasFlag(GrapeCity.Spreadsheet.CalcFeatures.DynamicArray))
                        {
                            var dynamicArrayRange = ((WpfUIManager)worksheet.WorkbookSet.UIManager).GetDynamicArrayRange(worksheet, anchorRow, anchorColumn, false);
                            if (!dynamicArrayRange.IsEmpty())
                            {
                                Rectangle rect = new Rectangle();
                                RenderOptions.SetEdgeMode(rect, EdgeMode.Aliased);
                                SetRangeBorder(rect, dynamicArrayRange);
                                if (rect.Width > 0)
                                {
                                    rect.Stroke = spread.SpreadSkin.DynamicArrayBrush;
                                    rect.StrokeThickness = 1;
                                    if (dynamicArrayRange.Column < 0)
                                    {
                                        dynamicArrayRange.Column = ~dynamicArrayRange.Column;
                                        rect.StrokeDashArray = spread.SpreadSkin.DynamicArrayDashArray;
                                    }
                                    _dynamicArrayBorder = rect;
                                    Children.Add(rect);
                                }
                            }
                        }

                        Reference mergedRange;
                        // The anchor is widened to its merged area when it sits in one. If
                        // conversion to view indexes fails, any negative row or column is
                        // complemented so the result still points at a nearby view cell.
                        var viewReference = worksheet.LayoutManager.FindMergedCell(anchorRow, anchorColumn, out mergedRange) ? mergedRange : new Reference(anchorRow, anchorColumn, anchorRow, anchorColumn);

                        Reference result;
                        if (Spread.LayoutData.ConvertModelReferenceToViewReference(viewReference, out result))
                        {
                            anchorCell = result;
                        }
                        else
                        {
                            anchorCell = result;
                            if (anchorCell.Row < 0)
                            {
                                anchorCell.Row = ~anchorCell.Row;
                            }
                            if (anchorCell.Column < 0)
                            {
                                anchorCell.Column = ~anchorCell.Column;
                            }
                        }
                    }
                    Rect rectForAnchorCell = viewport.GetRangeBounds(anchorCell, true);

                    // The anchor bounds are shortened by one pixel in each direction, never below
                    // 0. For example, 65×21 becomes 64×20.
                    if (!rectForAnchorCell.IsEmpty)
                    {
                        rectForAnchorCell = new Rect(rectForAnchorCell.Left,
                                                        rectForAnchorCell.Top,
                                                        Math.Max(0, rectForAnchorCell.Width - 1),
                                                        Math.Max(0, rectForAnchorCell.Height - 1));
                    }
                    _cachedFocusCellLayout = rectForAnchorCell;

                    if (!(anchorCell.IsEmpty()))
                    {
                        Rect anchorLayout = viewport.GetRangeBounds(anchorCell, true);
                        if (!anchorLayout.IsEmpty)
                            _cachedFocusCellLayout = new Rect(anchorLayout.Left, anchorLayout.Top, Math.Max(0, anchorLayout.Width - 1), Math.Max(0, anchorLayout.Height - 1));
                    }

                    #region Display draging frame line controler.
                    // With no regular selection, a selected new row counts as one selection that
                    // contains the anchor. A plain anchor also counts as inside the selection.
                    if (n == 0)
                    {
                        if (isNewRowSelected)
                        {
                            IsAnchorCellInSelection = true;
                            n = 1;
                        }
                        else if (!(anchorCell.IsEmpty()))
                        {
                            IsAnchorCellInSelection = true;
                        }
                    }
                    else
                    {
                        for (int selectRangeIndex = 0; selectRangeIndex < n; selectRangeIndex++)
                        {
                            GrapeCity.Spreadsheet.Reference currentModelRange = worksheet.View.GetSelection(selectRangeIndex);
                            // A selection contains the anchor when its rows (or a -1 row, meaning
                            // all rows) and its columns (or a -1 column) cover the anchor cell.
                            if (currentModelRange.Row == -1 ||
                                (currentModelRange.Row <= anchorRow && currentModelRange.Row2 >= anchorRow))
                            {
                                if (currentModelRange.Column == -1 ||
                                    (currentModelRange.Column <= anchorColumn && currentModelRange.Column2 >= anchorColumn))
                                {
                                    IsAnchorCellInSelection = true;
                                }
                            }
                            Reference currentRange;
                            layout.ConvertModelReferenceToViewReference(currentModelRange, out currentRange);
                        }
                    }

                    if (n <= 1)
                    {
                        // The frame can receive hit tests only when range drag-and-drop is enabled
                        // in the spread's drag mode flags.
                        _focusIndicator.IsHitTestVisible = (spread._dragDropMode & DragDropMode.Range) != 0;
                        Reference viewRange;
                        bool hasRow, hasColumn;
                        Rect rectangle1;
                        if (isNewRowSelected)
                        {
                            // The new row sits at view row -1 when shown at the top, or at the row
                            // count when at the bottom. hasColumn is true when the new row
                            // selection spans every column, and then the frame covers all view
                            // columns.
                            int row = worksheet.DataManager.NewRowPosition ==
                                NewRowPosition.Top ? -1 : rLayoutModel.Count;
                            var mR = spread._newRowSelection;
                            hasRow = false;
                            hasColumn = mR.Column == -1 || (mR.Column == 0 && mR.Column2 == worksheet.ColumnCount - 1);
                            if (hasColumn)
                            {
                                viewRange = new Reference(row, 0, row, cLayoutModel.Count - 1);
                            }
                            else
                            {
                                int startColumn = mR.Column;
                                int endColumn = mR.Column2;
                                if (!(cLayoutModel.GetViewIndexes(ref startColumn, ref endColumn)))
                                    startColumn = ~startColumn;
                                viewRange = new Reference(row, startColumn, row, endColumn);
                            }
                            rectangle1 = viewport.GetRangeBounds(viewRange, true);
                        }
                        else
                        {
                            // With one selection the frame covers it, otherwise the anchor. hasRow
                            // and hasColumn mean the range spans every row or column, either as -1
                            // or as 0 to count - 1. For example, with 1000 rows that is 0 to 999.
                            viewRange = n == 1 ? worksheet.View.GetSelection(0) : anchorCell;
                            hasRow = viewRange.Row == -1 ||
                                (viewRange.Row == 0 && viewRange.Row2 == worksheet.RowCount - 1);
                            hasColumn = viewRange.Column == -1 ||
                                (viewRange.Column == 0 && viewRange.Column2 == worksheet.ColumnCount - 1);
                            if (!IsAnchorCellInSelection)
                                viewRange = anchorCell;
                            Reference mergeRange;
                            // Ranges that cut through merged cells are widened. When neither all
                            // rows nor all columns are covered, the merged range replaces the
                            // frame. When only the columns are complete, the merged columns are
                            // taken with the selection's own rows, and the reverse applies for
                            // complete rows.
                            if (!hasRow && !hasColumn && worksheet.LayoutManager.FindMergedCell(viewRange.Row, viewRange.Column, viewRange.Row2, viewRange.Column2, out mergeRange))
                            {
                                // For select range include merging cells, selection range and visible row or column are not same.
                                if (viewRange.Row > 0 || viewRange.Row2 < worksheet.RowCount - 1)
                                {
                                    if (viewRange.Column > 0 || viewRange.Column2 < worksheet.ColumnCount - 1)
                                    {
                                        viewRange = mergeRange;
                                    }
                                    else
                                    {
                                        viewRange = new GrapeCity.Spreadsheet.Reference(viewRange.Row, mergeRange.Column, viewRange.Row2, mergeRange.Column2);
                                    }
                                }
                                else
                                {
                                    if (viewRange.Column > 0 || viewRange.Column2 < worksheet.ColumnCount - 1)
                                    {
                                        viewRange = new GrapeCity.Spreadsheet.Reference(mergeRange.Row, viewRange.Column, mergeRange.Row2, viewRange.Column2);
                                    }
                                }
                            }
                            Reference result = Reference.Empty;
                            // After converting to view indexes, the frame is skipped when it lies
                            // more than one row or column outside the viewport, or when both its
                            // row and its column are negative. In that case only the copy and drag
                            // borders are drawn. For example, with viewport rows 10 to 40, a frame
                            // on rows 45 to 50 returns here because 45 > 41.
                            if (viewRange.IsEmpty() || layout.ConvertModelReferenceToViewReference(viewRange, out result))
                            {
                                if ((!viewRange.IsEmpty() && ((result.Row >= 0 && result.Row2 >= 0 && (result.Row > rowEnd + 1 || result.Row2 < rowStart - 1)) ||
                                    (result.Column >= 0 && result.Column2 >= 0 && (result.Column > colEnd + 1 || result.Column2 < colStart - 1)))) ||
                                    (result.Row < 0 && result.Column < 0))
                                {
                                    DrawCopyingBorder(spread, worksheet);
                                    DrawDraggingBorder(spread);
                                    return;
                                }
                                viewRange = result;
                                int top = viewRange.Row;
                                int left = viewRange.Column;
                                int bottom = viewRange.Row2;
                                int right = viewRange.Column2;
                                // Rows and columns are swapped into ascending order before
                                // clamping to the viewport.
                                if (top > bottom)
                                {
                                    int temp = top;
                                    top = bottom;
                                    bottom = temp;
                                }
                                if (left > right)
                                {
                                    int temp = left;
                                    left = right;
                                    right = temp;
                                }
                                double x, y;
                                double width;
                                double height;

                                // A negative top means the row maps to no visible view row. It is
                                // complemented, clamped to the viewport start, and given zero
                                // height so only a line remains. Otherwise the rows are clamped to
                                // the viewport. For example, rows 5 to 60 in a viewport of 10 to
                                // 40 become 10 to 40, and the height is the end of row 40 minus
                                // the start of row 10.
                                if (top < 0)
                                {
                                    top = ~top;
                                    bottom = ~bottom;
                                    top = Math.Max(top, viewport.Row);
                                    y = rLayoutModel.GetStartPostion(top);
                                    height = 0;
                                }
                                else
                                {
                                    top = Math.Max(top, viewport.Row);
                                    bottom = Math.Min(bottom, viewport.Row2);
                                    y = rLayoutModel.GetStartPostion(top);
                                    height = rLayoutModel.GetEndPostion(bottom) - y;
                                }

                                if (left < 0)
                                {
                                    left = ~left;
                                    right = ~right;
                                    left = Math.Max(left, viewport.Column);
                                    x = cLayoutModel.GetStartPostion(left);
                                    width = 0;
                                }
                                else
                                {
                                    left = Math.Max(left, viewport.Column);
                                    right = Math.Min(right, viewport.Column2);
                                    x = cLayoutModel.GetStartPostion(left);
                                    width = cLayoutModel.GetEndPostion(right) - x;
                                }
                                // Layout positions are absolute; subtracting the scroll offsets
                                // gives positions inside this viewport.
                                x -= viewport.OffsetX;
                                y -= viewport.OffsetY;
                                viewRange.Row = top;
                                viewRange.Column = left;
                                viewRange.Row2 = bottom;
                                viewRange.Column2 = right;
                                // A negative width or height leaves the frame empty, so no frame
                                // rectangle is cached further on.
                                if (width < 0 || height < 0)
                                {
                                    rectangle1 = Rect.Empty;
                                }
                                else
                                {
                                    rectangle1 = new Rect(x, y, width, height);
                                }
                            }
                            else
                            {
                                // If conversion fails, negative indexes are complemented and the
                                // bounds come straight from the viewport.
                                viewRange = result;
                                if (viewRange.Row < 0)
                                {
                                    viewRange.Row = ~viewRange.Row;
                                }
                                if (viewRange.Column < 0)
                                {
                                    viewRange.Column = ~viewRange.Column;
                                }
                                rectangle1 = viewport.GetRangeBounds(viewRange, true);
                            }
                        }
                        // For a whole-column selection with no visible rectangle, the top edge
                        // shows only when the viewport starts at row 0, and the bottom edge only
                        // when it ends at the last view row.
                        if (hasRow)
                        {
                            // "Select all" case
                            if (rectangle1.IsEmpty)
                            {
                                _focusIndicator.IsTopVisible = rowStart == 0;
                                _focusIndicator.IsBottomVisible = rowEnd == viewMaxRow;
                            }
                        }
                        else
                        {
                            bool isTop, isBottom;
                            if (viewRange.Row == -1 ||
                                viewRange.Row == rLayoutModel.Count)
                            {
                                // For the new row at the top, its row is -1, so the top edge shows
                                // when the viewport starts at -1 and the bottom edge when it
                                // starts at or before 0. At the bottom, the check is whether the
                                // viewport reaches the last real row or the new row itself.
                                if (worksheet.DataManager.NewRowPosition == NewRowPosition.Top)
                                {
                                    isTop = rowStart == -1;
                                    isBottom = rowStart <= 0;
                                }
                                else
                                {
                                    var maxRow = rLayoutModel.Count;
                                    isTop = rowEnd >= maxRow - 1;
                                    isBottom = rowEnd == maxRow;
                                }
                            }
                            else
                            {
                                // The top edge shows when the first row is inside the viewport. In
                                // the upper pane of a frozen or split sheet it also shows when the
                                // row starts right after that pane.
                                isTop = viewRange.Row >= rowStart && viewRange.Row <= rowEnd;
                                if (!isTop && (isFreezePanes || isSplit && worksheetView.SplitRow > 0))
                                {
                                    if (viewport.PaneRow == 0)
                                        isTop = viewRange.Row == rowEnd + 1;
                                }
                                var intRow2 = viewRange.Row2;
                                // With a vertical scroll bar, the bottom edge shows only for a
                                // last row from rowStart - 1 to rowEnd - 1. For example, with rows
                                // 10 to 40, row 39 qualifies but 40 does not. Without a scroll bar
                                // it always shows. The lower frozen pane also accepts a last row
                                // just above its first row.
                                isBottom = isVScrollExist ? intRow2 >= rowStart - 1 && intRow2 <= rowEnd - 1 : true;
                                if (!isBottom && (isFreezePanes || isSplit && worksheetView.SplitRow > 0))
                                {
                                    if (viewport.PaneRow == 1)
                                        isBottom = intRow2 == rowStart - 1;
                                }
                            }
                            _focusIndicator.IsTopVisible = isTop;
                            _focusIndicator.IsBottomVisible = isBottom;
                        }
                        // For a whole-row selection, an empty rectangle hides the left and right
                        // edges. Otherwise they show only when the viewport starts at column 0 or
                        // ends at the last view column.
                        if (hasColumn)
                        {
                            // "Select all" case
                            if (rectangle1.IsEmpty)
                                _focusIndicator.IsLeftVisible = _focusIndicator.IsRightVisible = false;
                            else
                            {
                                _focusIndicator.IsLeftVisible = colStart == 0;
                                _focusIndicator.IsRightVisible = colEnd == viewMaxCol;
                            }
                        }
                        else
                        {
                            // Columns follow the same rules as rows: the left edge shows when the
                            // first column is visible or, in the left frozen pane, just past it.
                            // The right edge with a horizontal scroll bar shows only for a last
                            // column from colStart - 1 to colEnd - 1.
                            bool isLeft = (viewRange.Column >= colStart && viewRange.Column <= colEnd);
                            if (!isLeft && (isFreezePanes || isSplit && worksheetView.SplitColumn > 0))
                            {
                                if (viewport.PaneColumn == 0)
                                    isLeft = viewRange.Column == colEnd + 1;
                            }
                            _focusIndicator.IsLeftVisible = isLeft;
                            var intColumn2 = viewRange.Column2;
                            var isRight = isHScrollExist ? intColumn2 >= colStart - 1 && intColumn2 <= colEnd - 1 : true;
                            if (!isRight && (isFreezePanes || isSplit && worksheetView.SplitColumn > 0))
                            {
                                if (viewport.PaneColumn == 1)
                                    isRight = intColumn2 == colStart - 1;
                            }
                            _focusIndicator.IsRightVisible = isRight;
                        }

                        // The fill handle goes to the bottom right for an ordinary range, but only
                        // when both the right and bottom edges show. For whole columns it goes to
                        // the bottom left, and for whole rows to the top right. With frozen panes
                        // it appears only in the first pane along the frozen direction, and a
                        // full-sheet selection gets none.
                        if (!hasRow && !hasColumn)
                        {
                            bool isLowerRightVisible = _focusIndicator.IsRightVisible && _focusIndicator.IsBottomVisible;
                            _focusIndicator.IsFillIndicatorVisible = isLowerRightVisible;
                            if (isLowerRightVisible)
                            {
                                _focusIndicator.FillIndicatorPosition = FillIndicatorPosition.BottomRight;
                            }
                        }
                        else if (!hasRow & hasColumn)
                        {
                            bool isLowerLeftVisible = false;
                            if (!rectangle1.IsEmpty)
                            {
                                if (isFreezePanes && worksheetView.SplitColumn != 0)
                                {
                                    isLowerLeftVisible = viewport.PaneColumn == 0;
                                }
                                else
                                {
                                    isLowerLeftVisible = true;
                                }
                            }
                            _focusIndicator.IsFillIndicatorVisible = isLowerLeftVisible;
                            if (isLowerLeftVisible)
                            {
                                _focusIndicator.FillIndicatorPosition = FillIndicatorPosition.BottomLeft;
                            }
                        }
                        else if (hasRow)
                        {
                            bool isTopRightVisible = false;
                            if (!rectangle1.IsEmpty)
                            {
                                if (isFreezePanes && worksheetView.SplitRow != 0)
                                {
                                    isTopRightVisible = viewport.PaneRow == 0;
                                }
                                else
                                {
                                    isTopRightVisible = true;
                                }
                            }
                            _focusIndicator.IsFillIndicatorVisible = isTopRightVisible;
                            if (isTopRightVisible)
                            {
                                _focusIndicator.FillIndicatorPosition = FillIndicatorPosition.TopRight;
                            }
                        }
                        else
                        {
                            _focusIndicator.IsFillIndicatorVisible = false;
                        }

                        #region fill indicator current Selection Bounary
                        if (_focusIndicator.IsFillIndicatorVisible)
                        {
                            // For whole columns with a fill handle, the rectangle is clipped to
                            // start at 0. When there is no vertical scroll bar and the viewport
                            // reaches the last sheet row, it ends at that row, so the handle sits
                            // on visible content. Whole rows are treated the same horizontally.
                            if (hasRow)
                            {
                                var visibleTop = rectangle1.Top;
                                var visibleBottom = rectangle1.Bottom;
                                if (visibleTop < 0)
                                {
                                    visibleTop = 0;
                                }
                                if (!isVScrollExist && viewport.Row2 == worksheet.RowCount - 1)
                                {
                                    visibleBottom = rLayoutModel.GetEndPostion(viewport.Row2) - viewport.OffsetY;
                                }
                                rectangle1 = new Rect(rectangle1.Left, visibleTop, rectangle1.Width, visibleBottom - visibleTop);
                            }
                            else if (hasColumn)
                            {
                                var visibleLeft = rectangle1.Left;
                                var visibleShowRight = rectangle1.Right;
                                if (rectangle1.Left < 0)
                                {
                                    visibleLeft = 0;
                                }
                                if (!isHScrollExist && viewport.Column2 == worksheet.ColumnCount - 1)
                                {
                                    visibleShowRight = cLayoutModel.GetEndPostion(viewport.Column2) - viewport.OffsetX;
                                }
                                rectangle1 = new Rect(visibleLeft, rectangle1.Top, visibleShowRight - visibleLeft, rectangle1.Height);
                            }
                        }
                        #endregion

                        #region figure out SelectionBorderPanel.RangeBoundary.
                        // The frame is cached only when the rectangle has some extent. An anchor
                        // outside the selection gets a 1-pixel frame on the exact rectangle. An
                        // anchor inside gets a 2-pixel frame grown by the adjust constants. For
                        // example, (10,20,64,19) becomes (8,18,67,22).
                        if (rectangle1.Width > 0 || rectangle1.Height > 0)
                        {
                            if (!IsAnchorCellInSelection)
                            {
                                _focusIndicator.Thickness = 1;
                                _cachedSelectionFrameLayout = new Rect(rectangle1.Left,
                                                                        rectangle1.Top,
                                                                        rectangle1.Width,
                                                                        rectangle1.Height);
                            }
                            else
                            {
                                _focusIndicator.Thickness = 2;
                                _cachedSelectionFrameLayout = new Rect(rectangle1.Left - ADJUST_CORD_SELECTION_BORDER,
                                                                        rectangle1.Top - ADJUST_CORD_SELECTION_BORDER,
                                                                        rectangle1.Width + ADJUST_SIZE_SELECTION_BORDER,
                                                                        rectangle1.Height + ADJUST_SIZE_SELECTION_BORDER);
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        // With several ranges the frame marks only the anchor cell, inset by 1 on
                        // each side. For example, (100,40,64,20) becomes (101,41,62,18). Anchor
                        // cells of 3 pixels or less in either direction collapse the indicator. An
                        // edge shows only when the anchor lies on that side of the viewport
                        // bounds, and there is never a fill handle.
                        _focusIndicator.IsHitTestVisible = false;

                        if (!rectForAnchorCell.IsEmpty &
                            rectForAnchorCell.Width > DRAGGING_SIZE && rectForAnchorCell.Height > DRAGGING_SIZE)
                        {
                            _focusIndicator.Thickness = 1;
                            _focusIndicator.Visibility = Visibility.Visible;
                            _cachedSelectionFrameLayout = new Rect(rectForAnchorCell.Left + 1,
                                                                    rectForAnchorCell.Top + 1,
                                                                    rectForAnchorCell.Width - 2,
                                                                    rectForAnchorCell.Height - 2);
                        }
                        else
                        {
                            _focusIndicator.Visibility = Visibility.Collapsed;
                        }

                        _focusIndicator.IsBottomVisible = anchorCell.Row2 <= viewport.Row2;
                        _focusIndicator.IsTopVisible = anchorCell.Row >= viewport.Row;
                        _focusIndicator.IsLeftVisible = anchorCell.Column >= viewport.Column;
                        _focusIndicator.IsRightVisible = anchorCell.Column2 <= viewport.Column2;

                        _focusIndicator.IsFillIndicatorVisible = false;
                    }
                    #endregion

                    // Fills are drawn only for the colour-and-border and both styles. The brush is
                    // null otherwise, but no path is created in that case.
                    SelectionStyle selectionStyle = spread._selectionStyle;
                    bool showSelection = selectionStyle == SelectionStyle.ColorAndBorder ||
                                         selectionStyle == SelectionStyle.Both;
                    var brush = showSelection ? spread.SpreadSkin.DefaultSelectionBackground : null;
                    for (int i = 0; i < n; ++i)
                    {
                        Reference viewRange;
                        Rect tempRange;
                        // The new row selection is laid on row -1 or on the row count, depending
                        // on where the new row sits. Columns that do not map to view indexes skip
                        // the fill.
                        if (isNewRowSelected)
                        {
                            int row = worksheet.DataManager.NewRowPosition ==
                                NewRowPosition.Top ? -1 : rLayoutModel.Count;
                            var mR = spread._newRowSelection;
                            int sC = mR.Column;
                            int eC = mR.Column2;

                            if (!(cLayoutModel.GetViewIndexes(ref sC, ref eC)))
                                continue;
                            viewRange = new Reference(row, sC, row, eC);
                        }
                        else
                        {
                            GrapeCity.Spreadsheet.Reference currentModelRange = worksheet.View.GetSelection(i);

                            // Setting the flag here only affects MeasureOverride and
                            // ArrangeOverride, because the frame and its thickness were already
                            // chosen above.
                            if (currentModelRange.Overlaps(anchorRow, anchorColumn, anchorRow, anchorColumn))
                            {
                                IsAnchorCellInSelection = true;
                            }

                            // Negative bounds, meaning whole rows or columns, are replaced by
                            // explicit ranges. For example, a -1 row with 1000 rows becomes 0 to
                            // 999. Merged areas are then included unless the range covers every
                            // row or every column.
                            int startRow = currentModelRange.Row < 0 ? 0 : currentModelRange.Row;
                            int startColumn = currentModelRange.Column < 0 ? 0 : currentModelRange.Column;
                            int endRow = currentModelRange.Row2 < 0 ? worksheet.RowCount - 1 : currentModelRange.Row2;
                            int endColumn = currentModelRange.Column2 < 0 ? worksheet.ColumnCount - 1 : currentModelRange.Column2;
                            currentModelRange = new Reference(startRow, startColumn, endRow, endColumn);

                            var wholeRow = currentModelRange.Row == -1 || (currentModelRange.Row == 0 && currentModelRange.Row2 == worksheet.RowCount - 1);
                            var wholeColumn = currentModelRange.Column == -1 || (currentModelRange.Column == 0 && currentModelRange.Column2 == worksheet.ColumnCount - 1);
                            Reference mergeRange;
                            if (!wholeRow && !wholeColumn && worksheet.LayoutManager.FindMergedCell(startRow, startColumn, endRow, endColumn, out mergeRange))
                                currentModelRange = mergeRange;
                            Reference result;
                            // Ranges with no view representation get neither a cached rectangle
                            // nor a fill.
                            if (!layout.ConvertModelReferenceToViewReference(currentModelRange, out result))
                                continue;
                            viewRange = result;
                        }
                        tempRange = viewport.GetRangeBounds(viewRange, true);

                        // Cached bounds lose one pixel in width and height, like the focus cell.
                        if (!tempRange.IsEmpty)
                        {
                            tempRange = new Rect(tempRange.Left, tempRange.Top, Math.Max(0, tempRange.Width - 1), Math.Max(0, tempRange.Height - 1));
                            _cachedSelectionsLayout.Add(tempRange);
                        }

                        Rect pathGeometryRange;
                        // A single fill is inset by half the frame thickness, rounded down, on
                        // each edge the frame draws, so the fill does not run under the frame. A
                        // thickness of 2 insets by 1 and a thickness of 1 by 0. For example,
                        // (50,30,128,38) with every edge shown becomes (51,31,126,36).
                        if (n == 1)
                        {
                            var thinkness = _focusIndicator.Thickness;
                            var halfThinkness = Math.Floor(thinkness / 2);
                            var x = tempRange.Left;
                            var width = tempRange.Width;
                            if (_focusIndicator.IsLeftVisible)
                            {
                                x += halfThinkness;
                                width -= halfThinkness;
                            }
                            if (_focusIndicator.IsRightVisible)
                            {
                                width -= halfThinkness;
                            }
                            var y = tempRange.Top;
                            var height = tempRange.Height;
                            if (_focusIndicator.IsTopVisible)
                            {
                                y += halfThinkness;
                                height -= halfThinkness;
                            }
                            if (_focusIndicator.IsBottomVisible)
                            {
                                height -= halfThinkness;
                            }
                            if (width > 0 && height > 0)
                                pathGeometryRange = new Rect(x, y, width, height);
                            else
                                pathGeometryRange = new Rect();
                        }
                        else
                        {
                            // With several ranges, each fill is inset by 1 on every side. Fills of
                            // 2 pixels or less become an empty rectangle.
                            if (tempRange.Width > 2 && tempRange.Height > 2)
                                pathGeometryRange = new Rect(tempRange.Left + 1, tempRange.Top + 1, tempRange.Width - 2, tempRange.Height - 2);
                            else
                                pathGeometryRange = new Rect();
                        }

                        if (showSelection)
                        {
                            #region non-active:Path
                            Path p = new Path();
                            p.IsHitTestVisible = false;
                            p.Fill = brush;
                            var gp = new GeometryGroup { FillRule = FillRule.Nonzero };
                            gp.Children.Add(new RectangleGeometry { Rect = pathGeometryRange });
                            p.Data = gp;

                            // Adjust shape size when it is intersected with Focus cell outer bounds.
                            Rect focusRectangle = _cachedFocusCellLayout;
                            // The even-odd clip keeps only the area inside exactly one of the two
                            // rectangles, so the part of the fill over the focus cell stays
                            // unpainted and the anchor cell shows through.
                            if (pathGeometryRange.IntersectsWith(focusRectangle) && !(focusRectangle.IsEmpty) && focusRectangle.Width > 0 && focusRectangle.Height > 0)
                            {
                                // Clip range shape when it is intersected with Focus cell outer bounds.
                                var gg = new GeometryGroup { FillRule = FillRule.EvenOdd };
                                gg.Children.Add(new RectangleGeometry { Rect = pathGeometryRange });
                                gg.Children.Add(new RectangleGeometry { Rect = focusRectangle });
                                p.Clip = gg;
                            }

                            // A white outline one pixel outside the fill is added before the path,
                            // so the fill draws on top of it.
                            var r = pathGeometryRange;
                            r.Inflate(1, 1);
                            var rect = new Rectangle();
                            rect.IsHitTestVisible = false;
                            rect.Stroke = Brushes.White;
                            rect.Height = r.Height;
                            rect.Width = r.Width;
                            rect.SetValue(Canvas.TopProperty, r.Y);
                            rect.SetValue(Canvas.LeftProperty, r.X);
                            backgroundPaths.Add(rect);

                            Paths.Add(p);
                            Children.Add(rect);
                            Children.Add(p);
                            #endregion
                        }
                    }
                    // The indicator is added after all fills, so the frame and fill handle draw
                    // above them.
                    Children.Add(_focusIndicator);
                }

                // Copy borders are drawn whether or not drawing objects are selected. The drag
                // preview below is drawn even when the viewport was empty, provided drag info
                // exists.
                DrawCopyingBorder(spread, worksheet);
            }
            DrawDraggingBorder(spread);
        }

        /// <summary>
        /// Only the first copying range is shown, and only when it belongs to this worksheet. A
        /// white 2-pixel Border carries a dashed rectangle whose -2 margin lays it exactly over the
        /// border. Animating its dash offset from 0 to -4 with a duration argument of 500 makes the
        /// dashes move along the edge.
        /// </summary>
        void DrawCopyingBorder(BelnoRex spread, GrapeCity.Spreadsheet.Worksheet worksheet)
        {
            #region Draw range border for copying selection.
            if (spread.WorkbookInternal.CopyingRanges != null)
            {
                var workSheetReference = spread.WorkbookInternal.CopyingRanges[0];
                if (worksheet == workSheetReference.Worksheet)
                {
                    Border pRect = new Border();
                    pRect.IsHitTestVisible = false;
                    RenderOptions.SetEdgeMode(pRect, EdgeMode.Aliased);
                    SetRangeBorder(pRect, workSheetReference.Range);

                    if (pRect.Width > 0)
                    {
                        pRect.BorderBrush = Brushes.White;
                        pRect.BorderThickness = new Thickness(COPYING_SIZE);

                        var selectionBorderRect = new System.Windows.Shapes.Rectangle();
                        selectionBorderRect.Stroke = spread.SpreadSkin.SelectionBorderBrush;
                        selectionBorderRect.StrokeThickness = COPYING_SIZE;
                        selectionBorderRect.Margin = new Thickness(-COPYING_SIZE);
                        selectionBorderRect.StrokeDashArray = CopyingDashArray;
                        pRect.Child = selectionBorderRect;
                        _copyingBorder = pRect;
                        Children.Add(pRect);
                        _copyingTimeline = AnimationManager.Animate(Storyboard, selectionBorderRect, System.Windows.Shapes.Shape.StrokeDashOffsetProperty,
                            0d, -COPYING_SIZE * 2, 500);
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// When drag info exists, the preview is drawn first. The tooltip range is moved one column
        /// right for a right-side table column marker, or one row up for a marker on a top part,
        /// but only when a table marker was drawn. The tooltip is shown only in range drag mode.
        /// Without drag info, both the preview and the tooltip are removed.
        /// </summary>
        void DrawDraggingBorder(BelnoRex spread)
        {
            #region Draw range border for Dragging selection.
            var draggingBorder = spread.DraggingBorderInfo;
            if (draggingBorder != null)
            {
                var modelRange = draggingBorder.ModelRange;
                var tableSelection = draggingBorder.TableSelection;
                MousePositionOnCellPart mousePositionOnCellPart = draggingBorder.MousePositionOnCellPart;
                ExpandDirection expandDirection = draggingBorder.TooltipDirection;

                var showDragInfo = ShowDraggingBorder(draggingBorder);
                if (showDragInfo)
                {
                    if (tableSelection == TableSelection.Column)
                    {
                        if (mousePositionOnCellPart == MousePositionOnCellPart.BottomRight ||
                            mousePositionOnCellPart == MousePositionOnCellPart.TopRight)
                        {
                            modelRange.Offset(0, 1);
                        }
                    }
                    else
                    {
                        if (mousePositionOnCellPart == MousePositionOnCellPart.TopLeft ||
                            mousePositionOnCellPart == MousePositionOnCellPart.TopRight)
                        {
                            modelRange.Offset(-1, 0);
                        }
                    }
                }
                if (draggingBorder._dragDropMode == DragDropMode.Range)
                {
                    spread.ShowDraggingTooltip(modelRange, expandDirection);
                }
            }
            else
            {
                HideDraggingBorder();
                spread.HideDraggingTooltip();
            }
            #endregion
        }

        #region IsNotDraggingBorderPainted
        /// <summary>
        /// Reuses the preview list and draws with a one-pixel inflate. A list left empty is set
        /// back to null, so IsNotDraggingBorderPainted stays true. Arrange is invalidated so the
        /// new rectangles get placed, and SetRangePath's result is passed on unchanged.
        /// </summary>
        bool ShowDraggingBorder(DraggingBorderInfo draggingBorderInfo)
        {
            if (_draggingPath == null)
                _draggingPath = new List<Shape>();
            bool result = SetRangePath(_draggingPath, draggingBorderInfo, 1);

            if (_draggingPath.Count == 0)
            {
                _draggingPath = null;
            }

            InvalidateArrange();
            return result;
        }

        /// <summary>
        /// True whenever the last drag preview produced no rectangles or has been hidden.
        /// </summary>
        internal bool IsNotDraggingBorderPainted { get { return _draggingPath == null; } }

        /// <summary>
        /// Removes the preview rectangles from the layer without requesting a new layout; the
        /// remaining children keep their places.
        /// </summary>
        internal void HideDraggingBorder()
        {
            var path = _draggingPath;
            if (path != null)
            {
                foreach (var rectangle in path)
                {
                    Children.Remove(rectangle);
                }
                _draggingPath = null;
            }
        }

        #endregion

        #region Animation
        /// <summary>
        /// Created on first use and shared by every copy marquee animation; Clear removes only the
        /// individual timelines.
        /// </summary>
        Storyboard Storyboard
        {
            get
            {
                if (_storyboard == null)
                {
                    _storyboard = new Storyboard();
                }
                return _storyboard;
            }
        }
        #endregion

        #region IConsumerProvider

        /// <summary>
        /// A new consumer is created for each mouse press, paired with an adapter over the current
        /// spread, whatever the event holds.
        /// </summary>
        public InteractionConsumer GetConsumer(MouseButtonEventArgs e)
        {
            return new SelectionLayerConsumer(this, new WorksheetSelectionAdapter(Spread));
        }

        /// <summary>
        /// The layer accepts every mouse press.
        /// </summary>
        public bool IsConsummerAvailable(MouseButtonEventArgs e)
        {
            return true;
        }

        bool IConsumerProvider.IsAllowSelectionLayerHandleRightClick() => true;

        /// <summary>
        /// A mouse press ends cell editing unless the formula selection feature reports that a
        /// range can be entered.
        /// </summary>
        bool IConsumerProvider.ShouldStopEditing(BelnoRex spread, MouseButtonEventArgs e)
        {
            return spread.IsEditing && !(spread.FormulaSelectionFeauture.InputableRange);
        }
        #endregion

        /// <summary>
        /// Set by CreateControl when the anchor cell lies in a selection, or when there is a new
        /// row or a lone anchor. MeasureOverride and ArrangeOverride read it to choose between the
        /// cached frame and the inset focus cell.
        /// </summary>
        public bool IsAnchorCellInSelection { get; set; }

        /// <summary>
        /// Exposes the same panel stored in _focusIndicator. ArrangeOverride uses both names for
        /// one object, so replacing it here affects every later layout pass.
        /// </summary>
        public SelectionBorderPanel FocusIndicator
        {
            get { return _focusIndicator; }
            set { _focusIndicator = value; }
        }

        /// <summary>
        /// The DefaultValue attribute only informs designers and serializers; the property still
        /// starts as the bool default, false.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        internal bool IsSelectingCells
        {
            get;
            set;
        }
    }
}
