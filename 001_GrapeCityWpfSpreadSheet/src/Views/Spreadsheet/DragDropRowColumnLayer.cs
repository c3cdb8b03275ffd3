/*
 * Draws the insertion markers shown while rows or columns are being dragged to a new position. A
 * layer on a column header viewport serves column drags, and any other viewport serves row drags.
 * Draw checks the spread's DraggingBorderInfo: ShowDraggingBorder validates the source and target
 * against the current view and creates two empty triangle polygons, while HideDraggingBorder
 * removes them. The polygons get their points only in ArrangeOverride, which places them at both
 * ends of the boundary where the drop would land. Scroll and Clear empty Children so that the next
 * MeasureOverride calls Draw again.
 */
using GrapeCity.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    internal sealed class DragDropRowColumnLayer : UILayer
    {
        #region Fields

        /// <summary>
        /// Holds the marker polygons between Draw and ArrangeOverride. Null means no drag is shown,
        /// and an empty list means a drag of the other orientation or a rejected drop.
        /// </summary>
        private List<Shape>? _draggingPath = null;
        /// <summary>
        /// Set once from the viewport type and compared with DragDropMode, so only the layer of the
        /// matching orientation produces markers.
        /// </summary>
        internal bool IsColumn;

        #endregion

        internal DragDropRowColumnLayer(Viewport viewport)
            : base(viewport)
        {
            IsColumn = viewport is ColumnHeaderViewport;
            // Aliased edge mode turns off antialiasing so the small markers render with crisp
            // pixel edges.
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
        }

        #region Methods

        public override void Draw(PaintingContext context, int row, int column, int row2, int column2, Size availableSize)
        {
            var viewport = Viewport;
            // Both casts throw if the viewport's sheet is not a SubWorksheet owned by a Worksheet.
            var subsheet = (SubWorksheet)viewport.Worksheet;
            var worksheet = (Worksheet)subsheet.Owner;

            var spread = viewport.Spread;
            // A drag on another worksheet leaves this layer as it is, including any shapes it
            // already holds.
            if (spread.WorkingWorksheet != null && spread.WorkingWorksheet != worksheet)
            {
                return;
            }

            var info = spread.DraggingBorderInfo;
            if (info != null)
            {
                this.ShowDraggingBorder(info);
            }
            else
            {
                this.HideDraggingBorder();
            }

            // The null-conditional yields null when no list exists, which compares false, so
            // nothing is added after HideDraggingBorder.
            if (_draggingPath?.Count > 0)
            {
                foreach (Shape path in _draggingPath)
                {
                    Children.Add(path);
                }
            }
        }

        /// <summary>
        /// Rebuilds the marker list from scratch, removing old shapes from Children first so Draw
        /// never adds one twice. Valid becomes true for a matching drag and false on any path
        /// through the invalid label. A drag of the other orientation returns true with an empty
        /// list and leaves Valid as it was.
        /// </summary>
        private bool ShowDraggingBorder(DraggingBorderInfo draggingBorderInfo)
        {
            if (_draggingPath == null)
            {
                _draggingPath = new List<Shape>();
            }
            else
            {
                foreach (Shape path in _draggingPath)
                {
                    this.Children.Remove(path);
                }
                _draggingPath.Clear();
            }

            var dragDropMode = draggingBorderInfo._dragDropMode;
            if ((dragDropMode == DragDropMode.Column && IsColumn) || (dragDropMode == DragDropMode.Row && !IsColumn))
            {
                draggingBorderInfo.Valid = true;
                Viewport viewport = Viewport;

                #region FromRange

                var range = draggingBorderInfo.ModelRange;

                var firstRow = range.Row;
                var occuraRow = range.Row2;
                LayoutData layoutData = Viewport.Spread.LayoutData;
                LayoutModel rowModel = layoutData.GetRowLayoutModel(ViewportType.Cell);
                // Row mapping is skipped entirely when range.Row equals int.MaxValue - 1.
                if (firstRow != int.MaxValue - 1)
                {
                    // get indexes in the view
                    if (rowModel.GetViewIndexes(ref firstRow, ref occuraRow) == false)
                    {
                        // visible count
                        var visibleCount = rowModel.Count;
                        // Ends that GetViewIndexes reports as negative are bitwise complements, so
                        // ~ recovers a position, e.g. -4 becomes 3. A recovered index greater than
                        // the visible count rejects the drop, while having no visible rows only
                        // sets both ends to -1 and continues.
                        if (visibleCount == 0) firstRow = occuraRow = -1; // invalid range because there no rows on the view
                        else
                        {
                            if (firstRow < 0)
                            {
                                firstRow = ~firstRow;
                                if (firstRow > visibleCount) goto invalid;
                            }
                            if (occuraRow < 0)
                            {
                                occuraRow = ~occuraRow;
                                if (occuraRow > visibleCount) goto invalid;
                            }
                        }
                    }
                }

                var firstColumn = range.Column;
                // Unlike the row, a negative model column is complemented before it is mapped to
                // the view.
                if (firstColumn < 0)
                {
                    firstColumn = ~firstColumn;
                }

                var occuraColumn = range.Column2;
                LayoutModel columnModel = layoutData.GetColumnLayoutModel(ViewportType.Cell);
                if (columnModel.GetViewIndexes(ref firstColumn, ref occuraColumn) == false)
                {
                    // visible count
                    var visibleCount = columnModel.Count;
                    // Same handling as rows: zero visible columns sets both ends to -1 without
                    // rejecting, and a recovered end past the count jumps to invalid.
                    if (visibleCount == 0) firstColumn = occuraColumn = -1; // invalid range because there no columns on the view
                    else
                    {
                        if (firstColumn < 0)
                        {
                            firstColumn = ~firstColumn;
                            if (firstColumn > visibleCount) goto invalid;
                        }
                        if (occuraColumn < 0)
                        {
                            occuraColumn = ~occuraColumn;
                            if (occuraColumn > visibleCount) goto invalid;
                        }
                    }
                }

                #endregion

                #region TargetRange

                var range2 = draggingBorderInfo.SourceRange;

                if (IsColumn)
                {
                    // A negative view index for the target is complemented to the position it
                    // would occupy.
                    var targetViewIndex = columnModel.GetViewIndex(draggingBorderInfo.CurrentModelColumn);
                    if (targetViewIndex < 0)
                    {
                        targetViewIndex = ~targetViewIndex;
                    }

                    var checkFirstColumn = range2.Column;
                    var checkOccuraColumn = range2.Column2;
                    // The drop is rejected when GetViewIndexes returns false for the source, when
                    // the target lies inside the source, or when the target is the slot right
                    // after the source and that slot equals the visible count. Example: source
                    // view columns 3 to 5 with 6 visible columns rejects targets 3, 4, 5 and 6;
                    // with 10 visible columns target 6 passes.
                    if (!columnModel.GetViewIndexes(ref checkFirstColumn, ref checkOccuraColumn)
                        || checkFirstColumn <= targetViewIndex && targetViewIndex <= checkOccuraColumn
                        || (
                        checkOccuraColumn <= targetViewIndex
                        && (checkOccuraColumn + 1 > targetViewIndex
                        || checkOccuraColumn + 1 == targetViewIndex && targetViewIndex == columnModel.Count)
                        )
                        )
                    {
                        goto invalid;
                    }
                }
                else
                {
                    // The row branch applies the same target rules using the row model.
                    var targetViewIndex = rowModel.GetViewIndex(draggingBorderInfo.CurrentModelRow);
                    if (targetViewIndex < 0)
                    {
                        targetViewIndex = ~targetViewIndex;
                    }

                    var checkFirstRow = range2.Row;
                    var checkOccuraRow = range2.Row2;
                    if (!rowModel.GetViewIndexes(ref checkFirstRow, ref checkOccuraRow)
                        || checkFirstRow <= targetViewIndex && targetViewIndex <= checkOccuraRow
                        || (
                        checkOccuraRow <= targetViewIndex
                        && (checkOccuraRow + 1 > targetViewIndex
                        || checkOccuraRow + 1 == targetViewIndex && targetViewIndex == rowModel.Count)
                        )
                        )
                    {
                        goto invalid;
                    }
                }
                #endregion


                // Both triangles share one brush taken from the skin's default selection border
                // color, and their point collections stay empty until ArrangeOverride fills them.
                var dragDropPath1 = new Polygon();
                var color = new SolidColorBrush(viewport.Spread.SpreadSkin.DefaultSelectionBorderColor);
                dragDropPath1.Fill = color;

                var dragDropPath2 = new Polygon();
                dragDropPath2.Fill = color;

                _draggingPath.Add(dragDropPath1);
                _draggingPath.Add(dragDropPath2);
                RenderOptions.SetEdgeMode(dragDropPath1, EdgeMode.Aliased);
                RenderOptions.SetEdgeMode(dragDropPath2, EdgeMode.Aliased);

                return true;

            // Reached by goto from any range check. The list stays empty, so no marker is drawn.
            invalid:
                draggingBorderInfo.Valid = false;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Setting the list to null, rather than just clearing it, makes Draw and ArrangeOverride
        /// skip the markers until a drag is shown again.
        /// </summary>
        private void HideDraggingBorder()
        {
            if (_draggingPath != null)
            {
                foreach (Shape path in _draggingPath)
                {
                    this.Children.Remove(path);
                }
                _draggingPath = null;
            }
        }

        /// <summary>
        /// Any scroll removes the markers from Children, and the now empty Children lets the next
        /// MeasureOverride call Draw to rebuild them.
        /// </summary>
        public override void Scroll(PaintingContext context, int oldIndex, int oldIndex2, int newIndex, int newIndex2, bool isHorizontal, double offset = 0)
        {
            this.Children.Clear();
        }

        /// <summary>
        /// Ignores the given range and removes every child, for the same redraw reason as Scroll.
        /// </summary>
        public override void Clear(int row, int column, int row2, int column2)
        {
            this.Children.Clear();
        }
        #endregion

        protected override Size MeasureOverride(Size availableSize)
        {
            // Drawing only when Children is empty keeps repeated measure passes from adding the
            // shapes again. The layer always claims the full available size.
            if (Children.Count == 0)
            {
                var viewport = this.Viewport;

                var context = new PaintingContext(this.Viewport);
                Draw(context, viewport.Row, viewport.Column, viewport.Row2, viewport.Column2, availableSize);
            }
            return availableSize;
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Polygons enter the list only on the accepted path of ShowDraggingBorder, so a
            // non-empty list means the last drawn drag was accepted.
            if (_draggingPath != null && _draggingPath.Count > 0)
            {
                var viewport = Viewport;
                var info = Spread.DraggingBorderInfo;
                MousePositionOnCellPart position = info.MousePositionOnCellPart;

                if (info._dragDropMode == DragDropMode.Column && this.IsColumn)
                {
                    var currentColumn = info.CurrentModelColumn;
                    var sourceRange = info.SourceRange;
                    // The marker goes on the left edge of a view column. Dragging past the
                    // source's end moves the index one further so the marker sits after the
                    // hovered column. With source columns 2 to 4, pointing at column 6 draws at
                    // the left edge of column 7, while pointing at column 1 draws at the left edge
                    // of column 1.
                    if (currentColumn > sourceRange.Column2)
                    {
                        currentColumn++;
                    }

                    currentColumn = Spread.LayoutData.GetColumnLayoutModel(viewport.ViewportType).GetViewIndex(currentColumn);
                    if (currentColumn < 0)
                    {
                        currentColumn = ~currentColumn;
                    }

                    // The bounds span the viewport's rows for that one column. A zero height
                    // leaves nothing to place, so the polygons keep their previous points.
                    Rect bounds = viewport.GetRangeBounds(new Reference(viewport.Row, currentColumn, viewport.Row2, currentColumn), true);
                    if (bounds.Height != 0)
                    {
                        // The boundary x is one unit left of the column edge. The top triangle is
                        // 8 units wide and points down 5 units, and the bottom one mirrors it,
                        // pointing up from bounds.Bottom - 1.
                        var left = bounds.Left - 1;

                        var dragDropPath1 = (Polygon)_draggingPath[0];
                        PointCollection points = dragDropPath1.Points;
                        points.Clear();
                        points.Add(new Point(left - 4, bounds.Top));
                        points.Add(new Point(left + 4, bounds.Top));
                        points.Add(new Point(left, bounds.Top + 5));
                        // Each polygon is arranged over the whole layer because its points are
                        // already in layer coordinates.
                        dragDropPath1.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));

                        var dragDropPath2 = (Polygon)_draggingPath[1];
                        points = dragDropPath2.Points;
                        points.Clear();
                        points.Add(new Point(left - 4, bounds.Bottom - 1));
                        points.Add(new Point(left + 4, bounds.Bottom - 1));
                        points.Add(new Point(left, bounds.Bottom - 1 - 5));

                        dragDropPath2.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
                    }
                }
                else if (info._dragDropMode == DragDropMode.Row && !this.IsColumn)
                {
                    var CurrentModelRow = info.CurrentModelRow;
                    var SourceRange = info.SourceRange;
                    // Rows use the same past-the-source increment, so when dragging downward the
                    // marker lands on the top edge of the row after the hovered one.
                    if (CurrentModelRow > SourceRange.Row2)
                    {
                        CurrentModelRow++;
                    }
                    CurrentModelRow = Spread.LayoutData.GetRowLayoutModel(viewport.ViewportType).GetViewIndex(CurrentModelRow);
                    if (CurrentModelRow < 0)
                    {
                        CurrentModelRow = ~CurrentModelRow;
                    }

                    var bounds = viewport.GetRangeBounds(new Reference(CurrentModelRow, viewport.Column, CurrentModelRow, viewport.Column2), true);

                    if (bounds.Width != 0)
                    {
                        // The triangles sit at the left and right ends of the boundary, one unit
                        // above the row, each 8 units tall and pointing 5 units inward.
                        var top = bounds.Top - 1;
                        var dragDropPath1 = (Polygon)_draggingPath[0];
                        PointCollection points = dragDropPath1.Points;
                        points.Clear();
                        points.Add(new Point(bounds.Left, top - 4));
                        points.Add(new Point(bounds.Left, top + 4));
                        points.Add(new Point(bounds.Left + 5, top));
                        dragDropPath1.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));

                        var dragDropPath2 = (Polygon)_draggingPath[1];
                        points = dragDropPath2.Points;
                        points.Clear();
                        points.Add(new Point(bounds.Right - 1, top - 4));
                        points.Add(new Point(bounds.Right - 1, top + 4));
                        points.Add(new Point(bounds.Right - 1 - 5, top));
                        dragDropPath2.Arrange(new Rect(0, 0, finalSize.Width, finalSize.Height));
                    }
                }
            }
            return finalSize;
        }
    }
}
