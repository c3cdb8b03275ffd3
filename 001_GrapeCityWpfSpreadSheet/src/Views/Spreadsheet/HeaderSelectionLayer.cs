/*
 * Paints selection state in a row or column header viewport and lets a user start a row or column
 * drag from it. Draw walks the visible header indices and groups neighbours with the same
 * selection state into runs. Each run becomes rectangles in three geometries: a whole row or
 * column highlight, a partial selection fill, and a thin border along the edge facing the cells.
 * The highlight sits in a DragDropRowColumnContainer that supplies the move cursor and the drag
 * consumer. Clear and Scroll empty Children, and MeasureOverride redraws whenever Children is
 * empty. HeaderMergedCellSelectionBackground draws the same fill and border for a merged header
 * cell.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Shapes;
using Reference = GrapeCity.Spreadsheet.Reference;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    internal sealed class HeaderSelectionLayer : UILayer
    {
        /// <summary>
        /// Width in device-independent pixels of the border strip on the header edge next to the
        /// cells. The strip is also stretched by this amount past the run when the selection starts
        /// at the first visible cell.
        /// </summary>
        private const double SelectionBorderThickness = 2;
        /// <summary>
        /// Container for the whole-row or whole-column highlight. It is the only child that can
        /// take mouse input, so it is the drag handle.
        /// </summary>
        private DragDropRowColumnContainer _highlightPath;
        /// <summary>
        /// The partial fill and the border strip are rebuilt on every Draw. Both are set not
        /// hit-testable, so they never intercept the mouse.
        /// </summary>
        private System.Windows.Shapes.Path selectionPath;
        private System.Windows.Shapes.Path selectionBorder;
        /// <summary>
        /// True when this layer sits in a column header viewport; Draw and both drawing helpers
        /// branch on it.
        /// </summary>
        internal bool IsColumn;
        internal HeaderSelectionLayer(Viewport viewport)
            : base(viewport)
        {
            IsColumn = viewport is ColumnHeaderViewport;
            // Aliased edges keep the 1 and 2 pixel rectangles sharp instead of anti-aliasing them
            // across pixel boundaries.
            System.Windows.Media.RenderOptions.SetEdgeMode(this, System.Windows.Media.EdgeMode.Aliased);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Draw runs only when Children is empty, which happens after Clear or Scroll, so a
            // measure pass without a change reuses the existing paths. For columns and ordinary
            // rows, Draw swaps the range passed here for the viewport's own range.
            if (Children.Count == 0)
            {
                Viewport viewport = Viewport;
                PaintingContext context = new PaintingContext(Viewport);
                Draw(context, viewport.Row, viewport.Column, viewport.Row2, viewport.Column2, availableSize);
            }

            return availableSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Rect rect = new Rect(new Point(), finalSize);
            // Draw assigns the three paths together, so checking one tells whether anything has
            // been drawn yet. Each is stretched over the full layer.
            if (_highlightPath != null)
            {
                _highlightPath.Arrange(rect);
                selectionPath.Arrange(rect);
                selectionBorder.Arrange(rect);
            }

            return finalSize;
        }

        /// <summary>
        /// Ignores the range and drops every child, so the next measure pass repaints from scratch.
        /// </summary>
        public override void Clear(int row, int column, int row2, int column2)
        {
            this.Children.Clear();
        }

        public override void Draw(PaintingContext context, int row, int column, int row2, int column2, Size availableSize)
        {
            Viewport viewport = Viewport;
            // The viewport's worksheet is cast to a SubWorksheet, and its Owner is cast to the
            // Worksheet that supplies selection, tables and drawing state.
            GrapeCity.Spreadsheet.SubWorksheet subSheet = (GrapeCity.Spreadsheet.SubWorksheet)viewport.Worksheet;
            GrapeCity.Spreadsheet.Worksheet ownerSheet = (GrapeCity.Spreadsheet.Worksheet)subSheet.Owner;
            BelnoRex spread = viewport.Spread;
            // Nothing is painted when another worksheet is the working worksheet, or when drawing
            // objects on this sheet are selected.
            if (spread.WorkingWorksheet != null && spread.WorkingWorksheet != ownerSheet)
            {
                return;
            }
            if (ownerSheet.Drawing.ContainsSelectedDrawingObjects)
                return;
            // In a row header the row value int.MaxValue - 1 is a special case, painted only while
            // the new row is selected.
            if (!IsColumn && row == int.MaxValue - 1 && !spread.IsNewRowSelected)
                return;

            // highlightGeometry collects runs that are whole rows or columns, selectionGeometry
            // collects runs with only part selected, and selectionBorderGeometry collects the edge
            // strips.
            Path highlightPath = new Path();
            highlightPath.Fill = viewport.Spread.SpreadSkin.DefaultSelectionHeaderBackgroundColor;
            GeometryGroup highlightGeometry = new GeometryGroup();

            selectionPath = new Path();
            selectionPath.Fill = viewport.Spread.SpreadSkin.DefaultSelectionBackground;
            GeometryGroup selectionGeometry = new GeometryGroup();

            selectionBorder = new Path();
            selectionBorder.ClipToBounds = false;
            selectionBorder.Fill = new SolidColorBrush(viewport.Spread.SpreadSkin.DefaultSelectionBorderColor);
            GeometryGroup selectionBorderGeometry = new GeometryGroup();
            // Nonzero fill keeps the places where two border strips overlap filled; with even-odd
            // they would turn into holes.
            selectionBorderGeometry.FillRule = FillRule.Nonzero;

            GrapeCity.Spreadsheet.WorksheetView worksheetView = ownerSheet.View;
            // While the new row is selected, spread._newRowSelection is treated as the single
            // selection, whatever the worksheet view holds.
            int selectionCount = spread.IsNewRowSelected ? 1 : worksheetView.SelectionCount;
            ViewportType viewportType = viewport.ViewportType;

            LayoutData layoutData = spread.LayoutData;
            LayoutModel rowLayoutModel = layoutData.GetRowLayoutModel(viewportType);
            LayoutModel columnLayoutModel = layoutData.GetColumnLayoutModel(viewportType);
            // The cell layout models map between model and view indices for the body of the sheet,
            // while the header models give header positions.
            LayoutModel rowLayoutModelCells = layoutData.GetRowLayoutModel(ViewportType.Cell);
            LayoutModel columnLayoutModelCells = layoutData.GetColumnLayoutModel(ViewportType.Cell);
            SpreadsheetPane pane = (SpreadsheetPane)this.Viewport.Parent;
            Viewport cellViewport = pane.Viewport;
            bool containsMergedCell = cellViewport.DisplayMergedCells != null;

            // The cell pane's top row and left column are clamped to the last sheet index and
            // turned into view indices. The drawing helpers compare the selection's first view row
            // or column with these to decide how far the border strip reaches.
            int viewportTopRow = Math.Min(ownerSheet.LayoutManager.GetPaneRow(cellViewport.PaneRow), ownerSheet.RowCount - 1);
            int viewportLeftCol = Math.Min(ownerSheet.LayoutManager.GetPaneColumn(cellViewport.PaneColumn), ownerSheet.ColumnCount - 1);
            int viewportTopRowIndex = rowLayoutModelCells.GetViewIndex(viewportTopRow);
            int viewportLeftColIndex = columnLayoutModelCells.GetViewIndex(viewportLeftCol);

            // -1 means no run is open; otherwise this holds the first index of the current run.
            int startPaintIndex = -1;

            if (IsColumn)
            {
                // A column header run covers the header's full height: it starts at the top of
                // header row 0, shifted by the vertical scroll offset, and spans the summed size
                // of all header rows.
                double y = rowLayoutModel.GetStartPostion(0);
                y -= viewport.OffsetY;
                double height = rowLayoutModel.GetSize(0, rowLayoutModel.Count - 1);

                column = viewport.Column;
                column2 = viewport.Column2;
                int c = column;
                bool isAnyCellSelectedInEntiredRow = false;
                // Consecutive selected columns with the same whole-column flag join one run; a run
                // is flushed when the flag changes or an unselected column is met. Example:
                // columns 2 and 3 partly selected, 4 a whole column, 5 unselected. c=2 opens a run
                // and 3 continues it. At 4 the run [2,4) is drawn and a whole-column run opens. At
                // 5 the run [4,5) is drawn and closed.
                for (; c <= column2; c++)
                {
                    bool isInEntireSelectedColumn;
                    if (IsAnyCellInColumnSelected(spread, ownerSheet, layoutData, c, containsMergedCell, out isInEntireSelectedColumn))
                    {
                        if (startPaintIndex != -1)
                        {
                            if (isInEntireSelectedColumn == isAnyCellSelectedInEntiredRow)
                            {
                                // keep going
                                continue;
                            }
                            else
                            {
                                // end current selection column header range
                                DrawColumnHeaderSelection(viewport, highlightGeometry, selectionGeometry, selectionBorderGeometry, worksheetView, selectionCount, columnLayoutModel, rowLayoutModelCells, viewportTopRowIndex, y, height, startPaintIndex, c, isAnyCellSelectedInEntiredRow);
                            }
                        }
                        startPaintIndex = c;
                        isAnyCellSelectedInEntiredRow = isInEntireSelectedColumn;
                    }
                    else
                    {
                        if (startPaintIndex != -1)
                        {
                            // end current selection column header range
                            DrawColumnHeaderSelection(viewport, highlightGeometry, selectionGeometry, selectionBorderGeometry, worksheetView, selectionCount, columnLayoutModel, rowLayoutModelCells, viewportTopRowIndex, y, height, startPaintIndex, c, isAnyCellSelectedInEntiredRow);
                            startPaintIndex = -1;
                        }
                    }
                }

                // After the loop c is column2 + 1, so an open run is closed at the last visible
                // column inclusive.
                if (startPaintIndex != -1)
                {
                    DrawColumnHeaderSelection(viewport, highlightGeometry, selectionGeometry, selectionBorderGeometry, worksheetView, selectionCount, columnLayoutModel, rowLayoutModelCells, viewportTopRowIndex, y, height, startPaintIndex, c, isAnyCellSelectedInEntiredRow);
                }
            }
            else
            {
                // A row header run spans the header's full width, from column 0 shifted by the
                // horizontal scroll offset.
                double x = columnLayoutModel.GetStartPostion(0);
                x -= viewport.OffsetX;
                double width = columnLayoutModel.GetSize(0, columnLayoutModel.Count - 1);
                bool isInNewRowCell = spread.IsNewRowSelected && ownerSheet.DataManager.NewRowPosition == GrapeCity.Spreadsheet.NewRowPosition.StartOfRowHeader;
                // For the special row value, the run is the single slot rowLayoutModel.Count when
                // the new row is selected at the start of the row header, and the single slot -1
                // otherwise. DrawRowHeaderSelection sizes both slots with the new-row height.
                if (row == int.MaxValue - 1)
                {
                    if (isInNewRowCell)
                    {
                        row = row2 = rowLayoutModel.Count;
                    }
                    else
                    {
                        row = row2 = -1;
                    }
                }
                else
                {
                    row = viewport.Row;
                    row2 = viewport.Row2;
                    // Without a selected new row, the extra slots are not scanned: a start of -1
                    // becomes 0, or else an end at Count becomes Count - 1.
                    if (!spread.IsNewRowSelected)
                    {
                        if (row == -1)
                        {
                            row = 0;
                        }
                        else if (row2 == rowLayoutModel.Count)
                        {
                            row2--;
                        }
                    }
                }

                int r = row;
                bool isAnyCellSelectedInEntiredRow = false;
                // Same run grouping as the column loop, with the whole-row flag deciding where
                // runs split. r is the exclusive end passed to DrawRowHeaderSelection.
                for (; r <= row2; r++)
                {
                    bool isInEntireSelectedRow;
                    if (IsAnyCellInRowSelected(spread, ownerSheet, layoutData, r, containsMergedCell, out isInEntireSelectedRow))
                    {
                        if (startPaintIndex != -1)
                        {
                            if (isInEntireSelectedRow == isAnyCellSelectedInEntiredRow)
                            {
                                // keep going
                                continue;
                            }
                            else
                            {
                                // end current selection row header range
                                DrawRowHeaderSelection(
                                    viewport, highlightGeometry, selectionGeometry, selectionBorderGeometry,
                                    worksheetView, selectionCount, rowLayoutModel, columnLayoutModelCells,
                                    viewportLeftColIndex, startPaintIndex, x, width, r, isAnyCellSelectedInEntiredRow);
                            }
                        }

                        startPaintIndex = r;
                        isAnyCellSelectedInEntiredRow = isInEntireSelectedRow;
                    }
                    else
                    {
                        if (startPaintIndex != -1)
                        {
                            // end current selection row header range
                            DrawRowHeaderSelection(
                                viewport, highlightGeometry, selectionGeometry, selectionBorderGeometry,
                                worksheetView, selectionCount, rowLayoutModel, columnLayoutModelCells,
                                viewportLeftColIndex, startPaintIndex, x, width, r, isAnyCellSelectedInEntiredRow);
                            startPaintIndex = -1;
                        }
                    }
                }

                // r has passed row2 here, so the last open run ends at row2 inclusive.
                if (startPaintIndex != -1)
                {
                    DrawRowHeaderSelection(
                        viewport, highlightGeometry, selectionGeometry, selectionBorderGeometry,
                        worksheetView, selectionCount, rowLayoutModel, columnLayoutModelCells,
                        viewportLeftColIndex, startPaintIndex, x, width, r, isAnyCellSelectedInEntiredRow);
                }
            }

            highlightPath.Data = highlightGeometry;
            this.selectionPath.Data = selectionGeometry;
            this.selectionPath.IsHitTestVisible = false;
            selectionBorder.Data = selectionBorderGeometry;
            selectionBorder.IsHitTestVisible = false;
            _highlightPath = new DragDropRowColumnContainer(viewport);
            _highlightPath.Child = highlightPath;

            // Dragging from the highlight is enabled only when all of these hold: exactly one
            // selection and no selected new row; a drag mode containing Row or Column, treated as
            // None while editing or modeless selecting; a moveable container; Tables.IsAvailable
            // false for the selection; and a selection of whole columns but not the whole sheet in
            // a column header, or whole rows but not the whole sheet in a row header. Every other
            // path turns hit testing off.
            bool isSingleSelection = worksheetView.SelectionCount == 1;
            if (isSingleSelection && !spread.IsNewRowSelected)
            {
                DragDropMode currentDragDropMode =
                    spread.IsEditing || spread.IsModelessSelecting ? DragDropMode.None : spread._dragDropMode;
                if ((currentDragDropMode & (DragDropMode.Column | DragDropMode.Row)) != DragDropMode.None && _highlightPath.IsMoveable())
                {
                    Reference curSel = worksheetView.GetSelection(0);
                    if (!ownerSheet.Tables.IsAvailable(curSel.Row, curSel.Column, curSel.Row2, curSel.Column2))
                    {
                        if ((IsColumn && ((currentDragDropMode & DragDropMode.Column) != DragDropMode.None && curSel.Row == 0 && curSel.RowCount == ownerSheet.RowCount && curSel.ColumnCount != ownerSheet.ColumnCount)
                            || (!IsColumn && ((currentDragDropMode & DragDropMode.Row) != DragDropMode.None && curSel.Column == 0 && curSel.ColumnCount == ownerSheet.ColumnCount && curSel.RowCount != ownerSheet.RowCount))))
                        {
                            _highlightPath.IsHitTestVisible = true;
                            _highlightPath.Cursor = SpreadCursors.GetCursor(SpreadCursorType.Move);
                        }
                        else
                        {
                            _highlightPath.IsHitTestVisible = false;
                        }
                    }
                    else
                    {
                        _highlightPath.IsHitTestVisible = false;
                    }
                }
                else
                {
                    _highlightPath.IsHitTestVisible = false;
                }
            }
            else
            {
                _highlightPath.IsHitTestVisible = false;
            }

            // The order sets stacking: partial fill at the bottom, highlight container above it,
            // border strip on top.
            this.Children.Add(this.selectionPath);
            this.Children.Add(_highlightPath);
            this.Children.Add(selectionBorder);
        }

        /// <summary>
        /// Adds one row header run, rows startPaintIndex up to but not including r, as a rectangle
        /// in the highlight or selection geometry. It then adds the right-edge border strip when
        /// the selection rules below allow it.
        /// </summary>
        private void DrawRowHeaderSelection(Viewport viewport, GeometryGroup highlightGeometry, GeometryGroup selectionGeometry, GeometryGroup selectionBorderGeometry,
            GrapeCity.Spreadsheet.WorksheetView worksheetView, int selectionCount, LayoutModel rowLayoutModel, LayoutModel columnLayoutModelCells, int viewportLeftCol, int startPaintIndex, double x, double width, int r, bool isEntiredRoww)
        {
            double y;
            double height;
            // Slot Count is placed at that index's end position, and slot -1 sits just above the
            // first row at y = -height. Both use the major worksheet's new-row height.
            if (startPaintIndex == rowLayoutModel.Count)
            {
                GrapeCity.Spreadsheet.Worksheet majorSheet = viewport.GetMajorWorksheet();
                height = viewport.Spread.GetNewRowHeight(majorSheet);
                y = rowLayoutModel.GetEndPostion(startPaintIndex);
            }
            else if (startPaintIndex == -1)
            {
                GrapeCity.Spreadsheet.Worksheet majorSheet = viewport.GetMajorWorksheet();
                height = viewport.Spread.GetNewRowHeight(majorSheet);
                y = -height;
            }
            else if (startPaintIndex == r)
            {
                y = rowLayoutModel.GetStartPostion(startPaintIndex, out height);
            }
            else
            {
                // A multi-row run takes its height from start positions. For example, rows 3 to 5
                // with r = 6 give height = start(6) - start(3).
                y = rowLayoutModel.GetStartPostion(startPaintIndex);
                height = rowLayoutModel.GetStartPostion(r) - y;
            }

            y -= viewport.OffsetY;
            // The fill begins one pixel higher and is one pixel taller, so it overlaps one pixel
            // above the run's top edge.
            var curRect = new Rect(x, y - 1, width, height + 1);
            if (isEntiredRoww)
                highlightGeometry.Children.Add(new RectangleGeometry()
                {
                    Rect = curRect
                });
            else
                selectionGeometry.Children.Add(new RectangleGeometry()
                {
                    Rect = curRect
                });

            // The default border is a 2-pixel-wide vertical strip on the header's right edge, next
            // to the cells, spanning the run.
            var borderRect = new Rect(
                                    curRect.Right - SelectionBorderThickness,
                                    y - 1,
                                    SelectionBorderThickness,
                                    height - 1 + SelectionBorderThickness);
            // With at most one selection, the strip depends on where the selection begins relative
            // to the pane's left visible column; with several selections it is always drawn.
            if (selectionCount <= 1)
            {
                BelnoRex spread = viewport.Spread;
                Reference curSel = spread.IsNewRowSelected ? spread._newRowSelection : worksheetView.GetSelection(0);
                // GetViewIndex may return a negative value, whose bitwise complement is then used
                // as the index, so -4 becomes 3. A Row of -1 makes the span run from view column 0
                // to the last one.
                int selColumn = curSel.Row == -1 ? 0 : columnLayoutModelCells.GetViewIndex(curSel.Column);
                if (selColumn < 0)
                {
                    selColumn = ~selColumn;
                }
                int selColumn2 = curSel.Row == -1 ? columnLayoutModelCells.Count - 1 : columnLayoutModelCells.GetViewIndex(curSel.Column2);
                if (selColumn2 < 0)
                {
                    selColumn2 = ~selColumn2;
                }

                // If the selection starts at the left visible column, the strip grows by
                // SelectionBorderThickness above and below, 4 pixels taller in all, to meet the
                // cell selection border. A selection starting right of that column, or ending
                // before it, gets the plain strip. One that starts left of it and reaches it gets
                // none.
                if (selColumn == viewportLeftCol)
                {
                    borderRect = new Rect(curRect.Right - SelectionBorderThickness, y - SelectionBorderThickness, SelectionBorderThickness, height - 1 + SelectionBorderThickness * 2);

                    selectionBorderGeometry.Children.Add(new RectangleGeometry()
                    {
                        Rect = borderRect
                    });
                }
                else if (selColumn > viewportLeftCol || selColumn2 < viewportLeftCol)
                {
                    selectionBorderGeometry.Children.Add(new RectangleGeometry()
                    {
                        Rect = borderRect
                    });
                }
            }
            else
            {
                selectionBorderGeometry.Children.Add(new RectangleGeometry()
                {
                    Rect = borderRect
                });
            }
        }

        /// <summary>
        /// Column header counterpart of DrawRowHeaderSelection. The run covers columns
        /// startPaintIndex up to but not including c, so columns 2 to 3 with c = 4 give width =
        /// end(3) - start(2). The fill is widened one pixel to the left, and the border is a
        /// 2-pixel horizontal strip along the bottom edge.
        /// </summary>
        private void DrawColumnHeaderSelection(Viewport viewport, GeometryGroup highlightGeometry, GeometryGroup selectionGeometry, GeometryGroup selectionBorderGeometry,
            GrapeCity.Spreadsheet.WorksheetView worksheetView, int selectionCount, LayoutModel columnLayoutModel, LayoutModel rowLayoutModelCells, int viewportTopRow, double y, double height, int startPaintIndex, int c, bool inEntiredColumn)
        {
            double x = columnLayoutModel.GetStartPostion(startPaintIndex);
            double width = columnLayoutModel.GetEndPostion(c - 1) - x;
            x -= viewport.OffsetX;
            Rect curRect = new Rect(x - 1, y, width + 1, height);
            if (inEntiredColumn)
                highlightGeometry.Children.Add(new RectangleGeometry()
                {
                    Rect = curRect
                });
            else
                selectionGeometry.Children.Add(new RectangleGeometry()
                {
                    Rect = curRect
                });

            Rect borderRect = new Rect(x - 1, curRect.Bottom - SelectionBorderThickness, width - 1 + SelectionBorderThickness, SelectionBorderThickness);
            // Same rule as the row case, measured against the pane's top visible row. At that row
            // the strip is widened by SelectionBorderThickness on each side; before or after it
            // the plain strip is drawn; across it none.
            if (selectionCount <= 1)
            {
                BelnoRex spread = viewport.Spread;
                Reference curSel = spread.IsNewRowSelected ? spread._newRowSelection : worksheetView.GetSelection(0);
                int selRow = curSel.Row == -1 ? 0 : rowLayoutModelCells.GetViewIndex(curSel.Row);
                if (selRow < 0)
                {
                    selRow = ~selRow;
                }
                int selRow2 = curSel.Row == -1 ? rowLayoutModelCells.Count - 1 : rowLayoutModelCells.GetViewIndex(curSel.Row2);
                if (selRow2 < 0)
                {
                    selRow2 = ~selRow2;
                }

                if (selRow == viewportTopRow)
                {
                    borderRect = new Rect(x - SelectionBorderThickness, curRect.Bottom - SelectionBorderThickness, width - 1 + SelectionBorderThickness * 2, SelectionBorderThickness);
                    selectionBorderGeometry.Children.Add(new RectangleGeometry()
                    {
                        Rect = borderRect
                    });
                }
                else if (selRow > viewportTopRow || selRow2 < viewportTopRow)
                {
                    selectionBorderGeometry.Children.Add(new RectangleGeometry()
                    {
                        Rect = borderRect
                    });
                }
            }
            else
            {
                selectionBorderGeometry.Children.Add(new RectangleGeometry()
                {
                    Rect = borderRect
                });
            }
        }

        /// <summary>
        /// Reports whether the given view column meets any selection, and through isEntiredColumn
        /// whether some selection covers every row of it. The view index is first mapped to a model
        /// index, and with no selections only column 0 counts as selected. A selection whose
        /// top-left lies in a merged cell that also holds its bottom-right is widened to that
        /// merged range. A Column of -1 matches every column. A Row of -1, or rows 0 to RowCount -
        /// 1, marks the whole column and ends the search.
        /// </summary>
        internal static bool IsAnyCellInColumnSelected(BelnoRex spread, GrapeCity.Spreadsheet.Worksheet activeSheet, LayoutData layoutData, int column, bool containsMergedCell, out bool isEntiredColumn)
        {
            isEntiredColumn = false;
            column = layoutData.GetColumnLayoutModel(ViewportType.Cell).GetModelIndex(column);

            bool isNewRowSelected = spread.IsNewRowSelected;
            GrapeCity.Spreadsheet.WorksheetView worksheetView = activeSheet.View;
            int selectionCount = isNewRowSelected ? 1 : worksheetView.SelectionCount;
            if (selectionCount == 0)
            {
                return column == 0;
            }

            bool isInSelectionRange = false;
            int maxPaintRowIndex_ = activeSheet.RowCount - 1;
            // A partial match does not stop the loop, because a later selection may still cover
            // the whole column.
            for (int i = 0; i < selectionCount; i++)
            {
                Reference curSel;
                if (isNewRowSelected)
                {
                    curSel = spread._newRowSelection;
                }
                else
                {
                    curSel = worksheetView.GetSelection(i);
                    Reference mergedRange;
                    if (containsMergedCell && activeSheet.LayoutManager.FindMergedCell(curSel.Row, curSel.Column, out mergedRange) && mergedRange.Contains(curSel.Row2, curSel.Column2))
                    {
                        curSel = mergedRange;
                    }
                }

                if ((curSel.Column == -1) || (curSel.Column <= column && column <= curSel.Column2))
                {
                    if (curSel.Row == -1 || (curSel.Row == 0 && curSel.Row2 == maxPaintRowIndex_))
                    {
                        isEntiredColumn = true;
                        return true;
                    }
                    isInSelectionRange = true;
                }
            }

            return isInSelectionRange;
        }

        /// <summary>
        /// Row counterpart of IsAnyCellInColumnSelected. While the new row is selected, only slots
        /// Count and -1 match, without index mapping, and the whole-row flag is set when the
        /// new-row selection spans column 0 to the last column. Otherwise the view row becomes a
        /// model row and the same selection, merge and whole-row checks run, with row 0 treated as
        /// selected when there is no selection.
        /// </summary>
        internal static bool IsAnyCellInRowSelected(BelnoRex spread, GrapeCity.Spreadsheet.Worksheet activeSheet, LayoutData layoutData, int row, bool containsMergedCell, out bool isEntiredRow)
        {
            LayoutModel rowLayoutModel = layoutData.GetRowLayoutModel(ViewportType.Cell);
            if (spread.IsNewRowSelected)
            {
                Reference newRowSelection = spread._newRowSelection;
                if ((row == rowLayoutModel.Count) || (row == -1))
                {
                    isEntiredRow = newRowSelection.Column == 0 && newRowSelection.Column2 == activeSheet.ColumnCount - 1;
                    return true;
                }
                isEntiredRow = false;
                return false;
            }
            isEntiredRow = false;
            int maxPaintColumnIndex_ = activeSheet.ColumnCount - 1;

            row = rowLayoutModel.GetModelIndex(row);
            GrapeCity.Spreadsheet.WorksheetView curView = activeSheet.View;
            int selectionCount = curView.SelectionCount;
            if (selectionCount == 0)
            {
                return row == 0;
            }

            bool isInSelectionRange = false;
            for (int i = 0; i < selectionCount; i++)
            {
                Reference curSel = curView.GetSelection(i);
                Reference mergedRange;
                if (containsMergedCell && activeSheet.LayoutManager.FindMergedCell(curSel.Row, curSel.Column, out mergedRange) && mergedRange.Contains(curSel.Row2, curSel.Column2))
                {
                    curSel = mergedRange;
                }

                if ((curSel.Row == -1) || (curSel.Row <= row && row <= curSel.Row2))
                {
                    if (curSel.Column == -1 || (curSel.Column == 0 && curSel.Column2 == maxPaintColumnIndex_))
                    {
                        isEntiredRow = true;
                        return true;
                    }
                    isInSelectionRange = true;
                }
            }

            return isInSelectionRange;
        }

        /// <summary>
        /// Scrolling drops all children, so the next measure redraws the layer for the new range.
        /// </summary>
        public override void Scroll(PaintingContext context, int oldIndex, int oldIndex2, int newIndex, int newIndex2, bool isHorizontal, double offset = 0)
        {
            Children.Clear();
        }
    }

    /// <summary>
    /// Border that wraps the whole-row or whole-column highlight and acts as the drag handle. Its
    /// mode comes from the pane's cell viewport: None when the worksheet is bound to data whose
    /// columns are not moveable, otherwise Row for a row header and Column for any other header.
    /// </summary>
    internal sealed class DragDropRowColumnContainer : Border, IConsumerProvider
    {
        private Viewport _viewport;
        private DragDropMode _dragDropMode;
        private ViewportType _headerViewportType;

        public DragDropRowColumnContainer(Viewport headerViewport)
        {
            _headerViewportType = headerViewport.ViewportType;
            _viewport = headerViewport.Pane.Viewport;
            var worksheet = _viewport.Worksheet;
            _dragDropMode = (_viewport.Worksheet.IsBindingData() && !(worksheet.DataManager.IsMoveableColumn())) ? DragDropMode.None :
                (_headerViewportType == ViewportType.RowHeader ? DragDropMode.Row : DragDropMode.Column);
        }

        /// <summary>
        /// When a drag is possible, the cursor shows row or column selection during modeless
        /// selecting and a move cursor otherwise, and the event is marked handled. With no mode the
        /// base behaviour runs.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_dragDropMode != DragDropMode.None)
            {
                if (_viewport.Spread.IsModelessSelecting)
                {
                    if (_headerViewportType == ViewportType.ColumnHeader)
                    {
                        Cursor = SpreadCursors.GetCursor(SpreadCursorType.SelectColumn);
                    }
                    else
                    {
                        Cursor = SpreadCursors.GetCursor(SpreadCursorType.SelectRow);
                    }
                }
                else
                {
                    Cursor = SpreadCursors.GetCursor(SpreadCursorType.Move);
                }
                e.Handled = true;
            }
            else
            {
                base.OnMouseMove(e);
            }
        }

        internal bool IsMoveable()
        {
            return _dragDropMode != DragDropMode.None;
        }

        #region IConsumerProvider members

        /// <summary>
        /// No consumer is returned while dragging is disabled or during modeless selecting.
        /// Otherwise a DragCellRangeAdapter with this mode is paired with the cell viewport's
        /// selection layer.
        /// </summary>
        public InteractionConsumer GetConsumer(MouseButtonEventArgs e)
        {
            if (_dragDropMode == DragDropMode.None || _viewport.Spread.IsModelessSelecting)
            {
                return null;
            }
            Adapters.DragCellRangeAdapter adapter = new Adapters.DragCellRangeAdapter(_viewport.Spread, _dragDropMode);
            SelectionLayer selectionLayer = (SelectionLayer)_viewport.SelectionLayer;
            return new SelectionLayerConsumer(selectionLayer, adapter);
        }

        /// <summary>
        /// Right clicks are not passed on to the selection layer, and any press on the handle ends
        /// cell editing.
        /// </summary>
        public bool IsAllowSelectionLayerHandleRightClick()
        {
            return false;
        }

        public bool IsConsummerAvailable(MouseButtonEventArgs e)
        {
            return _dragDropMode != DragDropMode.None;
        }

        public bool ShouldStopEditing(BelnoRex spread, MouseButtonEventArgs e)
        {
            return true;
        }

        #endregion
    }

    /// <summary>
    /// Selection fill and edge line for a merged header cell, also usable as a drag handle. The
    /// constructor masks the spread's drag mode down to Column or Row for this header kind. It
    /// clears the mode when Tables.IsAvailable is true for the major worksheet's first selection.
    /// Hit testing is on only when the caller passes moveable and a mode remains.
    /// </summary>
    internal sealed class HeaderMergedCellSelectionBackground : CellType.CellBackground, IConsumerProvider
    {
        private const double SelectionBorderThickness = 2;
        private Brush _borderBrush;
        private bool _isColumnHeader;
        private DragDropMode _dragDropMode;

        public HeaderMergedCellSelectionBackground(Viewport viewport, int row, int column, bool isColumnHeader, bool moveable, Brush background, Brush borderBrush)
            : base(viewport, row, column, background, null)
        {
            _isColumnHeader = isColumnHeader;
            _borderBrush = borderBrush;
            if (moveable)
            {
                if (_isColumnHeader)
                {
                    _dragDropMode = viewport.Spread._dragDropMode & DragDropMode.Column;
                }
                else
                {
                    _dragDropMode = viewport.Spread._dragDropMode & DragDropMode.Row;
                }
                if (_dragDropMode != DragDropMode.None)
                {
                    GrapeCity.Spreadsheet.Worksheet majorSheet = viewport.GetMajorWorksheet();
                    GrapeCity.Spreadsheet.Reference curSel = majorSheet.View.GetSelection(0);
                    if (majorSheet.Tables.IsAvailable(curSel.Row, curSel.Column, curSel.Row2, curSel.Column2))
                    {
                        _dragDropMode = DragDropMode.None;
                    }
                }
                IsHitTestVisible = (_dragDropMode != DragDropMode.None);
            }
            else
            {
                IsHitTestVisible = false;
            }
        }

        /// <summary>
        /// Shows the move cursor whenever a drag mode remains; otherwise defers to the base cursor.
        /// </summary>
        protected override void OnQueryCursor(QueryCursorEventArgs e)
        {
            if (_dragDropMode != DragDropMode.None)
            {
                e.Cursor = SpreadCursors.GetCursor(SpreadCursorType.Move);
                e.Handled = true;
            }
            else
            {
                base.OnQueryCursor(e);
            }
        }

        /// <summary>
        /// The fill uses _activeBrush over Background and is stretched one pixel up for column
        /// headers or left for row headers, matching the one-pixel overlap in HeaderSelectionLayer.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            Size borderSize = RenderSize;
            if (_isColumnHeader)
            {
                drawingContext.DrawRectangle(_activeBrush ?? Background, null, new Rect(0, -1, borderSize.Width, borderSize.Height + 1));
            }
            else
            {
                drawingContext.DrawRectangle(_activeBrush ?? Background, null, new Rect(-1, 0, borderSize.Width + 1, borderSize.Height));
            }

            Viewport viewport = _viewport;
            BelnoRex spread = viewport.Spread;
            GrapeCity.Spreadsheet.Worksheet activeSheet = spread.ActiveSheet;
            GrapeCity.Spreadsheet.WorksheetView worksheetView = activeSheet.View;
            ViewportType viewportType = viewport.ViewportType;
            LayoutModel rowLayoutModelCells = spread.LayoutData.GetRowLayoutModel(ViewportType.Cell);
            LayoutModel columnLayoutModelCells = spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell);
            SpreadsheetPane pane = (SpreadsheetPane)viewport.Parent;
            Viewport cellViewport = pane.Viewport;

            Pen pen = new Pen(_borderBrush, SelectionBorderThickness);
            // Index picks this element's entry among the viewport's displayed merged cells.
            Reference mergedCell = viewport.DisplayMergedCells[Index];
            if (viewportType == ViewportType.ColumnHeader)
            {

                // For column headers the bottom line is drawn only on the merged cell whose Row
                // equals the viewport's Row2.
                if (mergedCell.Row == viewport.Row2)
                {
                    long selectionCount = activeSheet.View.SelectionCount;
                    if (selectionCount <= 1)
                    {
                        Reference curSel = worksheetView.GetSelection(0);
                        int selRow = curSel.Row == -1 ? 0 : rowLayoutModelCells.GetViewIndex(curSel.Row);
                        if (selRow < 0)
                        {
                            selRow = ~selRow;
                        }
                        int selRow2 = curSel.Row == -1 ? rowLayoutModelCells.Count - 1 : rowLayoutModelCells.GetViewIndex(curSel.Row2);
                        if (selRow2 < 0)
                        {
                            selRow2 = ~selRow2;
                        }
                        // Same placement rule as DrawColumnHeaderSelection, measured against the
                        // cell viewport's Row. At that row the line starts 2 pixels to the left
                        // and ends 1 pixel past the right edge; before or after it the plain line
                        // is drawn; across it none.
                        if (selRow == cellViewport.Row)
                        {
                            Point p1 = new Point(-SelectionBorderThickness, borderSize.Height);
                            Point p2 = new Point(borderSize.Width + 1, borderSize.Height);
                            drawingContext.DrawLine(pen, p1, p2);
                        }
                        else if (selRow > cellViewport.Row || selRow2 < cellViewport.Row)
                        {
                            Point p1 = new Point(0, borderSize.Height);
                            Point p2 = new Point(borderSize.Width, borderSize.Height);
                            drawingContext.DrawLine(pen, p1, p2);
                        }
                    }
                    else
                    {
                        Point p1 = new Point(0, borderSize.Height);
                        Point p2 = new Point(borderSize.Width, borderSize.Height);
                        drawingContext.DrawLine(pen, p1, p2);
                    }
                }
            }
            else
            {

                // For row headers the right-edge line is drawn only on the merged cell whose
                // Column2 equals the viewport's Column2.
                if (mergedCell.Column2 == viewport.Column2)
                {
                    long selectionCount = activeSheet.View.SelectionCount;
                    if (selectionCount <= 1)
                    {
                        Reference curSel = worksheetView.GetSelection(0);
                        int selColumn = curSel.Column == -1 ? 0 : columnLayoutModelCells.GetViewIndex(curSel.Column);
                        if (selColumn < 0)
                        {
                            selColumn = ~selColumn;
                        }
                        int selColumn2 = curSel.Column == -1 ? columnLayoutModelCells.Count - 1 : columnLayoutModelCells.GetViewIndex(curSel.Column2);
                        if (selColumn2 < 0)
                        {
                            selColumn2 = ~selColumn2;
                        }
                        // Vertical form of the rule above, measured against the cell viewport's
                        // Column. At that column the line runs from 2 pixels above to 1 pixel
                        // below the cell.
                        if (selColumn == cellViewport.Column)
                        {
                            Point p1 = new Point(borderSize.Width, -SelectionBorderThickness);
                            Point p2 = new Point(borderSize.Width, borderSize.Height + 1);
                            drawingContext.DrawLine(pen, p1, p2);
                        }
                        else if (selColumn > cellViewport.Column || selColumn2 < cellViewport.Column)
                        {
                            Point p1 = new Point(borderSize.Width, 0);
                            Point p2 = new Point(borderSize.Width, borderSize.Height);
                            drawingContext.DrawLine(pen, p1, p2);
                        }
                    }
                    else
                    {
                        Point p1 = new Point(borderSize.Width, 0);
                        Point p2 = new Point(borderSize.Width, borderSize.Height);
                        drawingContext.DrawLine(pen, p1, p2);
                    }
                }
            }
        }

        #region IConsumerProvider members

        /// <summary>
        /// Unlike DragDropRowColumnContainer, no mode check happens here, and IsConsummerAvailable
        /// always reports true.
        /// </summary>
        public InteractionConsumer GetConsumer(MouseButtonEventArgs e)
        {
            Adapters.DragCellRangeAdapter adapter = new Adapters.DragCellRangeAdapter(_viewport.Spread, _dragDropMode);
            return new SelectionLayerConsumer(_viewport.SelectionLayer, adapter);
        }

        public bool IsAllowSelectionLayerHandleRightClick()
        {
            return false;
        }

        public bool IsConsummerAvailable(MouseButtonEventArgs e)
        {
            return true;
        }

        public bool ShouldStopEditing(BelnoRex spread, MouseButtonEventArgs e)
        {
            return true;
        }

        #endregion
    }
}
