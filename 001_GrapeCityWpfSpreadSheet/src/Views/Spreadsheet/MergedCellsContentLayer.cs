/*
 * Builds and lays out WPF child elements for the merged and auto-merged cell ranges that a
 * viewport currently displays. For each range, Draw creates a background element, optional
 * conditional-format and content elements and, when area selection applies, a selection overlay.
 * Each element is tagged with its range's position in the combined list (regular ranges first,
 * auto-merged ranges after), and its slot in Children is recorded as background or content.
 * Measure and Arrange map those tags back to ranges to size and place the children. Scroll and
 * Clear decide when the children must be discarded, and the lookups use the same tags to find a
 * cell's element.
 */
using System;
using System.Windows;
using System.Windows.Media;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.CellType;
using System.Collections.Generic;
using GrapeCity.Wpf.SpreadSheet.Controls.Sheet;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    internal sealed class MergedCellsContentLayer : CellsContentLayer
    {
        #region Local Variables

        /// <summary>
        /// Copy of the ranges the children were built from, regular ranges then auto-merged ones.
        /// It is null when nothing is drawn, so Refresh, Clear and Scroll also use it to tell
        /// whether any children exist.
        /// </summary>
        private List<Reference> _displayMergedCells;
        /// <summary>
        /// Positions in Children of content-side elements (content and conditional-format visuals).
        /// Outside CellTypes viewports they are measured one pixel smaller in each direction, and
        /// GetCellDisplayElement searches them.
        /// </summary>
        private List<int> _cellContentIndexes;
        /// <summary>
        /// Positions in Children of background elements (default, cell-type, header and selection
        /// backgrounds). They are measured without the flat reduction and searched for hover
        /// support.
        /// </summary>
        private List<int> _cellBackgroundIndexes;

        #endregion

        #region Constructors

        public MergedCellsContentLayer(Viewport viewport) : base(viewport)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears all three caches together, so they are either all null or all allocated.
        /// </summary>
        private void ResetLocalVariables()
        {
            _displayMergedCells = null;
            _cellContentIndexes = null;
            _cellBackgroundIndexes = null;
        }

        /// <summary>
        /// Does nothing when nothing was drawn. Otherwise it discards the cached ranges and index
        /// lists before delegating to the base class.
        /// </summary>
        internal override void Refresh()
        {
            if (_displayMergedCells != null)
            {
                ResetLocalVariables();
                base.Refresh();
            }
        }

        /// <summary>
        /// If any displayed merged range touches the cleared block, the whole layer is dropped
        /// rather than only the affected children, so the stored child positions cannot go out of
        /// step. Example: a range B2:D4 intersects a clear of C3 alone, so every child is removed.
        /// </summary>
        public override void Clear(int row, int column, int row2, int column2)
        {
            var mergedCells = _displayMergedCells;
            if (mergedCells != null)
            {
                for (int i = 0, length = mergedCells.Count; i < length; i++)
                {
                    if (mergedCells[i].IsIntersected(row, column, row2, column2))
                    {
                        ResetLocalVariables();
                        Children.Clear();
                        InvalidateVisual();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reports cell overflow as unsupported for every merged cell drawn by this layer.
        /// </summary>
        private protected sealed override bool IsSupportedCellOverflow()
        {
            return false;
        }

        /// <summary>
        /// Keeps the existing children when the viewport's merged ranges equal the cached ones, in
        /// the same order, because then only their positions change and a re-arrange is enough.
        /// Otherwise it rebuilds the children for the whole viewport.
        /// </summary>
        public override void Scroll(PaintingContext context, int oldIndex, int oldIndex2, int newIndex, int newIndex2,  bool isHorizontal, double offset = 0)
        {
            var viewport = Viewport;
            var newMergedCells = viewport.DisplayMergedCells;
            var newAutoMergedCells = viewport.DisplayAutoMergedCells;
            var oldMergedCells = _displayMergedCells;
            if (oldMergedCells != null)
            {
                // The combined count must match the cache first. With 3 regular and 2 auto-merged
                // ranges the cache must hold 5 entries: indexes 0–2 are compared with the regular
                // list and 3–4 with the auto-merged list.
                int mergedCellLength = (newMergedCells != null ? newMergedCells.Length : 0) + (newAutoMergedCells != null ? newAutoMergedCells.Length : 0);
                if (mergedCellLength == oldMergedCells.Count)
                {
                    // When regular merged cells exist, they are compared first and then the
                    // auto-merged part that follows them.
                    if(newMergedCells != null)
                    {
                        for (int i = 0; i < newMergedCells.Length; i++)
                        {
                            if (!oldMergedCells[i].Equals(newMergedCells[i]))
                            {
                                goto UpdateContent;
                            }
                        }
                        if (newAutoMergedCells != null)
                        {
                            for (int i = 0; i < newAutoMergedCells.Length; i++)
                            {
                                if (!newAutoMergedCells[i].Equals(oldMergedCells[newMergedCells.Length + i]))
                                {
                                    goto UpdateContent;
                                }
                            }
                        }
                        // The ranges are unchanged and only the offsets moved, so Arrange
                        // recomputes positions from the virtual offsets without a rebuild.
                        InvalidateArrange();
                        return;
                    }
                    else if (newAutoMergedCells != null)
                    {
                        // newMergedCells is always null in this branch, so start is 0.
                        int start = newMergedCells == null ? 0 : newMergedCells.Length;
                        for (int i = 0; i < newAutoMergedCells.Length; i++)
                        {
                            if (!newAutoMergedCells[i].Equals(oldMergedCells[start + i]))
                            {
                                goto UpdateContent;
                            }
                        }
                        InvalidateArrange();
                        return;
                    }
                }
            }

            // Reached when there was no cache, the counts differ or any range differs. A cache
            // that exists always holds at least one range, because Draw resets an empty one, so
            // having no new ranges also fails the count check and lands here.
            UpdateContent:

            if (oldMergedCells != null)
            {
                // Children must be emptied, because Draw returns early while any child exists.
                Children.Clear();
            }

            if (newMergedCells != null || newAutoMergedCells != null)
            {
                // Redraws over the viewport's full row and column span with an unbounded size.
                Draw(context, viewport.Row, viewport.Column, viewport.Row2, viewport.Column2, new Size(double.MaxValue, double.MaxValue));
            }
            else
            {
                // There are no ranges to show, so the cache is cleared and later Scroll, Clear and
                // Refresh calls treat the layer as empty.
                ResetLocalVariables();
            }

            InvalidateVisual();
        }

        /// <summary>
        /// Builds the children only when Children is empty, so callers must clear Children first to
        /// get a redraw. Regular ranges take merge indexes from 0 and auto-merged ones continue
        /// after them, matching the order in which both are appended to the cache.
        /// </summary>
        internal override void Draw(PaintingContext context, int row, int column, int row2, int column2, Size availableSize, Worksheet editingWorksheet)
        {
            // Set even when the early return below skips drawing.
            context._editingWorksheet = editingWorksheet;

            var children = Children;
            if (children.Count > 0) return;

            var mergedCells = _displayMergedCells;
            if (mergedCells != null)
            {
                // The existing lists are reused and emptied, since Children is empty at this point
                // and the positions they held no longer exist.
                mergedCells.Clear();
                _cellContentIndexes.Clear();
                _cellBackgroundIndexes.Clear();
            }
            else
            {
                mergedCells = new List<Reference>();
                _cellContentIndexes = new List<int>();
                _cellBackgroundIndexes = new List<int>();
            }

            var viewport = Viewport;

            var cells = viewport.DisplayMergedCells;
            if (cells != null)
            {
                Draw(context, cells, 0);
                mergedCells.AddRange(cells);
            }

            // Example: 3 regular ranges make the first auto-merged range index 3.
            int startIndex = cells != null ? cells.Length : 0;

            cells = viewport.DisplayAutoMergedCells;
            if (cells != null)
            {
                Draw(context, cells, startIndex);
                mergedCells.AddRange(cells);
            }

            // An empty result is not kept, so a non-null cache always holds at least one range.
            if (mergedCells.Count == 0)
            {
                ResetLocalVariables();
            }
            else
            {
                _displayMergedCells = mergedCells;
            }
        }

        /// <summary>
        /// Appends children for one list of ranges, tagging each with startIndex + i. childIndex
        /// starts at the current child count, so recorded positions stay valid when this runs a
        /// second time for the auto-merged ranges. For each range the order is background, then
        /// conditional-format visual, then content, then selection overlay.
        /// </summary>
        private void Draw(PaintingContext context, Reference[] mergedCells, int startIndex)
        {
            var viewport = Viewport;
            var viewportType = viewport.ViewportType;
            // isCell means the viewport type has any CellTypes flag. isColumnHeader is true for
            // every type except RowHeader, plain cell viewports included.
            bool isCell = (viewportType & ViewportType.CellTypes) > 0;
            bool isColumnHeader = viewportType != ViewportType.RowHeader;
            var spread = viewport.Spread;
            // Selection overlays apply only to CellTypes viewports under the Area merged-selection
            // policy and outside print view.
            bool drawSelectedBackground = isCell && spread._mergedCellSelectionPolicy == MergedCellSelectionPolicy.Area && spread.ViewMode != ViewMode.Print;
            Worksheet worksheet;
            LayoutData layoutData;
            if (drawSelectedBackground)
            {
                // Here the viewport's worksheet is cast to SubWorksheet, and its owner is the
                // worksheet whose selection and dimensions are checked below.
                worksheet = (Worksheet)((SubWorksheet)viewport.Worksheet).Owner;
                layoutData = spread.LayoutData;
            }
            else
            {
                worksheet = null;
                layoutData = null;
            }
            // One brush is shared by every selection overlay created in this call.
            var maskBrush = new SolidColorBrush(viewport.Spread.SpreadSkin.DefaultSelectionBorderColor);

            var viewportData = context.ViewportData;
            var children = Children;
            var childrenContentIndexes = _cellContentIndexes;
            var childrenBackgroundIndexes = _cellBackgroundIndexes;
            int childIndex = children.Count;

            for (int i = 0; i < mergedCells.Length; i++)
            {
                int mergeIndex = startIndex + i;
                int row = mergedCells[i].Row;
                int column = mergedCells[i].Column;
                var cellData = viewportData[row, column];
                var cellType = cellData?.CellType ?? context.DefaultCellType;

                // Without cell data only a default background is added, and only when a
                // normal-style or hover brush exists. Content, conditional format and selection
                // are skipped for that range.
                if (cellData == null)
                {
                    UIElement defaultBackground = DrawDefaultCellBackground(context, row, column , mergeIndex);
                    if (defaultBackground != null)
                    {
                        children.Add(defaultBackground);
                        childrenBackgroundIndexes.Add(childIndex);
                        childIndex++;
                    }
                    continue;
                }

                // always draw background
                var background = cellType.PaintBackground(context, row, column, cellData);
                // When the cell type paints no background, CellTypes viewports get a
                // HeaderMergedCellBackground using the spread background, and other viewports get
                // the default background.
                if (background == null)
                {
                    if (isCell)
                    {
                        var headerMergedCellBackground = new HeaderMergedCellBackground(viewport, row, column,
                            isColumnHeader, spread.Background);
                        headerMergedCellBackground.SetIndex(mergeIndex);
                        background = headerMergedCellBackground;
                    }
                    else
                    {
                        background = DrawDefaultCellBackground(context, row, column, mergeIndex);
                    }
                }
                else
                {
                    // Backgrounds are tagged with the merge index, directly or through a wrapper,
                    // because Measure and Arrange cast every child to IIndexedControlPresenter.
                    if (background is IndexedControlPresenter wrapper)
                    {
                        wrapper.SetIndex(mergeIndex);
                    }
                    else
                    {
                        background = IndexedControlPresenter.Wrap(background, mergeIndex);
                    }
                }

                if (background != null)
                {
                    children.Add(background);
                    childrenBackgroundIndexes.Add(childIndex);
                    childIndex++;
                }

                // Data bars and icon sets get their own visual, recorded with the content indexes
                // so it is sized like content.
                if (cellData.CellFormatInternal.DatabarRule != null ||
                    cellData.CellFormatInternal.IconSetRule != null)
                {
                    var cfVisualizer = new CfVisualizer(context, cellData);
                    cfVisualizer.SetIndex(mergeIndex);
                    children.Add(cfVisualizer);
                    childrenContentIndexes.Add(childIndex);
                    childIndex++;
                    // When only the conditional format is shown, both the content and the
                    // selection overlay are skipped for this range.
                    if (cellData.ShowCfOnly())
                    {
                        continue;
                    }
                }

                // draw content
                var content = cellType.PaintContent(context, row, column, cellData);
                if (content != null)
                {
                    // Content that supports background hover is given the context's hover manager.
                    if (content is IBackgroundHoverSupport hoverSupport)
                    {
                        hoverSupport.HoverManager = context.HoverManager;
                    }

                    if (content is IIndexedControlPresenter indexCell)
                    {
                        indexCell.SetIndex(mergeIndex);
                    }
                    else
                    {
                        var wrapper =
                            IndexedControlPresenter.Wrap(content, mergeIndex);
                        content = wrapper;
                    }

                    // Clipping keeps the content inside the size it is measured to.
                    content.ClipToBounds = true;

                    children.Add(content);
                    childrenContentIndexes.Add(childIndex);
                    childIndex++;
                }

                if (drawSelectedBackground)
                {
                    // Drawing selection background for merged cells
                    bool isAnyCellSelected = viewportType == ViewportType.ColumnHeader
                        ? HeaderSelectionLayer.IsAnyCellInColumnSelected(spread, worksheet, layoutData, column, true, out var selectOverflowed)
                        : HeaderSelectionLayer.IsAnyCellInRowSelected(spread, worksheet, layoutData, row, true, out selectOverflowed);

                    // In ColumnHeader viewports the column decides whether anything is selected,
                    // and in all others the row does. selectOverflowed switches the overlay to the
                    // header selection colour instead of the normal selection background.
                    if (isAnyCellSelected)
                    {
                        bool isCurrentSelection = false;
                        // The overlay is marked current only when there is exactly one selection
                        // and it is a whole-column selection (starting at row 0 and spanning
                        // RowCount rows) containing this column's model index, or the row
                        // equivalent. The view position is converted to a model index through the
                        // Cell layout model.
                        if (worksheet.View.SelectionCount == 1)
                        {
                            var selection = worksheet.View.GetSelection(0);
                            if (isColumnHeader)
                            {
                                if (selection.Row == 0 && selection.RowCount == worksheet.RowCount
                                    && selection.Contains(0, layoutData.GetColumnLayoutModel(ViewportType.Cell).GetModelIndex(column)))
                                {
                                    isCurrentSelection = true;
                                }
                            }
                            else
                            {
                                if (selection.Column == 0 && selection.ColumnCount == worksheet.ColumnCount
                                    && selection.Contains(layoutData.GetRowLayoutModel(ViewportType.Cell).GetModelIndex(row), 0))
                                {
                                    isCurrentSelection = true;
                                }
                            }
                        }

                        var headerMergedCellBackground = new HeaderMergedCellSelectionBackground(viewport, row, column,
                            isColumnHeader,
                            isCurrentSelection,
                            selectOverflowed ? spread.SpreadSkin.DefaultSelectionHeaderBackgroundColor : spread.SpreadSkin.DefaultSelectionBackground,
                            maskBrush);
                        headerMergedCellBackground.SetIndex(mergeIndex);

                        children.Add(headerMergedCellBackground);
                        childrenBackgroundIndexes.Add(childIndex);
                        childIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the background element recorded for the merged range that contains the cell. A
        /// wrapper's first child is checked instead of the wrapper, and null is returned when no
        /// CellBackground is found.
        /// </summary>
        internal override CellBackground FindCellBackgroundHoverSupport(int viewRow, int viewColumn)
        {
            var cellElement = GetCellElement(viewRow, viewColumn, true);
            if (cellElement is CellBackground cellBackground) return cellBackground;

            if (cellElement is IndexedControlPresenter wrapper)
            {
                cellElement = wrapper.Children[0];
                if (cellElement is CellBackground cell) return cell;
            }

            return null;
        }

        /// <summary>
        /// Returns null when neither the normal-style brush nor the hover background is set, so
        /// callers must skip a null result.
        /// </summary>
        private UIElement DrawDefaultCellBackground(PaintingContext context, int row, int column, int mergedCellIndex)
        {
            var background = context.Spread.NormalStyleBrush;
            var mouseOverCellBackground = context.HoverCellBackground;
            if (background != null || mouseOverCellBackground != null)
            {
                var mergedCellDefaultBackground = new CellBackground(Viewport, row, column, background, mouseOverCellBackground);
                mergedCellDefaultBackground.SetIndex(mergedCellIndex);
                return mergedCellDefaultBackground;
            }
            return null;
        }

        /// <summary>
        /// Backgrounds are measured with no flat reduction. Content elements lose one pixel in each
        /// direction, but only outside CellTypes viewports. The constraint is returned unchanged.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            var cellBackgroundIndexes = _cellBackgroundIndexes;
            if (cellBackgroundIndexes != null && cellBackgroundIndexes.Count > 0) Measure(cellBackgroundIndexes, 0, 0);

            var cellContentIndexes = _cellContentIndexes;
            if (cellContentIndexes != null && cellContentIndexes.Count > 0) Measure(cellContentIndexes, 1, 1);

            return constraint;
        }

        /// <summary>
        /// Sizes each listed child from the range its tag points to. Tags below the
        /// ModelMergedCells count address the regular lists; larger ones are shifted down by that
        /// count and address the auto-merged lists. The Display lists supply the sizes, while the
        /// Model lists supply the row and column numbers checked against axis visibility.
        /// </summary>
        private void Measure(List<int> childrenIndexes, int reduceWidth, int reduceHeight)
        {
            var newAutoMergedCells = Viewport.DisplayAutoMergedCells;
            var newMergedCells = Viewport.DisplayMergedCells;
            var oldAutoMergedCells = Viewport.ModelAutoMergedCells;
            var oldMergedCells = Viewport.ModelMergedCells;
            int mergedCellLength = oldMergedCells != null ? oldMergedCells.Length : 0;

            var viewport = Viewport;
            var viewportType = viewport.ViewportType;
            bool isCell = (viewportType & ViewportType.CellTypes) > 0;
            var worksheet = isCell ? (Worksheet)((SubWorksheet)viewport.Worksheet).Owner : viewport.Worksheet;
            bool isColumnHeader = viewportType == ViewportType.ColumnHeader;
            var layoutData = viewport.Spread.LayoutData;
            var rowLayoutModel = layoutData.GetRowLayoutModel(viewportType);
            var columnLayoutModel = layoutData.GetColumnLayoutModel(viewportType);
            bool isNormalView = Spread.ViewMode == ViewMode.Normal;

            var children = Children;
            for (int i = 0, cellCount = childrenIndexes.Count; i < cellCount; i++)
            {
                var child = children[childrenIndexes[i]];
                int mergeIndex = ((IIndexedControlPresenter)child).Index;
                // Once the locals switch to the auto-merged lists they stay switched for the
                // remaining children. This holds because Draw records a regular range's children
                // before any auto-merged ones.
                if (mergeIndex >= mergedCellLength)
                {
                    mergeIndex -= mergedCellLength;
                    newMergedCells = newAutoMergedCells;
                    oldMergedCells = oldAutoMergedCells;
                }
                var mergedCell = newMergedCells[mergeIndex];

                // Full pixel span of the merged columns and rows, taken from this viewport type's
                // layout models.
                double width = columnLayoutModel.GetSize(mergedCell.Column, mergedCell.Column2);
                double height = rowLayoutModel.GetSize(mergedCell.Row, mergedCell.Row2);
                if (isCell)
                {
                    if (isColumnHeader)
                    {
                        // Fetched only in normal view. The isNormalView tests below short-circuit
                        // before it is used, so the null value is never dereferenced.
                        var columnAxisVisibility = isNormalView ? worksheet.LayoutManager.GetColumnAxisVisibility() : null;
                        int col1 = oldMergedCells[mergeIndex].Column;
                        // When the axis visibility between col1-1 and col1 is not empty, 2 pixels
                        // are removed, plus 1 more unless the range starts at column 0. Then,
                        // unless width is already 0, the trailing edge removes 1 pixel when the
                        // span after col2 is empty (or outside normal view), and 3 otherwise.
                        // Example: width 100 at column 5 with both checks non-empty gives 100-3-3
                        // = 94.
                        if (isNormalView && !columnAxisVisibility.IsEmpty(Math.Max(0, col1 - 1), col1))
                        {
                            width = Math.Max(0, width - (2 + (mergedCell.Column > 0 ? 1 : 0)));
                        }
                        if (width != 0)
                        {
                            int col2 = oldMergedCells[mergeIndex].Column2;
                            if (!isNormalView || columnAxisVisibility.IsEmpty(col2, Math.Min(col2 + 1, worksheet.ColumnCount - 1)))
                            {
                                width--;
                            }
                            else
                            {
                                width = Math.Max(0, width - 3);
                            }
                        }

                        // The column-header case always loses one pixel of height.
                        height--;
                    }
                    else
                    {
                        // The row case mirrors the column case on height and always loses one
                        // pixel of width.
                        var rowAxisVisibility = worksheet.LayoutManager.GetRowAxisVisibility();
                        int row1 = oldMergedCells[mergeIndex].Row;
                        if (isNormalView && !rowAxisVisibility.IsEmpty(Math.Max(0, row1 - 1), row1))
                        {
                            height = Math.Max(0, height - (2 + ((mergedCell.Row > 0 ? 1 : 0))));
                        }
                        if (height != 0)
                        {
                            int row2 = oldMergedCells[mergeIndex].Row2;
                            if (!isNormalView || rowAxisVisibility.IsEmpty(row2, Math.Min(row2 + 1, worksheet.RowCount - 1)))
                            {
                                height--;
                            }
                            else
                            {
                                height = Math.Max(0, height - 3);
                            }
                        }

                        width--;
                    }
                }
                else
                {
                    // Other viewports use only the caller's flat reduction.
                    width -= reduceWidth;
                    height -= reduceHeight;
                }
                // Clamped so that the reductions never produce a negative size.
                child.Measure(new Size(Math.Max(0, width), Math.Max(0, height)));

            }
        }

        /// <summary>
        /// Places each child at its range's start position minus the viewport's virtual offset,
        /// using the size chosen in Measure. In CellTypes viewports in normal view, the origin
        /// moves by the same 2 or 3 pixels that Measure removed from the leading edge.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeSize)
        {
            var viewport = Viewport;
            var mergedCells = viewport.DisplayMergedCells;
            var autoMergedCells = Viewport.DisplayAutoMergedCells;
            // With neither list there are no ranges to map the children to, so nothing is
            // arranged.
            if (mergedCells != null || autoMergedCells != null)
            {
                bool isNormalView = Spread.ViewMode == ViewMode.Normal;
                var oldAutoMergedCells = Viewport.ModelAutoMergedCells;
                var oldMergedCells = Viewport.ModelMergedCells;
                int mergedCellLength = oldMergedCells != null ? oldMergedCells.Length : 0;

                var viewportType = viewport.ViewportType;
                bool isCell = (viewportType & ViewportType.CellTypes) > 0;
                var worksheet = isCell ? (Worksheet)((SubWorksheet)viewport.Worksheet).Owner : viewport.Worksheet;
                bool isColumnHeader = viewportType == ViewportType.ColumnHeader;
                var layoutData = viewport.Spread.LayoutData;
                var rowLayoutModel = layoutData.GetRowLayoutModel(viewportType);
                var columnLayoutModel = layoutData.GetColumnLayoutModel(viewportType);

                double verticalOffset = viewport.VirtualRowOffset;
                double horizontalOffset = viewport.VirtualColumnOffset;

                var children = Children;
                for (int i = 0, cellCount = children.Count; i < cellCount; i++)
                {
                    var child = children[i];
                    int mergeIndex = ((IIndexedControlPresenter)child).Index;
                    // Same split as in Measure: tags at or beyond the ModelMergedCells count refer
                    // to the auto-merged lists.
                    if (mergeIndex >= mergedCellLength)
                    {
                        mergeIndex -= mergedCellLength;
                        mergedCells = autoMergedCells;
                        oldMergedCells = oldAutoMergedCells;
                    }
                    var mergedCell = mergedCells[mergeIndex];

                    // Example: a column start of 300 with a horizontal virtual offset of 250 puts
                    // the child at x = 50.
                    double x = columnLayoutModel.GetStartPostion(mergedCell.Column) - horizontalOffset;
                    double y = rowLayoutModel.GetStartPostion(mergedCell.Row) - verticalOffset;
                    if (isCell && isNormalView)
                    {
                        if (isColumnHeader)
                        {
                            var columnAxisVisibility = worksheet.LayoutManager.GetColumnAxisVisibility();
                            int col1 = oldMergedCells[mergeIndex].Column;
                            if (!columnAxisVisibility.IsEmpty(Math.Max(0, col1 - 1), col1))
                            {
                                x += 2 + (mergedCell.Column > 0 ? 1 : 0);
                            }
                        }
                        else
                        {
                            var rowAxisVisibility = worksheet.LayoutManager.GetRowAxisVisibility();
                            int row1 = oldMergedCells[mergeIndex].Row;
                            if (!rowAxisVisibility.IsEmpty(Math.Max(0, row1 - 1), row1))
                            {
                                y += 2 + (mergedCell.Row > 0 ? 1 : 0);
                            }
                        }
                    }
                    var size = child.DesiredSize;
                    child.Arrange(new Rect(x, y, size.Width, size.Height));
                }
            }

            return arrangeSize;
        }

        /// <summary>
        /// The layer draws nothing itself; all of its visuals are child elements.
        /// </summary>
        protected override void OnRender(DrawingContext dc) { }

        /// <summary>
        /// Searches the regular ranges first, then the auto-merged ones with indexes offset by the
        /// regular count, matching the tags Draw assigned.
        /// </summary>
        private DependencyObject GetCellElement(int activeRow, int activeColumn, bool isBackground)
        {
            var cells = Viewport.DisplayMergedCells;
            if (cells != null)
            {
                var mergedCell = GetCellDisplayElement(activeRow, activeColumn, cells, 0, isBackground);
                if (mergedCell != null) return mergedCell;
            }

            int index = cells != null ? cells.Length : 0;
            cells = Viewport.DisplayAutoMergedCells;
            if (cells != null)
                return GetCellDisplayElement(activeRow, activeColumn, cells, index, isBackground);

            return null;
        }

        /// <summary>
        /// Returns the content-side element for the merged range that contains the given cell, or
        /// null.
        /// </summary>
        internal DependencyObject GetCellDisplayElement(int activeRow, int activeColumn)
        {
            return GetCellElement(activeRow, activeColumn, false);
        }

        /// <summary>
        /// For each range containing the cell, scans the chosen index list for the child tagged
        /// with that range's merge index and returns the first match. A range without such a child
        /// is passed over and the search goes on. A wrapper is replaced by its CellPresenter.
        /// </summary>
        private UIElement GetCellDisplayElement(int activeRow, int activeColumn, Reference[] mergedCells, int startIndex, bool isBackground = false)
        {
            var children = Children;
            for (int i = 0, length = mergedCells.Length; i < length; i++)
            {
                if (mergedCells[i].Contains(activeRow, activeColumn))
                {
                    int mergedIndex = i + startIndex;
                    var indexes = isBackground ? _cellBackgroundIndexes : _cellContentIndexes;
                    for (int j = 0, count = indexes.Count; j < count; j++)
                    {
                        var element = children[indexes[j]];
                        var cell = (IIndexedControlPresenter)element;
                        if (cell.Index == mergedIndex)
                        {
                            return element is IndexedControlWrapper wrapper ? wrapper.CellPresenter : element;
                        }
                    }
                }
            }

            return null;
        }

        #endregion

    }
}
