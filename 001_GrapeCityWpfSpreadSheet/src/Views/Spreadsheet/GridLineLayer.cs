/*
 * Draws worksheet grid lines as combo lines held in cell border presenters, and paints the Normal
 * style fill as the layer background when that fill has a pattern. For each cell, BuildCellBorder
 * checks whether a real border or overflowing text occupies an edge, and calls BuildStraightBorder
 * only for free edges. BuildStraightBorder either lengthens a contiguous grid line already stored
 * in an earlier presenter among the layer's children, or starts a new one-cell line colored with
 * the shared _gridlineColor. UpdateSettings sets that brush, the background and the visibility; it
 * runs in the constructor and again at the start of Refresh, before the base refresh. While the
 * patterned background is in use, measure and arrange bypass the base layout.
 */
#nullable disable
using GrapeCity.Spreadsheet;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BorderLine = GrapeCity.Spreadsheet.BorderLine;
using PatternType = GrapeCity.Spreadsheet.PatternType;
using Color = GrapeCity.Spreadsheet.Color;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// The children searched in BuildStraightBorder are panels whose children are
    /// CellBorderPresenter instances; the casts there depend on that layout.
    /// </summary>
    internal class GridLineLayer : LineLayer
    {
        /// <summary>
        /// Brush given to every grid line this layer creates; it stays null until
        /// UpdateGridlineColor first runs.
        /// </summary>
        internal Brush _gridlineColor;

        public GridLineLayer(Viewport viewport)
          : base(viewport)
        {
          // Keeps the layer out of hit testing, so pointer input passes to the elements beneath
          // the lines.
          this.IsHitTestVisible = false;
          // Sets the background, visibility and grid line color before any borders are built.
          this.UpdateSettings();
        }

        private void UpdateGridlineColor()
        {
          Viewport viewport = this.Viewport;
          Worksheet sheet = viewport.Worksheet;
          WorksheetView view = sheet.View;
          // A custom color is used only when the sheet does not ask for the default color and its
          // color index is not 64; every other case falls through to the fallback brush at the
          // end.
          if (!view.DefaultGridlineColor)
          {
            ColorManager colorManager = sheet.WorkbookSet.ColorManager;
            int gridlineColorIndex = sheet.View.GridlineColorIndex;
            if (gridlineColorIndex != 64)
            {
              // The stored index is shifted down by 8 before lookup, so an index of 10 reads
              // indexed color 2; the brush comes from a Gray50 pattern fill with that color on
              // white, not from a solid color.
              Fill fill1 = new Fill(PatternType.Gray50, Color.FromIndexedColor(gridlineColorIndex - 8, 0.0), Color.FromArgb((byte) 255, (byte) 255, (byte) 255));
              this._gridlineColor = Spread.SharedObjects.RequireBrush(ref fill1);
              // Freezing makes the brush read-only under WPF Freezable rules, so later code cannot
              // alter it.
              this._gridlineColor.Freeze();
              return;
            }
          }
          // Fallback: light gray on screen, black when the spread is in print view mode.
          this._gridlineColor = viewport.Spread.ViewMode != ViewMode.Print ? Brushes.LightGray : Brushes.Black;
        }

        /// <summary>
        /// Returns false when the edge was merged into an existing line, and true when a new
        /// one-cell line was stored in cellBorderPresenter. W is the same edge of the previous cell
        /// along the line, N and S are the perpendicular edges meeting at its start, and the four
        /// diagonals belong to the two cells beside that corner.
        /// </summary>
        private bool BuildStraightBorder(
          PaintingContext context,
          int row,
          int column,
          GrapeCity.Spreadsheet.BordersIndex bordersIndex,
          ref CellBorderPresenter cellBorderPresenter)
        {
          Viewport viewport = this.Viewport;
          BorderLine borderLine = BorderLine.NoLine;
          BorderLine W = BorderLine.NoLine;
          BorderLine E = BorderLine.NoLine;
          BorderLine N = BorderLine.NoLine;
          BorderLine S = BorderLine.NoLine;
          BorderLine nw = BorderLine.NoLine;
          BorderLine ne = BorderLine.NoLine;
          BorderLine sw = BorderLine.NoLine;
          BorderLine se = BorderLine.NoLine;
          // True while the edge may still extend the previous grid line; each check below can
          // clear it, which forces a new line.
          bool flag1 = true;
          switch (bordersIndex)
          {
            case GrapeCity.Spreadsheet.BordersIndex.EdgeTop:
              // The first column has no cell to its left, so a horizontal line cannot continue
              // from one and must start here.
              if (column == 0)
              {
                W = BorderLine.Empty;
                flag1 = false;
              }
              else
                W = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row, column - 1, GrapeCity.Spreadsheet.BordersIndex.EdgeTop, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              N = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row - 1, column, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              S = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row, column, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              nw = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row - 1, column, GrapeCity.Spreadsheet.BordersIndex.DiagonalDown, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              ne = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row - 1, column, GrapeCity.Spreadsheet.BordersIndex.DiagonalUp, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              sw = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row, column, GrapeCity.Spreadsheet.BordersIndex.DiagonalDown, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              se = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row, column, GrapeCity.Spreadsheet.BordersIndex.DiagonalUp, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              break;
            case GrapeCity.Spreadsheet.BordersIndex.EdgeBottom:
              if (column == 0)
              {
                W = BorderLine.Empty;
                flag1 = false;
              }
              else
                W = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row, column - 1, GrapeCity.Spreadsheet.BordersIndex.EdgeBottom, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              N = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row, column, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              S = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row + 1, column, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              nw = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row, column, GrapeCity.Spreadsheet.BordersIndex.DiagonalDown, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              ne = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row, column, GrapeCity.Spreadsheet.BordersIndex.DiagonalUp, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              sw = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row + 1, column, GrapeCity.Spreadsheet.BordersIndex.DiagonalDown, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              se = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row + 1, column, GrapeCity.Spreadsheet.BordersIndex.DiagonalUp, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              break;
            case GrapeCity.Spreadsheet.BordersIndex.EdgeRight:
              if (row == 0)
              {
                W = BorderLine.Empty;
              }
              else
                W = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row - 1, column, GrapeCity.Spreadsheet.BordersIndex.EdgeRight, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              N = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row, column, GrapeCity.Spreadsheet.BordersIndex.EdgeTop, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              S = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row, column + 1, GrapeCity.Spreadsheet.BordersIndex.EdgeTop, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              nw = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row, column, GrapeCity.Spreadsheet.BordersIndex.DiagonalDown, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              ne = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row, column, GrapeCity.Spreadsheet.BordersIndex.DiagonalUp, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              sw = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row, column + 1, GrapeCity.Spreadsheet.BordersIndex.DiagonalDown, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              se = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row, column + 1, GrapeCity.Spreadsheet.BordersIndex.DiagonalUp, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              break;
            case GrapeCity.Spreadsheet.BordersIndex.EdgeLeft:
              if (row == 0)
              {
                W = BorderLine.Empty;
                flag1 = false;
              }
              else
                W = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row - 1, column, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              N = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row, column - 1, GrapeCity.Spreadsheet.BordersIndex.EdgeTop, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              S = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row, column, GrapeCity.Spreadsheet.BordersIndex.EdgeTop, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              nw = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row, column - 1, GrapeCity.Spreadsheet.BordersIndex.DiagonalDown, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              ne = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row, column - 1, GrapeCity.Spreadsheet.BordersIndex.DiagonalUp, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              sw = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row, column, GrapeCity.Spreadsheet.BordersIndex.DiagonalDown, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              se = this._borderLineLayoutEngine.GetBorderLine(viewport, context, row, column, GrapeCity.Spreadsheet.BordersIndex.DiagonalUp, false, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft);
              break;
          }
          // Merging also needs no diagonal line in the adjacent cells and a previous edge equal to
          // the no-line value, meaning that segment was itself a grid line.
          if (flag1)
            flag1 = BorderLineLayoutEngine.IsEmptyOrNoLine(nw.Style) && BorderLineLayoutEngine.IsEmptyOrNoLine(ne.Style) && BorderLineLayoutEngine.IsEmptyOrNoLine(se.Style) && BorderLineLayoutEngine.IsEmptyOrNoLine(sw.Style) && W.Equals(borderLine);
          if (flag1)
          {
            // If the stronger of the two crossing lines outranks the grid line, a real border
            // crosses here and the run is broken.
            BorderLine borderLine1 = this._borderLineLayoutEngine.Max(N, S);
            flag1 = !this._borderLineLayoutEngine.CompareGreater(borderLine1, borderLine);
          }
          // A crossing double line also breaks the run, even when it does not outrank the grid
          // line.
          if (flag1 && (BorderLineLayoutEngine.IsDoubleLine(N) || BorderLineLayoutEngine.IsDoubleLine(S)))
            flag1 = false;
          if (flag1)
          {
            int colParent;
            int col;
            switch (bordersIndex)
            {
              case GrapeCity.Spreadsheet.BordersIndex.EdgeTop:
              case GrapeCity.Spreadsheet.BordersIndex.EdgeBottom:
                // The line found must end exactly at the previous column to be extended. Example:
                // a line covering columns 3 to 5 grows to 6 for the cell in column 6, but the cell
                // in column 8 starts a new line.
                this.FindFirstCellIndexContainsHorizontalBorder(row, column, bordersIndex, out colParent, out col);
                if (colParent >= 0 && col >= 0)
                {
                  ComboLine comboLine = ((CellBorderPresenter) ((Panel) this.Children[colParent]).Children[col])[bordersIndex];
                  if (comboLine.EndCol == column - 1)
                    comboLine.EndCol = column;
                  else
                    flag1 = false;
                  break;
                }
                flag1 = false;
                break;
              case GrapeCity.Spreadsheet.BordersIndex.EdgeLeft:
              case GrapeCity.Spreadsheet.BordersIndex.EdgeRight:
                // Same rule for vertical edges using rows: EndRow must equal row - 1 before it is
                // advanced to row.
                this.FindFirstCellIndexContainsVerticalBorder(row, column, bordersIndex, out colParent, out col);
                if (colParent >= 0 && col >= 0)
                {
                  ComboLine comboLine = ((CellBorderPresenter) ((Panel) this.Children[colParent]).Children[col])[bordersIndex];
                  if (comboLine.EndRow == row - 1)
                  {
                    comboLine.EndRow = row;
                    break;
                  }
                  flag1 = false;
                  break;
                }
                flag1 = false;
                break;
            }
          }
          // Merged, so no new line is created and the presenter passed in is left as it was.
          if (flag1)
            return false;
          // A new segment starts and ends on this cell; calls for the following cells may lengthen
          // it through the search above.
          ComboLine comboLine1 = BorderLineLayoutEngine.CreateComBoLine(this.Viewport.Spread, borderLine);
          comboLine1.Color = this._gridlineColor;
          comboLine1.IsGridLine = true;
          comboLine1.BordersIndex = bordersIndex;
          comboLine1.StartRow = row;
          comboLine1.EndRow = row;
          comboLine1.StartCol = column;
          comboLine1.EndCol = column;
          // The presenter is created only when a cell needs a new line, and the caller receives it
          // through the ref parameter.
          if (cellBorderPresenter == null)
            cellBorderPresenter = new CellBorderPresenter();
          cellBorderPresenter[bordersIndex] = comboLine1;
          return true;
        }

        /// <summary>
        /// False when both lines have styles other than Empty; otherwise true only if the one that
        /// is not Empty is Empty or NoLine. Example: Empty with NoLine gives true, Empty with a
        /// thin line gives false.
        /// </summary>
        private static bool ShouldPaintGridLine(
          BorderLine borderLine,
          BorderLine neighborBorderLine)
        {
          if (borderLine.Style != BorderLineStyle.Empty && neighborBorderLine.Style != BorderLineStyle.Empty)
            return false;
          return borderLine.Style == BorderLineStyle.Empty ? BorderLineLayoutEngine.IsEmptyOrNoLine(neighborBorderLine.Style) : BorderLineLayoutEngine.IsEmptyOrNoLine(borderLine.Style);
        }

        /// <summary>
        /// Every cell handles its left and top edges, and only the last column and last row add
        /// right and bottom edges. Each inner edge is therefore built once, from the cell to its
        /// right or below.
        /// </summary>
        internal override void BuildCellBorder(
          PaintingContext context,
          int row,
          int column,
          bool isLastRow,
          bool isLastCol,
          ref CellBorderPresenter cellBorderPresenter)
        {
          Viewport viewport = this.Viewport;
          // Text running over its neighbours hides the grid lines between the cells it covers.
          OverflowData overflowData = viewport.CellsContentLayer?.GetOverflowData(row);
          // The left edge is skipped when the overflow for this row contains the previous column,
          // or when the cell has a real left border. The right edge of the last column checks the
          // column itself.
          if ((overflowData == null || !overflowData.Contains(column - 1)) && BorderLineLayoutEngine.IsEmptyOrNoLine(this._borderLineLayoutEngine.GetCellActualBorderLine(viewport, context, row, column, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft).Style))
            this.BuildStraightBorder(context, row, column, GrapeCity.Spreadsheet.BordersIndex.EdgeLeft, ref cellBorderPresenter);

          if (isLastCol && (overflowData == null || !overflowData.Contains(column)) && BorderLineLayoutEngine.IsEmptyOrNoLine(this._borderLineLayoutEngine.GetCellActualBorderLine(viewport, context, row, column, GrapeCity.Spreadsheet.BordersIndex.EdgeRight).Style))
            this.BuildStraightBorder(context, row, column, GrapeCity.Spreadsheet.BordersIndex.EdgeRight, ref cellBorderPresenter);

          if (BorderLineLayoutEngine.IsEmptyOrNoLine(this._borderLineLayoutEngine.GetCellActualBorderLine(viewport, context, row, column, GrapeCity.Spreadsheet.BordersIndex.EdgeTop).Style))
            this.BuildStraightBorder(context, row, column, GrapeCity.Spreadsheet.BordersIndex.EdgeTop, ref cellBorderPresenter);

          // The bottom edge is built only for the last row, and only when that cell has no real
          // bottom border.
          if (!isLastRow || !BorderLineLayoutEngine.IsEmptyOrNoLine(this._borderLineLayoutEngine.GetCellActualBorderLine(viewport, context, row, column, GrapeCity.Spreadsheet.BordersIndex.EdgeBottom).Style))
            return;
          this.BuildStraightBorder(context, row, column, GrapeCity.Spreadsheet.BordersIndex.EdgeBottom, ref cellBorderPresenter);
        }

        /// <summary>
        /// Viewports other than cell viewports always show the layer; cell viewports follow the
        /// sheet's DisplayGridlines setting.
        /// </summary>
        internal override bool Visible => this.Viewport.ViewportType != ViewportType.Cell || this.Viewport.Worksheet.View.DisplayGridlines;

        /// <summary>
        /// In a cell viewport whose Normal style fill has a pattern, the fill brush becomes the
        /// background and the layer is shown even when grid lines are turned off. In that case the
        /// method returns before the grid line color is recomputed.
        /// </summary>
        private void UpdateSettings()
        {
          Viewport viewport = this.Viewport;
          if (viewport.ViewportType == ViewportType.Cell)
          {
            Fill fill = this.Viewport.Worksheet.Workbook.Styles.NormalStyle.Fill;
            if (fill.PatternType != PatternType.None)
            {
              this.Background = Spread.SharedObjects.GetBrush(ref fill);
              this.Visibility = Visibility.Visible;
              return;
            }
          }
          this.Visibility = this.Visible ? Visibility.Visible : Visibility.Collapsed;
          // Without a patterned fill the background is cleared, so a brush left from an earlier
          // patterned fill is not kept.
          this.Background = null;
          this.UpdateGridlineColor();
        }

        internal override void Refresh()
        {
          // Settings are refreshed before the base refresh, so the base runs with the current
          // color and visibility.
          this.UpdateSettings();
          base.Refresh();
          this.InvalidateVisual();
        }

        /// <summary>
        /// With a patterned background the layer claims the whole available size instead of using
        /// the base measurement; the same fill check appears in UpdateSettings and ArrangeOverride.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
          Viewport viewport = this.Viewport;
          if (viewport.ViewportType == ViewportType.Cell)
          {
            Fill fill = viewport.Worksheet.Workbook.Styles.NormalStyle.Fill;
            if (fill.PatternType != PatternType.None)
              return availableSize;
          }
          return base.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
          Viewport viewport = this.Viewport;
          if (viewport.ViewportType == ViewportType.Cell)
          {
            Fill fill = viewport.Worksheet.Workbook.Styles.NormalStyle.Fill;
            if (fill.PatternType != PatternType.None)
            {
              // The range check relies on the enum order from Gray50 to Gray8. It also needs a
              // DrawingBrush background and a viewport whose first row and column do not pass its
              // last ones.
              if (fill.PatternType >= PatternType.Gray50 && fill.PatternType <= PatternType.Gray8 && this.Background is DrawingBrush background && viewport.Row <= viewport.Row2 && viewport.Column <= viewport.Column2)
              {
                double left;
                double top;
                // The viewport's first cell gives the absolute offset that AlignPatternBrush uses
                // to shift the pattern brush.
                viewport.GetCellAbsolutePosition(viewport.Row, viewport.Column, out left, out top);
                DrawingBrush newPatternBrush = CellType.CellBackground.AlignPatternBrush(background, left, top);
                // The background is replaced only when AlignPatternBrush returns a different
                // brush, so an unchanged brush leaves the property alone.
                if (newPatternBrush != background)
                  this.Background = (Brush) newPatternBrush;
              }
              // The patterned background skips the base arrange and simply takes the full size it
              // is given.
              return arrangeSize;
            }
          }
          return base.ArrangeOverride(arrangeSize);
        }
    }
}
