/*
 * Builds and positions the visual parts of the spreadsheet control for the active sheet, and keeps
 * the scroll bars in step with the panes. CreateControls makes one pane per pane row and column of
 * the sheet's layout manager. It adds a vertical scroll bar per pane row, a horizontal one per
 * pane column inside a bottom grid beside the sheet tabs, and split bars only for a split,
 * unfrozen sheet; ClearControls drops all of these so the next measure builds them again.
 * MeasureOverride creates the parts lazily, and ArrangeOverride sizes the bars to the rendered
 * panes, then resets each bar from its pane unless layout is suspended. Scroll, ScrollPixel and
 * MoveSplit turn bar and splitter input into pane positions, and the two GetCell overloads map
 * points back to areas and model cells.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Controls;
using GrapeCity.Wpf.SpreadSheet.Views;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using Reference = GrapeCity.Spreadsheet.Reference;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// How the control lays out its parts: the panes of the active sheet, a vertical scroll bar per
    /// pane row on the right, and at the bottom the sheet tabs, the splitter between tabs and
    /// scroll bars, and a horizontal scroll bar per pane column.
    /// </summary>
    public partial class BelnoRex
    {
        /// <summary>
        /// Holds the grid of panes; set by CreateControls and set back to null by ClearControls.
        /// </summary>
        private PaneContainer _paneContainer;
        /// <summary>
        /// Sits in the third column of the bottom grid and has one column per pane column;
        /// ArrangeOverride rewrites those column widths as star values to match the rendered panes.
        /// </summary>
        private Grid _horizontalScrollBarGrid;

        /// <summary>
        /// Builds the panes and bars for the active sheet's pane layout.
        /// </summary>
        private void CreateControls()
        {
            Worksheet sheet = ActiveSheet;
            // Without an active sheet nothing is built and no part field is set.
            if (sheet == null)
            {
                return;
            }
            var layoutManager = sheet.LayoutManager;
            // Both counts are at least 1, so a sheet without panes still gets a single pane and
            // one bar in each direction.
            int rows = Math.Max(1, layoutManager.GetVerticalPaneCount());
            int columns = Math.Max(1, layoutManager.GetHorizontalPaneCount());

            var panes = new Pane[rows, columns];
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    // Each pane is given its pane row and column index.
                    panes[r, c] = new SpreadsheetPane(this, r, c);
                }
            }
            _paneContainer = new PaneContainer();
            _paneContainer.SetPanes(panes);
            _panes = panes;
            // Added before every bar, so the scroll bars and split bars added later draw above the
            // panes.
            Children.Add(_paneContainer);

            _verticalScrollBars = new SpreadScrollBar[rows];
            for (int r = 0; r < rows; r++)
            {
                // Bar r carries its pane row index, and SynchronizeScrollBar sets bar r from pane
                // row r.
                var bar = new SpreadScrollBar(this, Orientation.Vertical, r);
                _verticalScrollBars[r] = bar;
                Children.Add(bar);
            }

            _horizontalScrollBarGrid = new Grid();
            _horizontalScrollBars = new SpreadScrollBar[columns];
            for (int c = 0; c < columns; c++)
            {
                // One grid column per horizontal bar; the columns start equal and ArrangeOverride
                // later sets them from the pane widths.
                _horizontalScrollBarGrid.ColumnDefinitions.Add(new ColumnDefinition());
                var bar = new SpreadScrollBar(this, Orientation.Horizontal, c);
                Grid.SetColumn(bar, c);
                _horizontalScrollBars[c] = bar;
                _horizontalScrollBarGrid.Children.Add(bar);
            }

            // A split (not frozen) sheet shows a bar between its panes.
            bool split = !sheet.View.FreezePanes;
            // Only one split bar is made per direction, however many pane rows or columns there
            // are. Each array stays null when there is nothing to split, and ArrangeOverride tests
            // for null and places element 0 at the edge of the first pane.
            _horizontalSplitViewers = split && rows > 1 ? new[] { new SplitBar(true) } : null;
            _verticalSplitViewers = split && columns > 1 ? new[] { new SplitBar(false) } : null;
            // A null array is treated as empty, so both loops run without their own null check.
            foreach (SplitBar bar in (SplitBar[])_horizontalSplitViewers ?? Array.Empty<SplitBar>())
            {
                Children.Add(bar);
            }
            foreach (SplitBar bar in (SplitBar[])_verticalSplitViewers ?? Array.Empty<SplitBar>())
            {
                Children.Add(bar);
            }

            _bottomGrid = new Grid();
            double ratio = WorkbookInternal.SheetTabRatio;
            // NaN, or a stored ratio outside the open range 0 to 1, would give a zero or negative
            // star column, so it falls back to 0.6. With 0.6 the tabs take 60% and the horizontal
            // bars 40% of the bottom width left after the 4-pixel splitter column.
            if (double.IsNaN(ratio) || ratio <= 0 || ratio >= 1)
            {
                ratio = 0.6;
            }
            _bottomGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(ratio, GridUnitType.Star) });
            _bottomGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4) });
            _bottomGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1 - ratio, GridUnitType.Star) });
            _tabStrip = new TabStrip(this);
            Grid.SetColumn(_tabStrip, 0);
            _tabStripGridSplitter = new GridSplitter
            {
                Width = 4,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                ResizeDirection = GridResizeDirection.Columns,
            };
            _tabStripGridSplitter.DragStarted += TabStripGridSplitter_DragStarted;
            _tabStripGridSplitter.DragDelta += TabStripGridSplitter_DragDelta;
            _tabStripGridSplitter.DragCompleted += TabStripGridSplitter_DragCompleted;
            Grid.SetColumn(_tabStripGridSplitter, 1);
            Grid.SetColumn(_horizontalScrollBarGrid, 2);
            _bottomGrid.Children.Add(_tabStrip);
            _bottomGrid.Children.Add(_tabStripGridSplitter);
            _bottomGrid.Children.Add(_horizontalScrollBarGrid);
            Children.Add(_bottomGrid);

            // Runs last, once every part exists; it is passed true when no cell is being edited.
            UpdateStructureStatus(!IsEditing);
        }

        /// <summary>
        /// Moves the split between the panes to the row (horizontal bar) or column under a
        /// position of the control, counted from the first pane's first cell; at or before it
        /// the split goes.
        /// </summary>
        internal void MoveSplit(bool horizontal, double position)
        {
            Worksheet sheet = ActiveSheet;
            SpreadsheetPane pane = GetPane(0, 0);
            if (sheet == null || pane == null)
            {
                return;
            }
            // Takes the origin of the first pane's cell viewport in control coordinates, so the
            // position is measured from its first shown cell and not from the headers.
            Point origin = pane.Viewport.TranslatePoint(new Point(), this);
            double distance = position - (horizontal ? origin.Y : origin.X);
            LayoutModel model = horizontal ? LayoutData.GetRowLayoutModel(ViewportType.Cell) : LayoutData.GetColumnLayoutModel(ViewportType.Cell);
            // FindIndex looks up the view index under that distance in the cell layout. The result
            // is clamped to 0..Count-1 and turned into a model index with GetModelIndex. A
            // distance at or before the origin, or an empty layout, gives 0, which is index 0.
            int index = distance <= 0 || model.Count == 0 ? 0 : model.GetModelIndex(Math.Max(0, Math.Min(model.Count - 1, model.FindIndex(0, distance))));
            if (horizontal)
            {
                sheet.View.SplitRow = index;
            }
            else
            {
                sheet.View.SplitColumn = index;
            }
            Invalidate(false, false);
        }

        /// <summary>
        /// Drops the panes and bars; the next measure builds them for the sheet shown then. An
        /// editor hosted by the control itself stays.
        /// </summary>
        private void ClearControls()
        {
            // The editor stays when it is one of the children. Every other child is removed,
            // walking backwards so that a removal does not shift the indices still to visit.
            FrameworkElement editor = EditingControl;
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                if (!ReferenceEquals(Children[i], editor))
                {
                    Children.RemoveAt(i);
                }
            }
            // Every part reference is cleared so that none points at a removed element and
            // CreateControls starts from nothing.
            _paneContainer = null;
            _panes = null;
            _horizontalScrollBars = null;
            _verticalScrollBars = null;
            _horizontalSplitViewers = null;
            _verticalSplitViewers = null;
            _horizontalScrollBarGrid = null;
            _bottomGrid = null;
            _tabStrip = null;
            _tabStripGridSplitter = null;
        }

        /// <summary>
        /// Width kept free on the right for the vertical bars; it is 0 when they are hidden, so the
        /// panes take the full width.
        /// </summary>
        private double VerticalBarWidth => ShowVerticalScroll ? SystemParameters.VerticalScrollBarWidth : 0;

        /// <summary>
        /// Height of the bottom strip. The horizontal bars and the sheet tabs share that strip, so
        /// it is kept while either is shown and is 0 only when both are off.
        /// </summary>
        private double BottomBarHeight => ShowHorizontalScroll || ShowSheetTabs ? SystemParameters.HorizontalScrollBarHeight : 0;

        protected override Size MeasureOverride(Size constraint)
        {
            // Parts are built on the first measure that has a workbook, and again on the first
            // measure after ClearControls.
            if (!ControlsCreated && WorkbookInternal != null)
            {
                CreateControls();
            }
            // An unbounded constraint gets a fallback of 400 by 300, so the control never reports
            // an infinite size.
            double width = double.IsInfinity(constraint.Width) ? 400 : constraint.Width;
            double height = double.IsInfinity(constraint.Height) ? 300 : constraint.Height;
            if (ControlsCreated)
            {
                // Panes get what is left after the right bar column and the bottom strip; Math.Max
                // keeps this at 0 when the control is smaller than the bars.
                double paneWidth = Math.Max(0, width - VerticalBarWidth);
                double paneHeight = Math.Max(0, height - BottomBarHeight);
                _paneContainer.Measure(new Size(paneWidth, paneHeight));
                foreach (SpreadScrollBar bar in _verticalScrollBars)
                {
                    bar.Measure(new Size(VerticalBarWidth, paneHeight));
                }
                _bottomGrid.Measure(new Size(paneWidth, BottomBarHeight));
            }
            // Children not measured above, such as the split bars or a hosted editor, are measured
            // against the whole control, so every child has a valid measure before arrange.
            foreach (UIElement child in Children)
            {
                if (!child.IsMeasureValid)
                {
                    child.Measure(new Size(width, height));
                }
            }
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // There is nothing to place until CreateControls has run.
            if (!ControlsCreated)
            {
                return arrangeSize;
            }
            double barWidth = VerticalBarWidth;
            double barHeight = BottomBarHeight;
            double paneWidth = Math.Max(0, arrangeSize.Width - barWidth);
            double paneHeight = Math.Max(0, arrangeSize.Height - barHeight);
            _paneContainer.Arrange(new Rect(0, 0, paneWidth, paneHeight));

            // Vertical bars follow the heights of the pane rows; horizontal bars the pane columns.
            double y = 0;
            for (int r = 0; r < _verticalScrollBars.Length; r++)
            {
                // The pane container was arranged just before, so the panes' RenderSize is
                // current. Each vertical bar is as tall as the first pane in its row and is
                // stacked from the top, and a missing pane falls back to the whole pane height.
                // For example, pane rows of 120 and 280 pixels put bar 0 at y 0 with height 120
                // and bar 1 at y 120 with height 280.
                double rowHeight = GetPane(r, 0)?.RenderSize.Height ?? paneHeight;
                _verticalScrollBars[r].Visibility = barWidth > 0 ? Visibility.Visible : Visibility.Collapsed;
                _verticalScrollBars[r].Arrange(new Rect(paneWidth, y, barWidth, rowHeight));
                y += rowHeight;
            }
            for (int c = 0; c < _horizontalScrollBars.Length; c++)
            {
                double columnWidth = GetPane(0, c)?.RenderSize.Width ?? paneWidth;
                // The horizontal bars are not arranged one by one. Their grid columns get star
                // widths in proportion to the rendered pane widths, so panes 300 and 100 wide give
                // the bars a 3:1 share of the bar column.
                _horizontalScrollBarGrid.ColumnDefinitions[c].Width = new GridLength(columnWidth, GridUnitType.Star);
                _horizontalScrollBars[c].Visibility = ShowHorizontalScroll ? Visibility.Visible : Visibility.Collapsed;
            }
            _tabStrip.Visibility = ShowSheetTabs ? Visibility.Visible : Visibility.Collapsed;
            // The bottom strip spans only the pane width, which leaves the corner under the
            // vertical bars empty.
            _bottomGrid.Arrange(new Rect(0, paneHeight, paneWidth, barHeight));

            if (_horizontalSplitViewers != null)
            {
                // Each split bar is 4 pixels thick and centred on the edge of the first pane; a
                // first pane 150 high puts the bar from y 148 to y 152.
                double splitY = GetPane(0, 0).RenderSize.Height;
                _horizontalSplitViewers[0].Arrange(new Rect(0, splitY - 2, paneWidth, 4));
            }
            if (_verticalSplitViewers != null)
            {
                double splitX = GetPane(0, 0).RenderSize.Width;
                _verticalSplitViewers[0].Arrange(new Rect(splitX - 2, 0, 4, paneHeight));
            }

            FrameworkElement editor = EditingControl;
            if (editor != null && ReferenceEquals(editor.Parent, this))
            {
                editor.Arrange(new Rect(0, 0, 0, 0));
            }

            // While layout is suspended the bars keep their values. Otherwise each bar is reset
            // from its pane now that the viewports have their final size.
            if (!_suspendLayout)
            {
                for (int r = 0; r < _verticalScrollBars.Length; r++)
                {
                    SynchronizeScrollBar(r, GetPane(r, 0)?.Viewport.ActualHeight ?? 0, false);
                }
                for (int c = 0; c < _horizontalScrollBars.Length; c++)
                {
                    SynchronizeScrollBar(c, GetPane(0, c)?.Viewport.ActualWidth ?? 0, true);
                }
            }
            // The request to bring the active sheet's tab into view waits until the tab strip has
            // been arranged, and then runs once.
            if (_pendingShowActiveSheet)
            {
                _pendingShowActiveSheet = false;
                _tabStrip.ShowActiveSheet();
            }
            return arrangeSize;
        }

        /// <summary>
        /// Sets a scroll bar from its pane: range over every row (column), value at the first shown
        /// one, thumb as large as the shown part.
        /// </summary>
        private void SynchronizeScrollBar(int index, double viewportLength, bool isHorizontal)
        {
            SpreadScrollBar bar = isHorizontal ? _horizontalScrollBars?[index] : _verticalScrollBars?[index];
            // The bar for pane column c follows the pane in the last pane row of that column, and
            // the bar for pane row r follows the pane in the last pane column of that row.
            SpreadsheetPane pane = isHorizontal ? GetPane(RowViewportCount - 1, index) : GetPane(index, ColumnViewportCount - 1);
            if (bar == null || pane == null)
            {
                return;
            }
            LayoutModel model = isHorizontal ? LayoutData.GetColumnLayoutModel(ViewportType.Cell) : LayoutData.GetRowLayoutModel(ViewportType.Cell);
            Viewport viewport = pane.Viewport;
            // first and last are the view indices of the viewport's first and last shown row or
            // column; a negative first row counts as 0.
            int first = isHorizontal ? viewport.Column : Math.Max(0, viewport.Row);
            int last = isHorizontal ? viewport.Column2 : viewport.Row2;
            // Maximum is the last view index and ViewportSize the number shown. With 100 rows and
            // rows 10 to 29 shown, the bar runs 0..99 with a 20-row thumb at value 10, and a page
            // step of 19 keeps one row in view.
            bar.Maximum = Math.Max(0, model.Count - 1);
            bar.ViewportSize = Math.Max(1, last - first + 1);
            bar.LargeChange = Math.Max(1, last - first);
            bar.SmallChange = 1;
            // The bar is enabled only when both the control and the pane allow scrolling in that
            // direction.
            bar.IsEnabled = isHorizontal ? HorizontalScrollable && pane.IsHorizontalScrollable : VerticalScrollable && pane.IsVerticalScrollable;
            bar.SetValueInternal(first);
        }

        /// <summary>
        /// Scrolls a pane row (or column) so the given view index comes first; the new data row may
        /// be index -1 (above) or the row count (below).
        /// </summary>
        internal void Scroll(int paneIndex, int viewIndex, bool isHorizontal)
        {
            Worksheet sheet = ActiveSheet;
            if (sheet == null || !ControlsCreated)
            {
                return;
            }
            LayoutModel model = isHorizontal ? LayoutData.GetColumnLayoutModel(ViewportType.Cell) : LayoutData.GetRowLayoutModel(ViewportType.Cell);
            int modelIndex;
            // A view index outside the layout goes to an edge. Horizontally it becomes the model
            // index of the last view column, at least 0; vertically it becomes sheet.RowCount on
            // either side.
            if (viewIndex < 0 || viewIndex >= model.Count)
            {
                modelIndex = isHorizontal ? Math.Max(0, model.GetModelIndex(Math.Max(0, model.Count - 1))) : sheet.RowCount;
                if (viewIndex < 0 && !isHorizontal)
                {
                    modelIndex = sheet.RowCount;
                }
            }
            else
            {
                modelIndex = model.GetModelIndex(viewIndex);
            }
            if (isHorizontal)
            {
                // The scroll goes through the pane in the last pane row (for a column) or the last
                // pane column (for a row), the same pane SynchronizeScrollBar reads. -1 is passed
                // for the direction not being scrolled, and the target is placed top-left.
                ScrollToCell(RowViewportCount - 1, paneIndex, -1, modelIndex, ScrollMode.TopLeft);
            }
            else
            {
                ScrollToCell(paneIndex, ColumnViewportCount - 1, modelIndex, -1, ScrollMode.TopLeft);
            }
        }

        /// <summary>
        /// Scrolls a pane row (or column) to a layout position in pixels: the row at that position
        /// comes first and the rest is its pixel offset.
        /// </summary>
        internal void ScrollPixel(int paneIndex, double position, bool towardsStart, bool isHorizontal, bool refresh)
        {
            Worksheet sheet = ActiveSheet;
            if (sheet == null || !ControlsCreated)
            {
                return;
            }
            LayoutModel model = isHorizontal ? LayoutData.GetColumnLayoutModel(ViewportType.Cell) : LayoutData.GetRowLayoutModel(ViewportType.Cell);
            if (model.Count == 0)
            {
                return;
            }
            // A negative position counts as 0, which always selects the first row or column.
            position = Math.Max(0, position);
            int index = position <= 0 ? 0 : model.FindIndex(0, position);
            // A negative index from FindIndex selects the last row or column.
            if (index < 0)
            {
                index = model.Count - 1;
            }
            double start = model.GetStartPostion(index);
            // If the found row starts after the position, the previous row is used so that the
            // pixel offset is not negative.
            if (start > position && index > 0)
            {
                index--;
                start = model.GetStartPostion(index);
            }
            // The layout is measured at the zoom, while the pane keeps its offset unzoomed.
            int offset = (int)Math.Round((position - start) * 100.0 / sheet.View.ZoomScale);
            var layoutManager = sheet.LayoutManager;
            if (isHorizontal)
            {
                // Writing the pane's first column and its offset into the layout manager is the
                // scroll itself; panes are redrawn here only when refresh is set.
                layoutManager.SetPaneColumn(paneIndex, model.GetModelIndex(index));
                layoutManager.SetPaneOffsetX(paneIndex, offset);
            }
            else
            {
                layoutManager.SetPaneRow(paneIndex, model.GetModelIndex(index));
                layoutManager.SetPaneOffsetY(paneIndex, offset);
            }
            if (refresh)
            {
                // Every pane that shares that pane column (or row) is refreshed, because they read
                // the same layout-manager position. Arrange is then invalidated, which resets the
                // bars.
                for (int i = 0; i < (isHorizontal ? RowViewportCount : ColumnViewportCount); i++)
                {
                    (isHorizontal ? GetPane(i, paneIndex) : GetPane(paneIndex, i))?.Refresh();
                }
                InvalidateArrange();
            }
        }

        /// <summary>
        /// Scrolls the active pane just enough to show the active cell.
        /// </summary>
        public void ScrollToActiveCell()
        {
            Worksheet sheet = ActiveSheet;
            if (sheet == null || !ControlsCreated)
            {
                return;
            }
            GetActivePane(sheet, out int paneRow, out int paneColumn);
            sheet.View.GetActiveCell(out int row, out int column);
            // The active cell is passed as a one-cell range to the pane the sheet reports as
            // active.
            ScrollToRange(paneRow, paneColumn, row, column, row, column, ScrollMode.Nearest);
        }

        /// <summary>
        /// Where a point of an element inside the control lies: the area and, in the cells, the
        /// model cell and how far the point lies into it.
        /// </summary>
        internal SpreadsheetLocation GetCell(Visual visual, Point position, out int rowOffset, out int columnOffset)
        {
            // No point given (NaN): the cell of the element itself, with the pane row and column
            // that show it, as an element in a cell asks for its own cell.
            if (double.IsNaN(position.X) && visual is UIElement element)
            {
                return GetCell(element, out rowOffset, out columnOffset);
            }
            // Visible panes are tried in row-major order, and the first whose cells or headers
            // contain the point gives the answer.
            rowOffset = columnOffset = 0;
            for (int r = 0; r < RowViewportCount; r++)
            {
                for (int c = 0; c < ColumnViewportCount; c++)
                {
                    SpreadsheetPane pane = GetPane(r, c);
                    if (pane == null || !pane.IsVisible)
                    {
                        continue;
                    }
                    Viewport viewport = pane.Viewport;
                    // The point is converted into the viewport's coordinates unless it is already
                    // given in them.
                    Point point = visual == viewport ? position : visual.TransformToVisual(viewport).Transform(position);
                    // A point past the right or bottom of this viewport belongs to a later pane,
                    // so the search goes on.
                    if (point.X > viewport.ActualWidth || point.Y > viewport.ActualHeight)
                    {
                        continue;
                    }
                    // A point left of or above the cells but inside the pane lies in a header.
                    // Both coordinates negative means the corner, negative Y alone the column
                    // header, otherwise the row header, and row and column are reported as -1.
                    if (point.X < 0 || point.Y < 0)
                    {
                        Point inPane = visual.TransformToVisual(pane).Transform(position);
                        if (inPane.X < 0 || inPane.Y < 0 || inPane.X > pane.ActualWidth || inPane.Y > pane.ActualHeight)
                        {
                            continue;
                        }
                        SpreadsheetAreas header = point.X < 0 && point.Y < 0 ? SpreadsheetAreas.Corner
                            : point.Y < 0 ? SpreadsheetAreas.ColumnHeader : SpreadsheetAreas.RowHeader;
                        return new SpreadsheetLocation(header, -1, -1);
                    }
                    viewport.GetCellLocation(point, out int row, out int column);
                    if (row < 0 || column < 0)
                    {
                        return SpreadsheetLocation.None;
                    }
                    Rect cell = viewport.GetRangeBounds(new Reference(row, column, row, column), false);
                    // The offsets are whole pixels from the cell's top-left corner; a point at y
                    // 37 in a cell that starts at y 20 gives rowOffset 17.
                    rowOffset = (int)(point.Y - cell.Top);
                    columnOffset = (int)(point.X - cell.Left);
                    // The viewport works in view indices, and these are mapped to model indices
                    // before returning.
                    int modelRow = LayoutData.GetRowLayoutModel(ViewportType.Cell).GetModelIndex(row);
                    int modelColumn = LayoutData.GetColumnLayoutModel(ViewportType.Cell).GetModelIndex(column);
                    return new SpreadsheetLocation(SpreadsheetAreas.Cells, modelRow, modelColumn);
                }
            }
            return SpreadsheetLocation.None;
        }

        /// <summary>
        /// Where an element inside the control lies (its top-left corner), and the pane row and
        /// column that show it.
        /// </summary>
        internal SpreadsheetLocation GetCell(UIElement element, out int rowViewportIndex, out int columnViewportIndex)
        {
            // Both indices stay -1 when no pane contains the element.
            rowViewportIndex = columnViewportIndex = -1;
            for (int r = 0; r < RowViewportCount; r++)
            {
                for (int c = 0; c < ColumnViewportCount; c++)
                {
                    SpreadsheetPane pane = GetPane(r, c);
                    if (pane != null && TreeHelper.IsBelongTo(pane, element))
                    {
                        rowViewportIndex = r;
                        columnViewportIndex = c;
                        // The element is located at point (1, 1), just inside its top-left corner.
                        // Passing a real point rather than NaN keeps the other overload from
                        // calling back here.
                        return GetCell(element, new Point(1, 1), out _, out _);
                    }
                }
            }
            return SpreadsheetLocation.None;
        }
    }
}
