/*
 * Builds the border line objects for each cell of a worksheet view: for a cell it checks which of
 * the four edges and two diagonals have a visible line style and puts a ComboLine for each into
 * that cell's CellBorderPresenter. Straight edges are merged where possible: if an edge can
 * continue the same edge of the cell to its left (for top and bottom) or above (for left and
 * right), the ComboLine already built there is stretched and no new one is made. Merging is
 * refused when a diagonal touches the joint, when a crossing edge there compares greater or is
 * double, or when the earlier line does not end at the adjacent cell. The presenter is passed by
 * ref and is only created once a line needs it. Merging reads the line built for the previous
 * cell, so cells have to be built in increasing row and column order.
 */
using GrapeCity.Spreadsheet;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// A line layer that turns resolved cell borders into ComboLine objects; the border engine and
    /// the Children hierarchy come from the base LineLayer.
    /// </summary>
    internal class BorderLayer : LineLayer
    {
        public BorderLayer(Viewport viewport)
            : base(viewport)
        {

        }

        /// <summary>
        /// Fills or clears the six border slots of one cell. When diagonalOnly is true the four
        /// straight edges are skipped and their slots are left as they are, so only the diagonals
        /// are rebuilt.
        /// </summary>
        internal void BuildCellBorder(PaintingContext context, int row, int column, bool isLastRow, bool isLastCol, 
            ref CellBorderPresenter cellBorderPresenter, bool diagonalOnly)
        {
            var viewport = Viewport;
            GrapeCity.Spreadsheet.Worksheet sheet = viewport.Worksheet;
            int rowCount = sheet.RowCount - 1;
            int colCount = sheet.ColumnCount - 1;
            // Each edge is resolved through GetCellActualBorderLine, and only a styled result
            // reaches BuildStraightBorder. When the edge has no line, its slot is nulled on an
            // existing presenter, so a stale line from an earlier build is not drawn; no presenter
            // is created just to hold a null.
            if (!diagonalOnly)
            {
                BorderLine leftBoderLine = _borderLineLayoutEngine.GetCellActualBorderLine(viewport, context, row, column, BordersIndex.EdgeLeft);
                if (!BorderLineLayoutEngine.IsEmptyOrNoLine(leftBoderLine.Style))
                {
                    BuildStraightBorder(context, row, column, BordersIndex.EdgeLeft, ref cellBorderPresenter);
                }
                else if (cellBorderPresenter != null)
                {
                    (cellBorderPresenter)[BordersIndex.EdgeLeft] = null;
                }
                BorderLine rightBoderLine = _borderLineLayoutEngine.GetCellActualBorderLine(viewport, context, row, column, BordersIndex.EdgeRight);
                if (!BorderLineLayoutEngine.IsEmptyOrNoLine(rightBoderLine.Style))
                {
                    BuildStraightBorder(context, row, column, BordersIndex.EdgeRight, ref cellBorderPresenter);
                }
                else if (cellBorderPresenter != null)
                {
                    (cellBorderPresenter)[BordersIndex.EdgeRight] = null;
                }
                BorderLine topBoderLine = _borderLineLayoutEngine.GetCellActualBorderLine(viewport, context, row, column, BordersIndex.EdgeTop);
                if (!BorderLineLayoutEngine.IsEmptyOrNoLine(topBoderLine.Style))
                {
                    BuildStraightBorder(context, row, column, BordersIndex.EdgeTop, ref cellBorderPresenter);
                }
                else if (cellBorderPresenter != null)
                {
                    (cellBorderPresenter)[BordersIndex.EdgeTop] = null;
                }
                BorderLine bottomBoderLine = _borderLineLayoutEngine.GetCellActualBorderLine(viewport, context, row, column, BordersIndex.EdgeBottom);
                if (!BorderLineLayoutEngine.IsEmptyOrNoLine(bottomBoderLine.Style))
                {
                    BuildStraightBorder(context, row, column, BordersIndex.EdgeBottom, ref cellBorderPresenter);
                }
                else if (cellBorderPresenter != null)
                {
                    (cellBorderPresenter)[BordersIndex.EdgeBottom] = null;
                }
            }

            // Diagonals are read with GetBorderLine rather than GetCellActualBorderLine.
            // BuildDiagonal reads the same line again and does the same emptiness check before it
            // builds anything.
            var diagonalUpLine = _borderLineLayoutEngine.GetBorderLine(
                viewport, context, row, column,
                BordersIndex.DiagonalUp, false, BordersIndex.EdgeLeft);

            if (!BorderLineLayoutEngine.IsEmptyOrNoLine(diagonalUpLine.Style))
            {
                BuildDiagonal(context, row, column, ref cellBorderPresenter, true);
            }
            else if (cellBorderPresenter != null)
            {
                (cellBorderPresenter)[BordersIndex.DiagonalUp] = null;
            }
            var diagonalDown = _borderLineLayoutEngine.GetBorderLine(
                viewport, context, row, column,
                BordersIndex.DiagonalDown, false, BordersIndex.EdgeLeft);
            if (!BorderLineLayoutEngine.IsEmptyOrNoLine(diagonalDown.Style))
            {
                BuildDiagonal(context, row, column, ref cellBorderPresenter, false);
            }
            else if (cellBorderPresenter != null)
            {
                (cellBorderPresenter)[BordersIndex.DiagonalDown] = null;
            }
        }

        /// <summary>
        /// Base-class entry point; it always rebuilds edges and diagonals together.
        /// </summary>
        internal override void BuildCellBorder(PaintingContext context, int row, int column, bool isLastRow, bool isLastCol, ref CellBorderPresenter cellBorderPresenter)
        {
            this.BuildCellBorder(context, row, column, isLastRow, isLastCol, ref cellBorderPresenter, false);
        }

        /// <summary>
        /// Creates the ComboLine for one diagonal of a cell. A diagonal never merges with its
        /// neighbours, so its span is always the single cell.
        /// </summary>
        private void BuildDiagonal(PaintingContext context, int row, int column, ref CellBorderPresenter cellBorderPresenter, bool isUp)
        {
            // A row or column of -1 is not a cell, so nothing is built and the presenter is left
            // unchanged.
            if (row == -1 || column == -1)
                return;
            BorderLine border;
            var viewport = Viewport;
            // The sheet for the gridline colour comes from the spread's active sheet, not from
            // viewport.Worksheet as BuildCellBorder uses.
            GrapeCity.Spreadsheet.Worksheet sheet = viewport.Spread.ActiveSheet;
            if (isUp)
            {
                border = _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column,
                    BordersIndex.DiagonalUp, false, BordersIndex.EdgeLeft);
            }
            else
            {
                border = _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column,
                    BordersIndex.DiagonalDown, false, BordersIndex.EdgeLeft);
            }
            if (!BorderLineLayoutEngine.IsEmptyOrNoLine(border.Style))
            {
                if (cellBorderPresenter == null)
                {
                    cellBorderPresenter = new CellBorderPresenter();
                }
                // The presenter is created here only once a styled diagonal is confirmed, so a
                // cell with no borders can keep a null presenter.
                var comboLine = BorderLineLayoutEngine.CreateComBoLine(
                    this.Viewport.Spread, border);
                cellBorderPresenter[isUp ? BordersIndex.DiagonalUp : BordersIndex.DiagonalDown] = comboLine;
                comboLine.IsDiagonal = true;
                comboLine.BordersIndex = isUp ? BordersIndex.DiagonalUp : BordersIndex.DiagonalDown;
                comboLine.StartRow = row;
                comboLine.EndRow = row;
                comboLine.StartCol = column;
                comboLine.EndCol = column;
                GrapeCity.Spreadsheet.Color color = border.Color;
                // An automatic border colour follows the sheet's gridline colour index instead of
                // a fixed colour.
                if (color.IsAutoColor())
                {
                    // For any index other than 64 and 30, an indexed colour is built from the
                    // index minus 8, turned into ARGB through the workbook's ColorManager and then
                    // into a shared brush; for those two values the diagonal is drawn black.
                    if (sheet.View.GridlineColorIndex != 64 && sheet.View.GridlineColorIndex != 30)
                    {
                        GrapeCity.Spreadsheet.Color gridClr = GrapeCity.Spreadsheet.Color.FromIndexedColor(sheet.View.GridlineColorIndex - 8, 0d);
                        gridClr = sheet.Workbook.WorkbookSet.ColorManager.ToArgbColor(sheet.Workbook, gridClr);
                        comboLine.Color = Spread.SharedObjects.GetBrush(ref gridClr);
                    }
                    else
                    {
                        comboLine.Color = Brushes.Black;
                    }
                }
                else
                {
                    // A set colour becomes a brush from the spread's shared objects and is passed
                    // by ref, as GetBrush requires.
                    comboLine.Color = viewport.Spread.SharedObjects.GetBrush(ref color);
                }
            }
        }

        /// <summary>
        /// Returns true only when a new ComboLine was stored in this cell's presenter. It returns
        /// false both when the edge was merged into an earlier line and when the edge has no line,
        /// and in those cases the cell's slot is not touched.
        /// </summary>
        private bool BuildStraightBorder(PaintingContext context, int row, int column, BordersIndex bordersIndex, ref CellBorderPresenter cellBorderPresenter)
        {
            var viewport = Viewport;
            // This cell's own line for the edge. It is the line that is either linked to the
            // neighbour or stored as a new ComboLine.
            var cellBorder = _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column, bordersIndex, false, BordersIndex.EdgeLeft);
            // get next cell's borderIndex.
            BorderLine neighborCellLeftOrTopBorder = BorderLine.NoLine;
            // All neighbour lines start as NoLine, so an edge kind outside the four cases, or a
            // neighbour that is not read, counts as empty in the link checks below.
            BorderLine neighborCellRightOrBottomBorder = BorderLine.NoLine;
            BorderLine neighborCellCrossLeftOrTopBorder = BorderLine.NoLine;
            BorderLine neighborCellCrossRightOrBottomBorder = BorderLine.NoLine;
            BorderLine neighborCellWestLeftOrTopDiagBorder = BorderLine.NoLine;
            BorderLine neighborCellWestRightOrBottomDiagBorder = BorderLine.NoLine;
            BorderLine neighborCellEastLeftOrTopDiagBorder = BorderLine.NoLine;
            BorderLine neighborCellEastRightOrBottomDiagBorder = BorderLine.NoLine;
            //need check neighbor cell's diagnol border lines too
            switch (bordersIndex)
            {
                // For a top edge the joint is its left end: the neighbour is the top edge of the
                // cell to the left, and the crossing lines are the left edges of the cells above
                // and at this cell.
                case BordersIndex.EdgeTop:
                    // At column 0 there is no cell to the left, so the neighbour stays NoLine.
                    if (column == 0)
                    {
                        neighborCellLeftOrTopBorder = BorderLine.NoLine;
                    }
                    else
                    {
                        neighborCellLeftOrTopBorder = _borderLineLayoutEngine.GetCellActualBorderLine(viewport, context, row, column - 1, BordersIndex.EdgeTop);
                    }
                    neighborCellCrossLeftOrTopBorder =
                        _borderLineLayoutEngine.GetBorderLine(viewport, context, row - 1, column, BordersIndex.EdgeLeft, false, BordersIndex.EdgeLeft);
                    neighborCellCrossRightOrBottomBorder =
                        _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column, BordersIndex.EdgeLeft, false, BordersIndex.EdgeLeft);
                    // The diagonals of the two cells meeting at the joint are read as well,
                    // because a diagonal ending at that corner stops the merge.
                    neighborCellWestLeftOrTopDiagBorder =
                        _borderLineLayoutEngine.GetBorderLine(viewport, context, row - 1, column, BordersIndex.DiagonalDown, false, BordersIndex.EdgeLeft);
                    neighborCellWestRightOrBottomDiagBorder =
                        _borderLineLayoutEngine.GetBorderLine(viewport, context, row - 1, column, BordersIndex.DiagonalUp,
                        false, BordersIndex.EdgeLeft);
                    neighborCellEastLeftOrTopDiagBorder =
                        _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column, BordersIndex.DiagonalDown, false, BordersIndex.EdgeLeft);
                    neighborCellEastRightOrBottomDiagBorder =
                        _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column, BordersIndex.DiagonalUp, false, BordersIndex.EdgeLeft);
                    break;
                // A bottom edge uses the same joint layout one row lower: the crossing lines and
                // diagonals come from this cell and the cell below.
                case BordersIndex.EdgeBottom:
                    if (column == 0)
                    {
                        neighborCellLeftOrTopBorder = BorderLine.NoLine;
                    }
                    else
                    {
                        neighborCellLeftOrTopBorder = _borderLineLayoutEngine.GetCellActualBorderLine(viewport, context, row, column - 1, BordersIndex.EdgeBottom);
                    }
                    neighborCellCrossLeftOrTopBorder = _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column,
                        BordersIndex.EdgeLeft, false, BordersIndex.EdgeLeft);
                    neighborCellCrossRightOrBottomBorder = _borderLineLayoutEngine.GetBorderLine(viewport, context, row + 1, column,
                        BordersIndex.EdgeLeft, false, BordersIndex.EdgeLeft);
                    neighborCellWestLeftOrTopDiagBorder = _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column,
                        BordersIndex.DiagonalDown, false, BordersIndex.EdgeLeft);
                    neighborCellWestRightOrBottomDiagBorder = _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column,
                        BordersIndex.DiagonalUp, false, BordersIndex.EdgeLeft);
                    neighborCellEastLeftOrTopDiagBorder = _borderLineLayoutEngine.GetBorderLine(viewport, context, row + 1, column,
                        BordersIndex.DiagonalDown, false, BordersIndex.EdgeLeft);
                    neighborCellEastRightOrBottomDiagBorder = _borderLineLayoutEngine.GetBorderLine(viewport, context, row + 1, column,
                        BordersIndex.DiagonalUp, false, BordersIndex.EdgeLeft);
                    break;
                // For a left edge the joint is its top end: the neighbour is the left edge of the
                // cell above, and the crossing lines are the top edges of the cells to the left
                // and at this cell.
                case BordersIndex.EdgeLeft:
                    if (row == 0)
                    {
                        neighborCellLeftOrTopBorder = BorderLine.NoLine;
                    }
                    else
                    {
                        neighborCellLeftOrTopBorder = _borderLineLayoutEngine.GetCellActualBorderLine(viewport, context, row - 1, column, BordersIndex.EdgeLeft);
                    }
                    neighborCellCrossLeftOrTopBorder = _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column - 1,
                        BordersIndex.EdgeTop, false, BordersIndex.EdgeLeft);
                    neighborCellCrossRightOrBottomBorder = _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column,
                        BordersIndex.EdgeTop, false, BordersIndex.EdgeLeft);
                    neighborCellWestLeftOrTopDiagBorder = _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column - 1,
                        BordersIndex.DiagonalDown, false, BordersIndex.EdgeLeft);
                    neighborCellWestRightOrBottomDiagBorder = _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column - 1,
                        BordersIndex.DiagonalUp, false, BordersIndex.EdgeLeft);
                    neighborCellEastLeftOrTopDiagBorder = _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column,
                        BordersIndex.DiagonalDown, false, BordersIndex.EdgeLeft);
                    neighborCellEastRightOrBottomDiagBorder = _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column,
                        BordersIndex.DiagonalUp, false, BordersIndex.EdgeLeft);
                    break;
                // A right edge uses the same layout one column to the right, reading this cell and
                // the cell at column + 1.
                case BordersIndex.EdgeRight:
                    if (row == 0)
                    {
                        neighborCellLeftOrTopBorder = BorderLine.NoLine;
                    }
                    else
                    {
                        neighborCellLeftOrTopBorder = _borderLineLayoutEngine.GetCellActualBorderLine(viewport, context, row - 1, column, BordersIndex.EdgeRight);
                    }
                    neighborCellCrossLeftOrTopBorder = _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column,
                        BordersIndex.EdgeTop, false, BordersIndex.EdgeLeft);
                    neighborCellCrossRightOrBottomBorder = _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column + 1,
                        BordersIndex.EdgeTop, false, BordersIndex.EdgeLeft);
                    neighborCellWestLeftOrTopDiagBorder = _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column,
                        BordersIndex.DiagonalDown, false, BordersIndex.EdgeLeft);
                    neighborCellWestRightOrBottomDiagBorder = _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column,
                        BordersIndex.DiagonalUp, false, BordersIndex.EdgeLeft);
                    neighborCellEastLeftOrTopDiagBorder = _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column + 1,
                        BordersIndex.DiagonalDown, false, BordersIndex.EdgeLeft);
                    neighborCellEastRightOrBottomDiagBorder = _borderLineLayoutEngine.GetBorderLine(viewport, context, row, column + 1,
                        BordersIndex.DiagonalUp, false, BordersIndex.EdgeLeft);
                    break;
                default:
                    break;
            }
            // The first link test: none of the four diagonals at the joint may have a line, and
            // the engine's CanLink must accept the neighbour's line together with this cell's
            // line.
            bool neighborCanLink = BorderLineLayoutEngine.IsEmptyOrNoLine(neighborCellWestLeftOrTopDiagBorder.Style)
                && BorderLineLayoutEngine.IsEmptyOrNoLine(neighborCellWestRightOrBottomDiagBorder.Style)
                && BorderLineLayoutEngine.IsEmptyOrNoLine(neighborCellEastRightOrBottomDiagBorder.Style)
                && BorderLineLayoutEngine.IsEmptyOrNoLine(neighborCellEastLeftOrTopDiagBorder.Style)
                && BorderLineLayoutEngine.CanLink(ref neighborCellLeftOrTopBorder, ref cellBorder);

            if (neighborCanLink)
            {
                // The second test: the heavier of the two crossing lines, as chosen by the
                // engine's Max, must not compare greater than this cell's line, or the crossing
                // line would break the merged segment at the joint.
                BorderLine compare2 = _borderLineLayoutEngine.Max(neighborCellCrossLeftOrTopBorder, neighborCellCrossRightOrBottomBorder);
                neighborCanLink = !_borderLineLayoutEngine.CompareGreater(compare2, cellBorder);
            }
            if (neighborCanLink)
            {
                // The third test: a double crossing line at the joint always stops the merge,
                // whatever its weight.
                if (BorderLineLayoutEngine.IsDoubleLine(neighborCellCrossLeftOrTopBorder) ||
                    BorderLineLayoutEngine.IsDoubleLine(neighborCellCrossRightOrBottomBorder))
                    neighborCanLink = false;
            }
            if (neighborCanLink)
            {
                int startRow, startCol;
                switch (bordersIndex)
                {
                    case BordersIndex.EdgeTop:
                    case BordersIndex.EdgeBottom:
                        // Finds the cell whose presenter holds the line that this edge would
                        // continue. A negative row or column means no such line was found, so the
                        // edge gets its own line.
                        FindFirstCellIndexContainsHorizontalBorder(row, column, bordersIndex, out startRow, out startCol);
                        if (startRow < 0 || startCol < 0)
                        {
                            neighborCanLink = false;
                            break;
                        }
                        // startRow and startCol are used directly as positions in the layer's
                        // Children and then in that row canvas's Children. The merge is allowed
                        // only if the line ends at the column just before this one. For example,
                        // cells at columns 5, 6 and 7 of one row that all pass the tests give one
                        // line: column 5 creates it as 5..5, column 6 finds EndCol 5 == 6 - 1 and
                        // sets it to 6, and column 7 sets it to 7.
                        ComboLine prevCombinedLine = ((CellBorderPresenter)(((Canvas)Children[startRow]).Children[startCol]))[bordersIndex];
                        //- Combine when the end cell of the border style matches after combining.
                        if (prevCombinedLine.EndCol != column - 1)
                        {
                            neighborCanLink = false;
                            break;
                        }
                        // The existing ComboLine now covers this cell as well, so no object is
                        // added to this cell's presenter.
                        prevCombinedLine.EndCol = column;
                        break;
                    case BordersIndex.EdgeLeft:
                    case BordersIndex.EdgeRight:
                        // Vertical edges follow the same rule using rows: the line must end at row
                        // - 1 to be extended to this row.
                        FindFirstCellIndexContainsVerticalBorder(row, column, bordersIndex, out startRow, out startCol);
                        if (startRow < 0 || startCol < 0)
                        {
                            neighborCanLink = false;
                            break;
                        }
                        ComboLine combinedLineH = ((CellBorderPresenter)(((Canvas)Children[startRow]).Children[startCol]))[bordersIndex];
                        if (combinedLineH.EndRow != row - 1)
                        {
                            neighborCanLink = false;
                        }
                        else
                        {
                            combinedLineH.EndRow = row;
                        }
                        break;
                    default:
                        break;
                }
            }
            if (neighborCanLink)
            {
                // The edge was absorbed into an earlier line, so nothing new is stored for this
                // cell.
                return false;
            }
            else
            {
                // When linking fails, a styled edge starts a new line covering only this cell.
                // Later cells to its right or below can extend it through the merge path above.
                if (!BorderLineLayoutEngine.IsEmptyOrNoLine(cellBorder.Style))
                {
                    var comboLine = BorderLineLayoutEngine.CreateComBoLine(this.Viewport.Spread, cellBorder);
                    comboLine.BordersIndex = bordersIndex;
                    comboLine.StartRow = row;
                    comboLine.EndRow = row;
                    comboLine.StartCol = column;
                    comboLine.EndCol = column;
                    if (cellBorderPresenter == null)
                    {
                        cellBorderPresenter = new CellBorderPresenter();
                    }
                    cellBorderPresenter[bordersIndex] = comboLine;
                    return true;
                }
                // Reached when linking failed and the edge has no line style; no ComboLine is
                // made.
                return false;
            }
        }
    }
}
