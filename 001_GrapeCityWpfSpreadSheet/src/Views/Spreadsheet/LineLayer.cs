/*
 * Maintains the border lines of a spreadsheet viewport as WPF elements. Row presenters are sorted
 * by RowIndex, each holds cell presenters sorted by Column, and each of those holds ComboLine
 * segments indexed by BordersIndex. A segment spanning several cells is stored in the presenter of
 * its first cell, so lookups walk left for horizontal edges and upward for vertical ones. Draw
 * builds segments through the border layout engine and then cuts them inside merged ranges. Clear,
 * Scroll and the Split methods cut segments so cleared cells lose theirs while the remainder
 * resumes past the cleared range, and measure and arrange re-read border data and place rows using
 * the scroll offsets.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    internal abstract partial class LineLayer : UILayer
    {
        /// <summary>
        /// Orientation codes; they reuse the values 0 and 1 that the diagonal pair below also uses,
        /// so a value only has meaning next to the kind it belongs to.
        /// </summary>
        public const int HORIZONTAL = 0;
        public const int VERTICAL = 1;

        /// <summary>
        /// Diagonal direction codes, sharing 0 and 1 with the orientation pair above.
        /// </summary>
        public const int DIAGONAL_UP = 0;
        public const int DIAGONAL_DOWN = 1;

        /// <summary>
        /// Taken from the spread's shared objects when the layer is constructed; this class never
        /// reassigns it.
        /// </summary>
        protected BorderLineLayoutEngine _borderLineLayoutEngine;

        public LineLayer(Viewport viewport)
            : base(viewport)
        {
            this._borderLineLayoutEngine = viewport.Spread.SharedObjects.BorderLineLayoutEngine;

            // Borders are purely visual, so hit testing is turned off and mouse input reaches the
            // elements underneath.
            this.IsHitTestVisible = false;
            // Aliased edges keep thin lines sharp instead of spreading them over neighbouring
            // pixels by antialiasing.
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
        }

        /// <summary>
        /// Removes the segments touching each cell of the inclusive range and then invalidates
        /// layout. The loop is narrowed to the rows that actually have presenters, but every cell
        /// is cleared against the caller's original range. A line crossing the range is therefore
        /// cut, and its tail resumes after the original end rather than after the narrowed one.
        /// </summary>
        public override void Clear(int startRow, int startColumn, int endRow, int endColumn)
        {
            UIElementCollection children = this.Children;
            int childCount = children.Count;

            int orgStartRow = startRow;
            int orgStartColumn = startColumn;
            int orgEndRow = endRow;
            int orgEndColumn = endColumn;
            PaintingContext context = new PaintingContext(this.Viewport);
            if (childCount != 0)
            {
                // Children are sorted by RowIndex, so the first and last presenters bound the rows
                // that can hold segments. Example: presenters for rows 5..9 and a request for rows
                // 0..20 narrow the loop to rows 5..9.
                var rowPresenter = children[0] as RowBorderPresenter;
                if (rowPresenter != null)
                {
                    int rowIndex = rowPresenter.RowIndex;
                    if (startRow < rowIndex)
                    {
                        startRow = rowIndex;
                    }

                    // With a single presenter, rowIndex keeps the first row's index for both
                    // bounds.
                    if (childCount > 1)
                    {
                        rowPresenter = children[childCount - 1] as RowBorderPresenter;
                        if (rowPresenter != null)
                        {
                            rowIndex = rowPresenter.RowIndex;
                        }
                    }

                    if (endRow > rowIndex)
                    {
                        // Math.Max stops endRow from falling below startRow. Example: presenters
                        // 5..9 and a request for 12..20 give a loop over row 12 only, rather than
                        // no iteration.
                        endRow = Math.Max(startRow, rowIndex);
                    }
                }

                // Columns are not narrowed; ClearCellInRange looks each cell up and handles cells
                // that have no presenter.
                for (int i = startRow; i <= endRow; i++)
                {
                    for (int j = startColumn; j <= endColumn; j++)
                    {
                        ClearCellInRange(context, i, j, orgStartRow, orgStartColumn, orgEndRow, orgEndColumn);
                    }
                }
            }

            // Layout is invalidated even when the layer had no children.
            this.InvalidateMeasure();
            InvalidateArrange(true);
        }

        /// <summary>
        /// Rebuilds the borders of one row between two columns: segments there are cut first, then
        /// Draw rebuilds the span with an effectively unbounded size.
        /// </summary>
        public void DrawVerticalLines(int row, int column, int column2)
        {
            PaintingContext context = new PaintingContext(this.Viewport);
            Clear(row, column, row, column2);
            Draw(context, row, column, row, column2, new Size(int.MaxValue, int.MaxValue));
        }

        /// <summary>
        /// Removes the vertical edges between adjacent cells of one row and then makes nearby
        /// segments fetch their border information again. For each pair (i, i+1) it cuts the right
        /// edge of i and the left edge of i+1 with a range of just this row. A line running through
        /// the row keeps its part above and resumes at row + 1. Example: column 3 and column2 5 cut
        /// the right edges of 3 and 4 and the left edges of 4 and 5.
        /// </summary>
        public void ClearVerticalLines(int row, int column, int column2)
        {
            PaintingContext context = new PaintingContext(this.Viewport);
            for (int i = column; i < column2; i++)
            {
                SplitVerticalBorder(context, row, i, GrapeCity.Spreadsheet.BordersIndex.EdgeRight, row, row);
                SplitVerticalBorder(context, row, i + 1, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft, row, row);
            }

            // The cell viewport's layout counts bound the neighbouring rows inspected below.
            LayoutModel rowLayoutModel = this.Viewport.Spread.LayoutData.GetRowLayoutModel(ViewportType.Cell);
            LayoutModel columnLayoutModel = this.Viewport.Spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell);

            // Neighbours are clamped to the layout: on row 0 the bottom-edge pass starts at row 0,
            // and on the last row the top-edge pass stops at that row.
            int startRow1 = Math.Max(0, row - 1);
            int endRow1 = Math.Min(rowLayoutModel.Count - 1, row + 1);

            int startColumn1 = Math.Max(0, column - 1);

            int endColumn2 = Math.Min(columnLayoutModel.Count - 1, column2 + 1);
            // Bottom edges of the row above and of this row meet the cut points. A horizontal line
            // is owned by the cell where it starts, so the search walks left from j, and only a
            // line reaching at least column is marked with IsGetCellBorder = false and asked for
            // its border information again.
            for (int i = startRow1; i <= row; i++)
            {
                for (int j = column; j <= column2; j++)
                {
                    int rowIndex;
                    int cellPresenterIndex;
                    if (FindFirstCellIndexContainsHorizontalBorder(i, j, GrapeCity.Spreadsheet.BordersIndex.EdgeBottom,
                        out rowIndex, out cellPresenterIndex))
                    {
                        var comboLine = ((CellBorderPresenter) ((RowBorderPresenter) base.Children[rowIndex])
                            .Children[cellPresenterIndex])[GrapeCity.Spreadsheet.BordersIndex.EdgeBottom];
                        if (comboLine.EndCol >= column)
                        {
                            comboLine.IsGetCellBorder = false;
                            comboLine.GetBorderInformation(context);
                        }
                    }
                }
            }

            // The same refresh is applied to the top edges of this row and of the row below.
            for (int i = row; i <= endRow1; i++)
            {
                for (int j = column; j <= column2; j++)
                {
                    int rowIndex;
                    int cellPresenterIndex;
                    if (FindFirstCellIndexContainsHorizontalBorder(i, j, GrapeCity.Spreadsheet.BordersIndex.EdgeTop,
                        out rowIndex, out cellPresenterIndex))
                    {
                        var comboLine = ((CellBorderPresenter) ((RowBorderPresenter) base.Children[rowIndex])
                            .Children[cellPresenterIndex])[GrapeCity.Spreadsheet.BordersIndex.EdgeTop];
                        if (comboLine.EndCol >= column)
                        {
                            comboLine.IsGetCellBorder = false;
                            comboLine.GetBorderInformation(context);
                        }
                    }
                }
            }

            // Vertical edges of the row above touch the cut points from outside. For each gap
            // between j and j + 1, both the right edge of j and the left edge of j + 1 are
            // refreshed when the line found reaches row - 1. The vertical search walks upward, so
            // a line owned by an earlier row can match.
            if (row > 0)
            {
                for (int j = column; j < column2; j++)
                {
                    int rowIndex;
                    int cellPresenterIndex;
                    if (FindFirstCellIndexContainsVerticalBorder(row - 1, j, GrapeCity.Spreadsheet.BordersIndex.EdgeRight,
                        out rowIndex, out cellPresenterIndex))
                    {
                        var comboLine = ((CellBorderPresenter) ((RowBorderPresenter) base.Children[rowIndex])
                            .Children[cellPresenterIndex])[GrapeCity.Spreadsheet.BordersIndex.EdgeRight];
                        if (comboLine.EndRow >= row - 1)
                        {
                            comboLine.IsGetCellBorder = false;
                            comboLine.GetBorderInformation(context);
                        }
                    }

                    if (FindFirstCellIndexContainsVerticalBorder(row - 1, j + 1, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft,
                        out rowIndex, out cellPresenterIndex))
                    {
                        var comboLine = ((CellBorderPresenter) ((RowBorderPresenter) base.Children[rowIndex])
                            .Children[cellPresenterIndex])[GrapeCity.Spreadsheet.BordersIndex.EdgeLeft];
                        if (comboLine.EndRow >= row - 1)
                        {
                            comboLine.IsGetCellBorder = false;
                            comboLine.GetBorderInformation(context);
                        }
                    }
                }
            }

            // The same refresh is applied to the row below, which is skipped on the last row of
            // the layout.
            if (row < rowLayoutModel.Count - 1)
            {
                for (int j = column; j < column2; j++)
                {
                    int rowIndex;
                    int cellPresenterIndex;
                    if (FindFirstCellIndexContainsVerticalBorder(row + 1, j, GrapeCity.Spreadsheet.BordersIndex.EdgeRight,
                        out rowIndex, out cellPresenterIndex))
                    {
                        var comboLine = ((CellBorderPresenter) ((RowBorderPresenter) base.Children[rowIndex])
                            .Children[cellPresenterIndex])[GrapeCity.Spreadsheet.BordersIndex.EdgeRight];
                        if (comboLine.EndRow >= row + 1)
                        {
                            comboLine.IsGetCellBorder = false;
                            comboLine.GetBorderInformation(context);
                        }
                    }


                    if (FindFirstCellIndexContainsVerticalBorder(row + 1, j + 1, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft,
                        out rowIndex, out cellPresenterIndex))
                    {
                        var comboLine = ((CellBorderPresenter) ((RowBorderPresenter) base.Children[rowIndex])
                            .Children[cellPresenterIndex])[GrapeCity.Spreadsheet.BordersIndex.EdgeLeft];
                        if (comboLine.EndRow >= row + 1)
                        {
                            comboLine.IsGetCellBorder = false;
                            comboLine.GetBorderInformation(context);
                        }
                    }
                }
            }

            // Diagonals of this row's cells are refreshed too; cells without a presenter are
            // skipped.
            for (int j = column; j <= column2; j++)
            {
                CellBorderPresenter cellPresenter = this.FindCellPresenter(row, j);
                if (cellPresenter != null)
                {
                    var comboLine = cellPresenter[GrapeCity.Spreadsheet.BordersIndex.DiagonalDown];
                    if (comboLine != null)
                    {
                        comboLine.IsGetCellBorder = false;
                        comboLine.GetBorderInformation(context);
                    }

                    comboLine = cellPresenter[GrapeCity.Spreadsheet.BordersIndex.DiagonalUp];
                    if (comboLine != null)
                    {
                        comboLine.IsGetCellBorder = false;
                        comboLine.GetBorderInformation(context);
                    }
                }
            }

            this.InvalidateMeasure();
            InvalidateArrange(true);
        }


  /// <summary>
  /// True in this class; it is virtual so a derived layer can switch drawing off, in which case
  /// Draw returns before touching any presenter.
  /// </summary>
  internal virtual bool Visible
  {
   get
   {
    return true;
   }
  }
  /// <summary>
  /// Builds borders for an inclusive range: the layout engine creates the segments, then
  /// ProcessMergeCell cuts them inside merged ranges and stretches the diagonals of merge anchors.
  /// An inverted range is ignored. Callers pass int.MaxValue - 1 as both row bounds to draw the new
  /// row.
  /// </summary>
  public override void Draw(PaintingContext context, int startRow, int startColumn, int maxRow, int maxCol, Size availableSize )
  {
   if( startRow > maxRow || startColumn > maxCol || !this.Visible )
    return;

   // Merge processing runs after this call, so its cuts act on the segments already present.
   BorderLineLayoutEngine.DrawBorderGridLine(this, context, startRow, startColumn, maxRow, maxCol, availableSize);

   ProcessMergeCell(context, startRow, startColumn, maxRow, maxCol);
  }

        /// <summary>
        /// Detaches every segment touching one cell: its diagonals, its four edges, and the facing
        /// edges of its four neighbours, because a shared boundary may be stored on either side.
        /// The range arguments describe the whole area being cleared. Each cut keeps the part of a
        /// line before the cell and moves the part after rangeCol2 or rangeRow2 to the first cell
        /// past the range, so lines crossing the area are interrupted only inside it.
        /// </summary>
        protected void ClearCellInRange(PaintingContext context, int row, int column, int rangeRow, int rangeCol,
            int rangeRow2, int rangeCol2)
        {
            var viewport = this.Viewport;
            CellBorderPresenter presenter = this.FindCellPresenter(row, column);
            if (presenter != null)
            {
                presenter[GrapeCity.Spreadsheet.BordersIndex.DiagonalDown] = null;
                presenter[GrapeCity.Spreadsheet.BordersIndex.DiagonalUp] = null;
            }

            // Row 0 has no row above, and the last sheet row has none below.
            if (row > 0)
            {
                SplitHorizontalBorder(context, row - 1, column, GrapeCity.Spreadsheet.BordersIndex.EdgeBottom, rangeCol,
                    rangeCol2);
            }

            SplitHorizontalBorder(context, row, column, GrapeCity.Spreadsheet.BordersIndex.EdgeBottom, rangeCol, rangeCol2);
            SplitHorizontalBorder(context, row, column, GrapeCity.Spreadsheet.BordersIndex.EdgeTop, rangeCol, rangeCol2);
            if (row < viewport.Spread.ActiveSheet.RowCount - 1)
            {
                SplitHorizontalBorder(context, row + 1, column, GrapeCity.Spreadsheet.BordersIndex.EdgeTop, rangeCol,
                    rangeCol2);
            }

            SplitVerticalBorder(context, row, column, GrapeCity.Spreadsheet.BordersIndex.EdgeRight, rangeRow, rangeRow2);
            SplitVerticalBorder(context, row, column, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft, rangeRow, rangeRow2);
            // The same guard applies to the first and last sheet columns.
            if (column > 0)
            {
                SplitVerticalBorder(context, row, column - 1, GrapeCity.Spreadsheet.BordersIndex.EdgeRight, rangeRow,
                    rangeRow2);
            }

            if (column < viewport.Spread.ActiveSheet.ColumnCount - 1)
            {
                SplitVerticalBorder(context, row, column + 1, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft, rangeRow,
                    rangeRow2);
            }


            // A row presenter left with no cells is removed from Children.
            var rowPresenterIndex = FindRowPresenter(row);
            if (rowPresenterIndex >= 0)
            {
                var rowPresenter = (RowBorderPresenter) base.Children[rowPresenterIndex];
                if (rowPresenter.Children.Count == 0)
                {
                    base.Children.RemoveAt(rowPresenterIndex);
                }
            }
        }

        /// <summary>
        /// Binary search for the cell presenter at exactly this row and column; returns null when
        /// the row presenter or that column is absent. It depends on each row's cells being sorted
        /// by Column.
        /// </summary>
        private CellBorderPresenter FindCellPresenterIndex(int row, int column)
        {
            int rowPresenterIndex = this.FindRowPresenter(row);
            if (rowPresenterIndex < 0)
            {
                return null;
            }

            Canvas rowPresenter = (Canvas) base.Children[rowPresenterIndex];
            UIElementCollection cellPresenters = rowPresenter.Children;
            int first = 0;
            int last = cellPresenters.Count - 1;
            while (first <= last)
            {
                int position = (first + last) / 2;
                int currentColumn;
                if ((currentColumn = ((CellBorderPresenter) (cellPresenters[position])).Column) == column)
                {
                    return (CellBorderPresenter) cellPresenters[position];
                }

                if (column < currentColumn)
                {
                    last = position - 1;
                }
                else
                {
                    first = position + 1;
                }
            }

            return null;
        }


        /// <summary>
        /// Binary search over one row's cells by Column. It returns the position on a match,
        /// otherwise the negative bitwise complement of the insertion point. Example: columns 2, 5,
        /// 9 and columnIndex 6 end with first = 2 and return ~2 = -3. An empty row returns -1, the
        /// complement of 0.
        /// </summary>
        private int FindCellPresenterIndex(Canvas rowPresenter, int columnIndex)
        {
            UIElementCollection cellPresenters = rowPresenter.Children;
            int count = cellPresenters.Count;
            if (count == 0)
            {
                return -1;
            }

            int first = 0;
            int last = count - 1;
            int position = (first + last) / 2;
            int midValue;
            do
            {
                midValue = ((CellBorderPresenter) (cellPresenters[position])).Column;
                if (midValue < columnIndex)
                {
                    first = position + 1;
                }
                else if (midValue == columnIndex)
                {
                    return position;
                }
                else
                {
                    last = position - 1;
                }


                position = (first + last) >> 1;
            } while (first <= last);

            return ~first;
        }

  /// <summary>
  /// Applies merge processing to both the explicit merged ranges and the auto-merged ranges shown
  /// in the viewport; a null list is skipped.
  /// </summary>
  private void ProcessMergeCell( PaintingContext context, int startRow, int startCol, int maxRow, int maxCol )
  {
   GrapeCity.Spreadsheet.Reference[] displayMergeCells = this.Viewport.DisplayMergedCells;
   if( displayMergeCells != null )
   {
    ProcessMergeCell( context, startRow, startCol, maxRow, maxCol, displayMergeCells );
   }
   displayMergeCells = this.Viewport.DisplayAutoMergedCells;
   if( displayMergeCells != null )
   {
    ProcessMergeCell( context, startRow, startCol, maxRow, maxCol, displayMergeCells );
   }
  }

  /// <summary>
  /// For each merged range that intersects the drawn area, clips it to the viewport's visible rows
  /// and columns and cuts the lines running through its inside, keeping the outer edges. Passing
  /// the clipped bounds as the range makes each cut line resume just past the merge. Example: a
  /// right edge over rows 0..10 crossing a merge on rows 4..6 becomes rows 0..3 plus a new segment
  /// for rows 7..10 owned at row 7.
  /// </summary>
  private void ProcessMergeCell( PaintingContext context, int startRow, int startCol, int maxRow, int maxCol, GrapeCity.Spreadsheet.Reference[] displayMergeCells )
  {
   Viewport viewport = this.Viewport;
   int rStartRow = viewport.Row;
   int rMaxRow = viewport.Row2;
   int rStartColumn = viewport.Column;
   int rMaxColumn = viewport.Column2;

   for( int i = 0; i < displayMergeCells.Length; i++ )
   {
    GrapeCity.Spreadsheet.Reference r = displayMergeCells[i];
    if( r.IsIntersected( startRow, startCol, maxRow, maxCol ) )
    {
     // Clipping uses the viewport bounds rather than the drawn area, so a merge partly scrolled
     // off is treated as ending at the visible edge.
     int iStartRow = Math.Max( r.Row, rStartRow );
     int iMaxRow = Math.Min( r.Row2, rMaxRow );
     int iStartCol = Math.Max( r.Column, rStartColumn );
     int iMaxCol = Math.Min( r.Column2, rMaxColumn );

     // Three shapes are handled: at least three rows and three columns, at least three rows but at
     // most two columns, and at most two rows. They differ in which inner edges lie outside a
     // clearable interior.
     if( iMaxRow > iStartRow + 1 )
     {
      if( iMaxCol > iStartCol + 1 )
      {
       // Cells strictly inside the merge are cleared outright, which also cuts the edges they
       // share with the outer ring. The loops below cut the inner edges lying on the ring itself:
       // vertical ones in the top and bottom rows, and horizontal ones in the leftmost and
       // rightmost columns. Example: rows 2..6 and columns 1..4 clear rows 3..5 and columns 2..3.
       Clear( iStartRow + 1, iStartCol + 1, iMaxRow - 1, iMaxCol - 1 );

       for( int col = iStartCol; col <= iMaxCol; col++ )
       {
        if( col < iMaxCol )
        {
         SplitVerticalBorder( context, iStartRow, col, GrapeCity.Spreadsheet.BordersIndex.EdgeRight, iStartRow, iMaxRow );
         SplitVerticalBorder( context, iMaxRow, col, GrapeCity.Spreadsheet.BordersIndex.EdgeRight, iStartRow, iMaxRow );
        }

        if( col > iStartCol )
        {
         SplitVerticalBorder( context, iStartRow, col, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft, iStartRow, iMaxRow );
         SplitVerticalBorder( context, iMaxRow, col, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft, iStartRow, iMaxRow );
        }
       }

       for( int row = iStartRow; row <= iMaxRow; row++ )
       {
        if( row < iMaxRow )
        {
         SplitHorizontalBorder( context, row, iStartCol, GrapeCity.Spreadsheet.BordersIndex.EdgeBottom, iStartCol, iMaxCol );
         SplitHorizontalBorder( context, row, iMaxCol, GrapeCity.Spreadsheet.BordersIndex.EdgeBottom, iStartCol, iMaxCol );
        }

        if( row > iStartRow )
        {
         SplitHorizontalBorder( context, row, iStartCol, GrapeCity.Spreadsheet.BordersIndex.EdgeTop, iStartCol, iMaxCol );
         SplitHorizontalBorder( context, row, iMaxCol, GrapeCity.Spreadsheet.BordersIndex.EdgeTop, iStartCol, iMaxCol );
        }
       }
      }
      else
      {
       // Narrow merge: every row is visited. With exactly two columns, the single inner vertical
       // edge is cut from both sides. With one column, iStartCol equals iMaxCol, so the horizontal
       // cuts repeat on the same cell.
       for( int row = iStartRow; row <= iMaxRow; row++ )
       {
        if( iMaxCol == iStartCol + 1 )
        {
         // left
         SplitVerticalBorder( context, row, iStartCol, GrapeCity.Spreadsheet.BordersIndex.EdgeRight, iStartRow, iMaxRow );
         // right
         SplitVerticalBorder( context, row, iMaxCol, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft, iStartRow, iMaxRow );
        }

        if( row > iStartRow )
        {
         // top
         SplitHorizontalBorder( context, row, iStartCol, GrapeCity.Spreadsheet.BordersIndex.EdgeTop, iStartCol, iMaxCol );
         SplitHorizontalBorder( context, row, iMaxCol, GrapeCity.Spreadsheet.BordersIndex.EdgeTop, iStartCol, iMaxCol );
        }

        if( row < iMaxRow )
        {
         // bottom
         SplitHorizontalBorder( context, row, iStartCol, GrapeCity.Spreadsheet.BordersIndex.EdgeBottom, iStartCol, iMaxCol );
         SplitHorizontalBorder( context, row, iMaxCol, GrapeCity.Spreadsheet.BordersIndex.EdgeBottom, iStartCol, iMaxCol );
        }
       }
      }
     }
     else
     {
      // Merge of one or two rows: every column is visited. With two rows, the inner horizontal
      // edge is cut from both sides, and vertical edges between columns are cut in both rows; with
      // one row they are cut in that row only. A single-cell merge makes no calls here.
      for( int col = iStartCol; col <= iMaxCol; col++ )
      {
       if( iMaxRow == iStartRow + 1 )
       {
        // top
        SplitHorizontalBorder( context, iStartRow, col, GrapeCity.Spreadsheet.BordersIndex.EdgeBottom, iStartCol, iMaxCol );
        // bottom
        SplitHorizontalBorder( context, iMaxRow, col, GrapeCity.Spreadsheet.BordersIndex.EdgeTop, iStartCol, iMaxCol );
       }

       if( col > iStartCol )
       {
        SplitVerticalBorder( context, iStartRow, col, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft, iStartRow, iMaxRow );
        if( iMaxRow == iStartRow + 1 )
        {
         SplitVerticalBorder( context, iMaxRow, col, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft, iStartRow, iMaxRow );
        }
       }

       if( col < iMaxCol )
       {
        SplitVerticalBorder( context, iStartRow, col, GrapeCity.Spreadsheet.BordersIndex.EdgeRight, iStartRow, iMaxRow );
        if( iMaxRow == iStartRow + 1 )
        {
         SplitVerticalBorder( context, iMaxRow, col, GrapeCity.Spreadsheet.BordersIndex.EdgeRight, iStartRow, iMaxRow );
        }
       }
      }
     }

     // Diagonals belong only to the anchor cell (r.Row, r.Column), so diagonal segments on every
     // other cell of the clipped merge are removed.
     for( int row = iStartRow; row <= iMaxRow; row++ )
     {
      for( int col = iStartCol; col <= iMaxCol; col++ )
      {
       if( row != r.Row || col != r.Column )
       {
        CellBorderPresenter cellPresenter = FindCellPresenter( row, col );
        if( cellPresenter != null )
        {
         cellPresenter[GrapeCity.Spreadsheet.BordersIndex.DiagonalDown] = null;
         cellPresenter[GrapeCity.Spreadsheet.BordersIndex.DiagonalUp] = null;
        }
       }
      }
     }
    }
    // This runs for every merge in the list, whether or not it intersects. The anchor's diagonals
    // are stretched to the full, unclipped merge bounds and written back through the indexer.
    // Example: a merge over rows 2..4 and columns 1..3 gives EndRow 4 and EndCol 3.
    CellBorderPresenter presenter = FindCellPresenter( r.Row, r.Column );
    if( presenter != null )
    {
     ComboLine comboLine = presenter[GrapeCity.Spreadsheet.BordersIndex.DiagonalDown];
     if( comboLine != null )
     {
      comboLine.EndRow = r.Row2;
      comboLine.EndCol = r.Column2;
      presenter[GrapeCity.Spreadsheet.BordersIndex.DiagonalDown] = comboLine;
     }
     comboLine = presenter[GrapeCity.Spreadsheet.BordersIndex.DiagonalUp];
     if( comboLine != null )
     {
      comboLine.EndRow = r.Row2;
      comboLine.EndCol = r.Column2;
      presenter[GrapeCity.Spreadsheet.BordersIndex.DiagonalUp] = comboLine;
     }
    }
   }
  }
  /// <summary>
  /// Asks every cell presenter for its border information before measuring, then measures each row
  /// presenter with the full available width and its row height. Children are cast to
  /// RowBorderPresenter, so only that type may be added to this layer. The desired size is always
  /// the whole available size.
  /// </summary>
  protected override Size MeasureOverride(Size availableSize)
  {
   Viewport viewport = this.Viewport;
   ViewportType viewportType = viewport.ViewportType;

   UIElementCollection children = this.Children;
   LayoutData layoutData = viewport.Spread.LayoutData;
   LayoutModel rowLayoutModel = layoutData.GetRowLayoutModel( viewportType );

   PaintingContext context = new PaintingContext(this.Viewport);
   for( int i = 0, count = children.Count; i < count; i++ )
   {
    RowBorderPresenter rowPresenter = (RowBorderPresenter)children[i];
    int rowIndex = rowPresenter.RowIndex;
    UIElementCollection cellPresenters = rowPresenter.Children;
    for (int j = 0; j < cellPresenters.Count; j++)
    {
     var cellPresenter = (CellBorderPresenter) cellPresenters[j];
     cellPresenter.GetBorderInformation(context);
    }
    // This indexes the row layout by RowIndex. The new-row presenter uses int.MaxValue - 1, which
    // has no layout entry, so its height comes from the spread settings, as in ArrangeOverride.
    double rowHeight = rowIndex == int.MaxValue - 1
     ? viewport.Spread.GetNewRowHeight( viewport.GetMajorWorksheet() )
     : rowLayoutModel[rowIndex].Size;
    children[i].Measure( new Size( availableSize.Width, rowHeight ) );
   }

   return availableSize;
  }

  /// <summary>
  /// Places every row presenter as a strip of the full arranged width. All rows share one x: the
  /// start of the viewport's first column minus the horizontal scroll offset. For ordinary rows, y
  /// and height come from the row layout. The new-row presenter goes above position 0 when the new
  /// row is at the top and after the last row otherwise. Example: a top new row of height 20 with
  /// OffsetY 0 is arranged at y = -20.
  /// </summary>
  protected override Size ArrangeOverride( Size arrangeSize )
  {
   Viewport viewport = this.Viewport;
   ViewportType viewportType = viewport.ViewportType;

   LayoutModel columnLayoutModel = viewport.Spread.LayoutData.GetColumnLayoutModel( viewportType );
   LayoutModel rowLayoutModel = viewport.Spread.LayoutData.GetRowLayoutModel( viewportType );

   double offsetX = viewport.OffsetX;
   double offsetY = viewport.OffsetY;
   int column = viewport.Column;
   double x = columnLayoutModel.GetStartPostion( column );
   x -= offsetX;

   UIElementCollection children = base.Children;
   double width = arrangeSize.Width;
   double y;
   double height;
   for( int i = 0, count = children.Count; i < count; i++ )
   {
    RowBorderPresenter rowPresenter = (RowBorderPresenter)children[i];
    int rowIndex = rowPresenter.RowIndex;

    if( rowIndex == int.MaxValue - 1 )
    {
     // newrow
     GrapeCity.Spreadsheet.Worksheet activeSheet = viewport.GetMajorWorksheet();
     height = viewport.Spread.GetNewRowHeight(activeSheet);
     if( activeSheet.DataManager.NewRowPosition == GrapeCity.Spreadsheet.NewRowPosition.Top )
     {
      y = -height;
     } else
     {
      int count2 = rowLayoutModel.Count;
      // An empty row layout puts a bottom new row at 0.
      y = count2 == 0 ? 0 : rowLayoutModel.GetEndPostion( count2 - 1);
     }
    }
    else
    {
     y = rowLayoutModel.GetStartPostion( rowIndex, out height );
    }

    y -= offsetY;
    rowPresenter.Arrange( new Rect( x, y, width, height ) );
   }

   return arrangeSize;
  }

  /// <summary>
  /// With true, each row presenter has its arrange invalidated and its IsDirty flag reset before
  /// the layer itself is invalidated.
  /// </summary>
  private void InvalidateArrange( bool includeChildren )
  {
   if( includeChildren )
   {
    UIElementCollection children = this.Children;
    for( int i = 0; i < children.Count; i++ )
    {
     RowBorderPresenter element = (RowBorderPresenter)children[i];
     element.InvalidateArrange();
     element.IsDirty = false;
    }
   }
   // recalculates size and repositions all children.
   base.InvalidateArrange();
  }
  /// <summary>
  /// Updates presenters after the viewport scrolls from oldIndex..oldIndex2 to newIndex..newIndex2,
  /// both inclusive. Columns are scrolled when isHorizontal is true, rows otherwise. Cells that
  /// left the view are cleared, and only newly revealed cells are drawn, with the scrolled
  /// dimension of the size set to the pixel distance plus offset. When merged or auto-merged cells
  /// are displayed, the layer is rebuilt from scratch and the indices and offset are not used.
  /// </summary>
  public override void Scroll(PaintingContext context, int oldIndex, int oldIndex2, int newIndex, int newIndex2, bool isHorizontal, double offset = 0)
  {
   Viewport viewport = this.Viewport;
   ViewportType viewportType = viewport.ViewportType;
   LayoutData layoutData = viewport.Spread.LayoutData;
   if( this.Viewport.DisplayMergedCells != null || this.Viewport.DisplayAutoMergedCells != null )
   {
    // clear borders
    base.Children.Clear();

    // draw again
    int startRow = viewport.Row;
    int startCol = viewport.Column;
    int endRow = viewport.Row2;
    int endCol = viewport.Column2;
    bool drawNewRow = false;
    Size maxSize = new Size( double.MaxValue, double.MaxValue );
    LayoutModel rowLayoutModel = layoutData.GetRowLayoutModel( viewportType );
    // Row == -1 marks a new row shown above row 0, so it is drawn and real rows start at 0. Row2
    // equal to the row count marks a new row below the last row, which is drawn after the real
    // rows. Its RowIndex of int.MaxValue - 1 sorts after every real row either way.
    if( this.Viewport.Row == -1 )
    {
     startRow = 0;
     Draw( context, int.MaxValue - 1, startCol, int.MaxValue - 1, endCol, maxSize );
    } else if( this.Viewport.Row2 == rowLayoutModel.Count )
    {
     // newrow
     endRow = rowLayoutModel.Count - 1;
     drawNewRow = true;
    }

    Draw( context, startRow, this.Viewport.Column, endRow, this.Viewport.Column2, maxSize );

    if( drawNewRow )
    {
     // newrow
     Draw( context, int.MaxValue - 1, startCol, int.MaxValue - 1, endCol, maxSize );
    }
   }
   else if (isHorizontal)
   {
    int straetRow = viewport.Row;
    int endRow = viewport.Row2;
    bool drawNewRow = false;
    // The new-row check is made only for the Top viewport type and compares against the cell
    // layout's row count. isDrawNewRow below is true when that new row sits at the bottom.
    if (viewportType == ViewportType.Top)
    {
     if (straetRow == -1)
     {
      straetRow = 0;
      drawNewRow = true;
     }
     else if (endRow == layoutData.GetRowLayoutModel(ViewportType.Cell).Count)
     {
      endRow--;
      drawNewRow = true;
     }
    }

    var Worksheet = viewport.Worksheet;
    bool isDrawNewRow = (drawNewRow && Worksheet.DataManager.NewRowPosition == GrapeCity.Spreadsheet.NewRowPosition.Bottom);
    LayoutModel columnLayoutModel = layoutData.GetColumnLayoutModel(viewportType);
    double delta = offset;
    // Scrolling toward lower columns means the start moved back, or the start stayed and the end
    // shrank. Example: old 10..20 and new 7..17 clear columns 18..20 and draw columns 7..9.
    if ((oldIndex > newIndex) || ((oldIndex == newIndex) && (oldIndex2 > newIndex2)))
    {
     double distance;
     if (oldIndex != newIndex)
     {
      // distance is the pixel span between the old and new start columns, or between the end
      // columns when the start did not move, plus offset.
      distance = columnLayoutModel.GetDistance(newIndex, oldIndex) + delta;
     }
     else
     {
      distance = columnLayoutModel.GetDistance(newIndex2, oldIndex2) + delta;
     }

     // get new start column index
     int index = columnLayoutModel.FindIndexBackward(this.Viewport.Column2, distance, true);

     // clear old row new column border
     if (drawNewRow && !isDrawNewRow)
     {
      for (int col = newIndex2 + 1; col <= oldIndex2; col++)
      {
       ClearCellInRange(context, int.MaxValue - 1, col, int.MaxValue - 1, newIndex2 + 1,
        endRow, oldIndex2);
      }
     }
     for (int row = straetRow; row <= endRow; row++)
     {
      for (int col = newIndex2 + 1; col <= oldIndex2; col++)
      {
       ClearCellInRange(context, row, col, straetRow, newIndex2 + 1, endRow, oldIndex2);
      }
     }


     if (drawNewRow && isDrawNewRow)
     {
      for (int row = newIndex2 + 1; row <= oldIndex2; row++)
      {
       ClearCellInRange(context, int.MaxValue - 1, row, int.MaxValue - 1,
        newIndex2 + 1, endRow, oldIndex2);
      }
     }

     // Nothing is drawn unless distance is positive.
     if (distance > 0)
     {
      // draw new row new column border
      if (drawNewRow && isDrawNewRow)
      {
       Draw(context, int.MaxValue - 1, newIndex, int.MaxValue - 1, Math.Min(oldIndex - 1, newIndex2),
        new Size(distance, base.ActualHeight));
      }

      // Revealed columns are capped at oldIndex - 1 so columns still on screen are not drawn
      // again, and at newIndex2 for a jump larger than the view. Example: old 30..40 and new 5..15
      // draw columns 5..15.
      Draw(context, straetRow, newIndex, endRow, Math.Min(oldIndex - 1, newIndex2),
       new Size(distance, base.ActualHeight));

      // draw new row new column border
      if (drawNewRow && !isDrawNewRow)
      {
       Draw(context, int.MaxValue - 1, newIndex, int.MaxValue - 1, Math.Min(oldIndex - 1, newIndex2),
        new Size(distance, base.ActualHeight));
      }
     }
    }
    else
    {
     // Scrolling toward higher columns. Example: old 10..20 and new 13..23 clear columns 10..12
     // and draw 21..23. A jump to 25..35 clears 10..24 and draws 25..35, because the start is
     // raised to Math.Max(oldIndex2 + 1, newIndex).
     double distance;
     if (oldIndex != newIndex)
     {
      distance = columnLayoutModel.GetDistance(oldIndex, newIndex) + delta;
     }
     else
     {
      distance = columnLayoutModel.GetDistance(oldIndex2, newIndex2) + delta;
     }

     // clear old row new column border
     if (drawNewRow && isDrawNewRow)
     {
      // In this direction, a new row at the bottom is cleared before the real rows and one at the
      // top after them.
      for (int col = oldIndex; col < newIndex; col++)
      {
       ClearCellInRange(context, int.MaxValue - 1, col, int.MaxValue - 1, oldIndex,
         endRow, newIndex - 1);
      }
     }

     for (int row = straetRow; row <= endRow; row++)
     {
      for (int col = oldIndex; col < newIndex; col++)
      {
       ClearCellInRange(context, row, col, straetRow, oldIndex, endRow, newIndex - 1);
      }
     }

     if (drawNewRow && !isDrawNewRow)
     {
      for (int col = oldIndex; col < newIndex; col++)
      {
       ClearCellInRange(context, int.MaxValue - 1, col, int.MaxValue - 1, oldIndex,
        endRow, newIndex - 1);
      }
     }


     if (distance > 0)
     {
      // draw new row new column border
      if (drawNewRow && isDrawNewRow)
      {
       Draw(context, int.MaxValue - 1, Math.Max(oldIndex2 + 1, newIndex), int.MaxValue - 1, newIndex2,
        new Size(distance, base.ActualHeight));
      }

      Draw(context, straetRow, Math.Max(oldIndex2 + 1, newIndex), endRow, newIndex2,
       new Size(distance, base.ActualHeight));

      // draw new row new column border
      if (drawNewRow && !isDrawNewRow)
      {
       Draw(context, int.MaxValue - 1, Math.Max(oldIndex2 + 1, newIndex), int.MaxValue - 1, newIndex2,
        new Size(distance, base.ActualHeight));
      }
     }
    }
   }
   else
   {
    // Row scrolling works on whole rows: ClearEntireRow drops the presenters of rows that left the
    // view, and Draw fills the revealed rows across the viewport's columns.
    LayoutModel rowLayoutModel = layoutData.GetRowLayoutModel(viewportType);
    UIElementCollection borderElements = base.Children;
    int startColumn = viewport.Column;
    int endColumn = viewport.Column2;
    double delta = offset;
    // Scrolling up. Example: old 50..70 and new 45..65 clear rows 66..70 and draw rows 45..49.
    if ((oldIndex > newIndex) || ((oldIndex == newIndex) && (oldIndex2 > newIndex2)))
    {
     double distance;
     if (oldIndex != newIndex)
     {
      distance = rowLayoutModel.GetDistance(newIndex, oldIndex) + delta;
     }
     else
     {
      distance = rowLayoutModel.GetDistance(newIndex2, oldIndex2) + delta;
     }

     if (borderElements.Count != 0)
     {
      this.ClearEntireRow(context, newIndex2 + 1, oldIndex2);
     }

     if (distance > 0)
     {
      Draw(context, newIndex, startColumn, Math.Min(oldIndex - 1, newIndex2), endColumn,
       new Size(base.ActualWidth, distance));
     }
    }
    else
    {
     double distance;
     if (oldIndex != newIndex)
     {
      distance = rowLayoutModel.GetDistance(oldIndex, newIndex) + delta;
     }
     else
     {
      distance = rowLayoutModel.GetDistance(oldIndex2, newIndex2) + delta;
     }

     if (borderElements.Count != 0)
     {
      // Everything from the first existing presenter's row up to newIndex - 1 is dropped, not only
      // oldIndex..newIndex - 1, so no presenter remains above the new first row.
      int row = ((RowBorderPresenter)borderElements[0]).RowIndex;
      this.ClearEntireRow(context, row, newIndex - 1);
     }

     // Rows up to oldIndex2 are already drawn, so drawing starts after them unless the jump passed
     // them entirely.
     newIndex = Math.Max(oldIndex2 + 1, newIndex);

     if (distance > 0)
     {
      // When the new row is shown and the range reaches the row count, real rows stop at newIndex2
      // - 1 and the new row is drawn separately. Example: with 100 rows, old 80..95 and new
      // 85..100 draw rows 96..99 and then the new row.
      if (viewport.ShowNewRow && newIndex2 >= rowLayoutModel.Count)
      {
       if (newIndex < newIndex2)
       {
        Draw(context, newIndex, startColumn, newIndex2 - 1, endColumn, new Size(base.ActualWidth, distance));
       }
       Draw(context, int.MaxValue - 1, startColumn, int.MaxValue - 1, endColumn, new Size(base.ActualWidth, distance));
      } else
      {
       Draw(context, newIndex, startColumn, newIndex2, endColumn,
        new Size(base.ActualWidth, distance));
      }
     }
    }
   }

   this.InvalidateMeasure();
   InvalidateArrange(true);
  }

        /// <summary>
        /// Empty in this class; a derived layer can override it, and the presenter is passed by
        /// reference so an override can create or replace it.
        /// </summary>
        internal virtual void BuildCellBorder(PaintingContext context, int row, int column, bool isLastRow,
            bool isLastCol, ref CellBorderPresenter cellBorderPresenter)
        {
        }

  /// <summary>
  /// Binary search for the last cell presenter in the row whose Column is at or before column. It
  /// returns -1 when the row has no presenter or every cell lies to the right. Example: columns 2,
  /// 5, 9 give index 1 for column 6 and -1 for column 1.
  /// </summary>
  private int FindFirstCellBorderPresenterIndexByColumn(int row, int column)
  {
   int rowPresenterIndex = FindRowPresenter(row);
   if (rowPresenterIndex < 0)
   {
    return -1;
   }
   Canvas rowPresenter = (Canvas)(base.Children[rowPresenterIndex]);
   UIElementCollection cellPresenters = rowPresenter.Children;
   int mid;
   int first = 0;
   int last = cellPresenters.Count - 1;

   while (first <= last)
   {
    mid = (first + last) / 2;
    int midColumn;
    if ((midColumn = ((CellBorderPresenter)(cellPresenters[mid])).Column) <= column)
    {
     if (mid == last || ((CellBorderPresenter)(cellPresenters[mid + 1])).Column > column) return mid;
    }
    if (column < midColumn)
    {
     last = mid - 1;
    }
    else
    {
     first = mid + 1;
    }
   }

   return -1;

  }
  /// <summary>
  /// Finds the cell owning a horizontal border of this kind at or left of column, by starting at
  /// the floor position and stepping left until a cell has that border. On success, rowIndex is the
  /// row presenter's position and cellIndex is the owner's. Whether the line reaches column is left
  /// to callers, which check EndCol. On failure, cellIndex is -1.
  /// </summary>
  protected bool FindFirstCellIndexContainsHorizontalBorder( int row, int column, GrapeCity.Spreadsheet.BordersIndex bordersIndex, out int rowIndex, out int cellIndex )
  {
   cellIndex = this.FindFirstCellBorderPresenterIndexByColumn( row, column );
   rowIndex = -1;
   if( cellIndex != -1 )
   {
    rowIndex = this.FindRowPresenter( row );
    UIElementCollection cellPresenters = ( (Canvas)base.Children[rowIndex] ).Children;
    if( cellIndex != -1)
    {
     CellBorderPresenter historyCellPresenter = (CellBorderPresenter)cellPresenters[cellIndex];
     ComboLine comboLine = null;
     do
     {
      comboLine = ( (CellBorderPresenter)cellPresenters[cellIndex] )[bordersIndex];
      // The index is decremented after each read, so on success it is one past the owner and is
      // incremented back below.
      cellIndex = cellIndex - 1;
     } while( comboLine == null && cellIndex >= 0 );

     if( comboLine != null )
     {
      cellIndex = cellIndex + 1;
      return true;
     }
    }
   }

   cellIndex = -1;
   return false;
  }

  /// <summary>
  /// Finds the cell holding a vertical border of this kind at exactly this column. It searches this
  /// row and then each row above, because a vertical line is owned by the row where it starts. The
  /// search stops below the first row presenter's row. Callers compare EndRow to see whether the
  /// found line reaches their row.
  /// </summary>
  protected bool FindFirstCellIndexContainsVerticalBorder( int row, int column, GrapeCity.Spreadsheet.BordersIndex bordersIndex, out int rowIndex, out int cellIndex )
  {
   cellIndex = -1;
   rowIndex = -1;
   UIElementCollection rowPresenters = base.Children;
   int count = rowPresenters.Count;
   if( count == 0 )
   {
    return false;
   }

   int first;
   int last;
   int mid;
   RowBorderPresenter lastRowPresenter = (RowBorderPresenter)rowPresenters[0];
   int startRowIndex = lastRowPresenter.RowIndex;

   while( cellIndex == -1 && row >= startRowIndex )
   {
    rowIndex = this.FindRowPresenter( row );
    // A missing row yields the complement of its insertion point, and the presenter just before
    // that point is the nearest row above. Example: presenters for rows 2, 4, 7 and row 6 give ~2,
    // so the search continues at row 4. With no presenter above, the search fails.
    if( rowIndex < 0 )
    {
     rowIndex = ~rowIndex;
     if( rowIndex > 0 )
     {
      rowIndex--;
      lastRowPresenter = (RowBorderPresenter)rowPresenters[rowIndex];
      row = lastRowPresenter.RowIndex;
     }
     else
     {
      return false;
     }
    }
    else
    {
     lastRowPresenter = (RowBorderPresenter)rowPresenters[rowIndex];
    }
    UIElementCollection cellPresenters = lastRowPresenter.Children;
    first = 0;
    last = cellPresenters.Count - 1;
    while( first <= last )
    {
     mid = ( first + last ) / 2;
     int midColumn;
     if( ( midColumn = ( (CellBorderPresenter)( cellPresenters[mid] ) ).Column ) == column )
     {
      if( ( (CellBorderPresenter)cellPresenters[mid] )[bordersIndex] != null )
      {

       cellIndex = mid;
       return true;
      }
      else
      {
       // A cell at this column without the border ends the search in this row only; the outer loop
       // still moves on to the row above.
       first = int.MaxValue; // stop while
       last = System.Int32.MinValue;
      }
     }
     else if( column < midColumn )
     {
      last = mid - 1;
     }
     else
     {
      first = mid + 1;
     }
    }
    row--;
   }

   cellIndex = -1;
   return false;
  }
  /// <summary>
  /// Binary search over Children by RowIndex. It returns the position on a match, otherwise the
  /// negative bitwise complement of the insertion point, which is -1 for an empty layer. Callers
  /// that insert or remove row presenters must keep Children sorted ascending by RowIndex and made
  /// only of RowBorderPresenter instances.
  /// </summary>
  internal int FindRowPresenter(int rowIndex)
  {
   UIElementCollection rowPresenters = base.Children;
   int count = rowPresenters.Count;
   if( count == 0 )
   {
    return -1;
   }

   int first = 0;
   int last = count - 1;
   int position = ( first + last ) / 2;
   do
   {
    int midValue = ( (RowBorderPresenter)( rowPresenters[position] ) ).RowIndex;
    if( midValue < rowIndex )
    {
     first = position + 1;
    }
    else if( midValue == rowIndex )
    {
     return position;
    }
    else
    {
     last = position - 1;
    }
    position = ( first + last ) >> 1;
   } while( first <= last );

   return ~first;
  }


        //For spread, need to connect the spread vertical border between spans. 
        //               _ _        
        // current span _ | |  next span
        //              |
        //         need connect border
        internal void SplitVerticalBorder(PaintingContext context, int row, int column,
            GrapeCity.Spreadsheet.BordersIndex bordersIndex, int rangeRow, int rangeRow2)
        {
            // Cuts the vertical line of this kind that passes through (row, column), if any. The
            // part above row stays with its owning cell, and the part after rangeRow2 moves to a
            // cell presenter at rangeRow2 + 1, creating the row and cell presenters there when
            // needed. Example: a left edge over rows 3..12, with row 5 and rangeRow2 8, keeps rows
            // 3..4 in place and puts rows 9..12 at row 9.
            Viewport viewport = this.Viewport;
            ViewportType viewportType = viewport.ViewportType;

            LayoutModel columnLayoutModel = viewport.Spread.LayoutData.GetColumnLayoutModel(viewportType);
            LayoutModel rowLayoutModel = viewport.Spread.LayoutData.GetRowLayoutModel(viewportType);
            double offsetX = this.Viewport.OffsetX;
            double offsetY = this.Viewport.OffsetY;

            int index;
            int cellPresenterIndex;
            this.FindFirstCellIndexContainsVerticalBorder(row, column, bordersIndex, out index, out cellPresenterIndex);
            if (cellPresenterIndex != -1)
            {
                Canvas rowPresenter = (Canvas) base.Children[index];
                CellBorderPresenter cellPresenter = (CellBorderPresenter) rowPresenter.Children[cellPresenterIndex];
                ComboLine bordersLine = cellPresenter[bordersIndex];
                // need split
                if (bordersLine.StartRow <= row && row <= bordersLine.EndRow)
                {
                    ComboLine previousComboLine, nextComboline;
                    // SplitComboLine may return neither part, for example for a one-row line; the
                    // border is then simply removed from its owner.
                    SplitComboLine(context, bordersLine, row, out previousComboLine, out nextComboline, rangeRow2);

                    // it not modify the presenters, just the model
                    cellPresenter[bordersIndex] = null;
                    if (previousComboLine != null)
                    {
                        cellPresenter[bordersIndex] = previousComboLine;
                    }

                    if (nextComboline != null)
                    {
                        // The tail starts at rangeRow2 + 1, so it is owned by a presenter in that
                        // row.
                        int targetRow = rangeRow2 + 1;
                        CellBorderPresenter targetPresenter = this.FindCellPresenter(targetRow, cellPresenter.Column);

                        if (targetPresenter != null)
                        {
                            // If the target already has a border of this kind, that border is kept
                            // and the tail is not stored.
                            if (targetPresenter[bordersIndex] == null)
                            {
                                targetPresenter[bordersIndex] = nextComboline;
                            }
                        }
                        else
                        {
                            int targetRowPresenter = this.FindRowPresenter(targetRow);
                            RowBorderPresenter rowPresenter1;
                            if (targetRowPresenter >= 0)
                            {
                                rowPresenter1 = (RowBorderPresenter) base.Children[targetRowPresenter];
                            }
                            else
                            {
                                // A new row presenter is placed at the row's layout position minus
                                // the scroll offsets, aligned with the viewport's first column. It
                                // is inserted at the complement of FindRowPresenter's result so
                                // Children stay sorted.
                                rowPresenter1 = new RowBorderPresenter(targetRow);
                                double top = rowLayoutModel.GetStartPostion(targetRow);
                                top -= offsetY;
                                double left = columnLayoutModel.GetStartPostion(this.Viewport.Column);
                                left -= offsetX;
                                Canvas.SetTop(rowPresenter1, top);
                                Canvas.SetLeft(rowPresenter1, left);
                                base.Children.Insert(~targetRowPresenter, rowPresenter1);
                            }

                            double rowTop = Canvas.GetTop(rowPresenter1);
                            double rowLeft = Canvas.GetLeft(rowPresenter1);

                            // Cell presenters are positioned relative to their row presenter, so
                            // the row's top-left is subtracted from the cell's viewport
                            // coordinates.
                            CellBorderPresenter newPresenter = new CellBorderPresenter();
                            newPresenter.Column = cellPresenter.Column;
                            double x, y, width, height;
                            viewport.GetLayoutInfo(targetRow, cellPresenter.Column, out x, out y, out width, out height);
                            Canvas.SetTop(newPresenter, y - rowTop);
                            Canvas.SetLeft(newPresenter, x - rowLeft);
                            // The floor position, or -1 in an empty or newly created row, plus one
                            // gives the sorted insertion point for this column.
                            int insertIndex = this.FindFirstCellBorderPresenterIndexByColumn(targetRow,
                                cellPresenter.Column);
                            newPresenter[bordersIndex] = nextComboline;
                            rowPresenter1.Children.Insert(insertIndex + 1, newPresenter);
                        }
                    }

                    // The owner is removed once it holds no border at all.
                    if (!cellPresenter.IsNotEmpty())
                    {
                        rowPresenter.Children.RemoveAt(cellPresenterIndex);
                    }
                }
            }
        }

        //For spread, need to connect the spread horizontal border between spans. 
        //_  _  
        // |      need connect border  
        //_|_  current span _
        // | |  next span
        //            
        internal void SplitHorizontalBorder(PaintingContext context, int row, int column,
            GrapeCity.Spreadsheet.BordersIndex bordersIndex, int rangeCol, int rangeCol2)
        {
            // Cuts the horizontal line of this kind that passes through (row, column). The owning
            // cell is found by walking left from the floor position for column. The part before
            // column stays with the owner, and the part after rangeCol2 moves to a cell at
            // rangeCol2 + 1 in the same row. The method returns early when the row has no cell at
            // or left of column.
            Viewport viewport = this.Viewport;
            int cellPresenterIndex = this.FindFirstCellBorderPresenterIndexByColumn(row, column);
            if (cellPresenterIndex < 0)
            {
                return;
            }
            int index = this.FindRowPresenter(row);

            Canvas rowPresenter = (Canvas)base.Children[index];
            double offsetX = this.Viewport.OffsetX;
            double offsetY = this.Viewport.OffsetY;
            double rowTop = Canvas.GetTop(rowPresenter);
            double rowLeft = Canvas.GetLeft(rowPresenter);
            if (cellPresenterIndex != -1)
            {


                CellBorderPresenter cellPresenter = (CellBorderPresenter)rowPresenter.Children[cellPresenterIndex];
                // it should at pre cell borders
                ComboLine bordersLine = null;
                int historyIndex = cellPresenterIndex;
                do
                {
                    bordersLine = ((CellBorderPresenter)rowPresenter.Children[historyIndex])[bordersIndex];
                    // After the loop, historyIndex is one below the cell whose border was last
                    // read; it is incremented again when the owner is fetched below.
                    historyIndex--;
                } while (historyIndex >= 0 && bordersLine == null);

                if (bordersLine != null && (bordersLine.StartCol <= column && column <= bordersLine.EndCol))
                {

                    ComboLine previousComboLine, nextComboline;
                    this.SplitComboLine(context, bordersLine, column, out previousComboLine, out nextComboline, rangeCol2);

                    // The owner may sit left of the floor position, so it is re-read at
                    // historyIndex + 1 instead of reusing cellPresenter.
                    cellPresenter = (CellBorderPresenter)rowPresenter.Children[historyIndex = historyIndex + 1];
                    // it not modify the presenters, just the model
                    cellPresenter[bordersIndex] = null;

                    if (previousComboLine != null)
                    {
                        cellPresenter[bordersIndex] = previousComboLine;
                    }

                    if (nextComboline != null)
                    {
                        CellBorderPresenter targetPresernter;
                        // Looks for an existing cell at the tail's first column; a negative result
                        // is used as the complement of the insertion point.
                        int targetPosition = ((RowBorderPresenter)rowPresenter).FindCellPresenterIndex(rangeCol2 + 1);
                        // A new cell is created when no cell exists at that column or when the
                        // floor cell is the last in the row. For a missing column it lands at the
                        // complement position, decremented here and then inserted at + 1, and it
                        // is positioned relative to the row as in SplitVerticalBorder.
                        if (cellPresenterIndex == rowPresenter.Children.Count - 1 || targetPosition < 0)
                        {
                            if (targetPosition < 0)
                            {
                                // it can not found a presenter, so it will bigin one new.
                                cellPresenterIndex = ~targetPosition;
                                cellPresenterIndex--;
                            }

                            targetPresernter = new CellBorderPresenter();
                            targetPresernter.Column = nextComboline.StartCol;
                            targetPresernter[bordersIndex] = nextComboline;
                            double x, y, width, height;
                            viewport.GetLayoutInfo(row, nextComboline.StartCol, out x, out y, out width, out height);
                            Canvas.SetTop(targetPresernter, y - rowTop);
                            Canvas.SetLeft(targetPresernter, x - rowLeft);
                            rowPresenter.Children.Insert(cellPresenterIndex + 1, targetPresernter);
                        }
                        else
                        {

                            targetPresernter = (CellBorderPresenter)rowPresenter.Children[targetPosition];
                            // the presenter is same start column, just use the new border line
                            if (targetPresernter.Column == nextComboline.StartCol)
                            {
                                targetPresernter[bordersIndex] = nextComboline;
                            }
                        }
                    }

                    // As in the vertical case, an owner left without borders is removed. The tail
                    // is inserted at a column past the owner, so historyIndex still points at it.
                    if (!cellPresenter.IsNotEmpty())
                    {
                        rowPresenter.Children.RemoveAt(historyIndex);
                    }
                }

            }
        }

        /// <summary>
        /// Produces the pieces of comboLine that survive a cut at splitIndex: the part before it,
        /// and the part after endRangeIndex. Top and bottom edges are cut along columns; every
        /// other index is cut along rows. Example: columns 2..10 with splitIndex 5 and
        /// endRangeIndex 7 give 2..4 and 8..10. A split outside the line, or on a one-cell line,
        /// yields neither piece.
        /// </summary>
        private void SplitComboLine(PaintingContext context, ComboLine comboLine, int splitIndex,
            out ComboLine previousComboLine, out ComboLine nextComboline, int endRangeIndex)
        {
            GrapeCity.Spreadsheet.BordersIndex bordersIndex = comboLine.BordersIndex;
            previousComboLine = null;
            nextComboline = null;
            if (bordersIndex == GrapeCity.Spreadsheet.BordersIndex.EdgeTop ||
                bordersIndex == GrapeCity.Spreadsheet.BordersIndex.EdgeBottom)
            {
                int startCol = comboLine.StartCol;
                int endCol = comboLine.EndCol;
                if (splitIndex < startCol || splitIndex > endCol)
                {
                    return;
                }

                if (startCol == endCol)
                {
                    return;
                }

                // show new separated border for split cell range 
                if (splitIndex != startCol)
                {
                    previousComboLine = comboLine.Clone();
                    previousComboLine.StartCol = startCol;
                    previousComboLine.EndCol = splitIndex - 1;
                }


                // There is no tail when the split is on the last cell or the cleared range reaches
                // the line's end. A split at startCol with such a range therefore leaves nothing,
                // and callers remove the whole line.
                if (splitIndex != endCol)
                {
                    if (endRangeIndex < endCol)
                    {
                        nextComboline = comboLine.Clone();
                        nextComboline.StartCol = endRangeIndex + 1;
                        nextComboline.EndCol = endCol;
                    }
                }
            }
            else
            {
                // The same rules apply along rows, using StartRow and EndRow.
                int startRow = comboLine.StartRow;
                int endRow = comboLine.EndRow;
                if (splitIndex < startRow || splitIndex > endRow)
                {
                    return;
                }

                if (startRow == endRow)
                {
                    return;
                }

                // show new separated border for split cell range 
                if (splitIndex != startRow)
                {
                    previousComboLine = comboLine.Clone();
                    previousComboLine.StartRow = startRow;
                    previousComboLine.EndRow = splitIndex - 1;
                }

                if (splitIndex != endRow)
                {
                    if (endRangeIndex < endRow)
                    {
                        nextComboline = comboLine.Clone();
                        nextComboline.StartRow = endRangeIndex + 1;
                        nextComboline.EndRow = endRow;
                    }
                }
            }
        }
        /// <summary>
        /// Exact lookup by binary search, first for the row presenter by RowIndex and then for its
        /// cell by Column; returns null when either is missing.
        /// </summary>
        internal CellBorderPresenter FindCellPresenter(int row, int column)
        {
            int rowPresenterIndex = this.FindRowPresenter(row);
            if (rowPresenterIndex < 0)
            {
                return null;
            }
            Canvas rowPresenter = (Canvas)base.Children[rowPresenterIndex];
            UIElementCollection cellPresenters = rowPresenter.Children;
            int first = 0;
            int last = cellPresenters.Count - 1;
            while (first <= last)
            {
                int position = (first + last) / 2;
                int currentColumn;
                if ((currentColumn = ((CellBorderPresenter)(cellPresenters[position])).Column) == column)
                {
                    return (CellBorderPresenter)cellPresenters[position];
                }

                if (column < currentColumn)
                {
                    last = position - 1;
                }
                else
                {
                    first = position + 1;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the row presenters for rows fromRow..toRow. Before a row that still holds cells
        /// is removed, both vertical edges of every viewport column are cut with range
        /// fromRow..toRow, so a line starting in a removed row continues below toRow. Example: a
        /// right edge over rows 3..20, with rows 0..5 cleared, gets a new segment for rows 6..20 at
        /// row 6.
        /// </summary>
        private void ClearEntireRow(PaintingContext context, int fromRow, int toRow)
        {
            // An inverted range does nothing.
            if (fromRow > toRow)
            {
                return;
            }

            int rowIndex;
            for (int row = fromRow; row <= toRow; row++)
            {
                rowIndex = this.FindRowPresenter(row);
                if (rowIndex >= 0)
                {
                    UIElementCollection rowPresenters = base.Children;
                    RowBorderPresenter rowPresenter = (RowBorderPresenter) (rowPresenters[rowIndex]);
                    UIElementCollection cellPresenters = rowPresenter.Children;
                    if (cellPresenters.Count != 0)
                    {
                        int startColumn = this.Viewport.Column;
                        int endColumn = this.Viewport.Column2;
                        GrapeCity.Spreadsheet.Worksheet worksheet = this.Viewport.Spread.ActiveSheet;
                        for (int col = startColumn; col <= endColumn; col++)
                        {
                            SplitVerticalBorder(context, row, col, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft, fromRow,
                                toRow);
                            SplitVerticalBorder(context, row, col, GrapeCity.Spreadsheet.BordersIndex.EdgeRight, fromRow,
                                toRow);
                        }
                    }

                    // The row presenter is removed whether or not it still held cells.
                    rowPresenters.RemoveAt(rowIndex);
                }
            }
        }
    }
}
