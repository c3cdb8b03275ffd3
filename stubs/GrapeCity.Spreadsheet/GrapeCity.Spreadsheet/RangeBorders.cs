// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    internal sealed partial class RangeBorders : IBorders
    {
        private readonly CellRange _range;

        internal RangeBorders(CellRange range)
        {
            _range = range;
        }

        public IBorder this[BordersIndex index]
        {
            get
            {
                return new BorderEdge(
                    () => XlStyles.ToBorder(_range.FirstStyle.Border)[index],
                    line =>
                    {
                        foreach (CellRange area in _range.AreaRanges)
                        {
                            SetLine(area, index, line);
                        }
                    });
            }
        }

        /// <summary>
        /// The edges go to the cells along each side of every block, the inside lines between its
        /// cells, and the diagonals to every cell.
        /// </summary>
        public void ApplyBorder(Border border)
        {
            foreach (CellRange area in _range.AreaRanges)
            {
                if (!border.Diagonal.IsEmpty())
                {
                    SetLine(area, BordersIndex.DiagonalUp, border.DiagonalUp ? border.Diagonal : BorderLine.NoLine);
                    SetLine(area, BordersIndex.DiagonalDown, border.DiagonalDown ? border.Diagonal : BorderLine.NoLine);
                }
                SetLine(area, BordersIndex.EdgeLeft, border.Left);
                SetLine(area, BordersIndex.EdgeTop, border.Top);
                SetLine(area, BordersIndex.EdgeRight, border.Right);
                SetLine(area, BordersIndex.EdgeBottom, border.Bottom);
                SetLine(area, BordersIndex.InsideHorizontal, border.Horizontal);
                SetLine(area, BordersIndex.InsideVertical, border.Vertical);
            }
        }

        /// <summary>
        /// Sets one line of a block where it lies: an edge on the cells along that side, an inside
        /// line on both cells beside each line between rows or columns.
        /// </summary>
        private static void SetLine(CellRange area, BordersIndex index, BorderLine line)
        {
            if (line.IsEmpty())
            {
                return;
            }
            int last = area.RowCount - 1;
            int lastColumn = area.ColumnCount - 1;
            switch (index)
            {
                case BordersIndex.EdgeLeft:
                    Set(area[0, 0, last, 0], index, line);
                    break;
                case BordersIndex.EdgeRight:
                    Set(area[0, lastColumn, last, lastColumn], index, line);
                    break;
                case BordersIndex.EdgeTop:
                    Set(area[0, 0, 0, lastColumn], index, line);
                    break;
                case BordersIndex.EdgeBottom:
                    Set(area[last, 0, last, lastColumn], index, line);
                    break;
                // Whole columns (rows) keep one style for all their rows (columns), so their inside
                // lines go to the top and bottom (left and right) of every row (column), where every
                // row but one would make each cell of the block; the block's outer edges then get back
                // the lines they had.
                case BordersIndex.InsideHorizontal:
                    if (last > 0)
                    {
                        List<Action> kept = area.AllRows ? Kept(area[0, 0, 0, lastColumn], BordersIndex.EdgeTop).Concat(Kept(area[last, 0, last, lastColumn], BordersIndex.EdgeBottom)).ToList() : new List<Action>();
                        Set(area[0, 0, area.AllRows ? last : last - 1, lastColumn], BordersIndex.EdgeBottom, line);
                        Set(area[area.AllRows ? 0 : 1, 0, last, lastColumn], BordersIndex.EdgeTop, line);
                        kept.ForEach(putBack => putBack());
                    }
                    break;
                case BordersIndex.InsideVertical:
                    if (lastColumn > 0)
                    {
                        List<Action> kept = area.AllColumns ? Kept(area[0, 0, last, 0], BordersIndex.EdgeLeft).Concat(Kept(area[0, lastColumn, last, lastColumn], BordersIndex.EdgeRight)).ToList() : new List<Action>();
                        Set(area[0, 0, last, area.AllColumns ? lastColumn : lastColumn - 1], BordersIndex.EdgeRight, line);
                        Set(area[0, area.AllColumns ? 0 : 1, last, lastColumn], BordersIndex.EdgeLeft, line);
                        kept.ForEach(putBack => putBack());
                    }
                    break;
                default:
                    Set(area, index, line);
                    break;
            }
        }

        /// <summary>
        /// Reads the line on one side of a block's outer edge; what it gives puts that line back on the
        /// edge's cells: a whole row or column of the sheet through its own style, then its cells in use.
        /// </summary>
        private static List<Action> Kept(IRange cells, BordersIndex side)
        {
            var edge = (CellRange)cells;
            IXLWorksheet xl = ((Worksheet)edge.Worksheet).Xl;
            bool whole = edge.AllRows || edge.AllColumns;
            var kept = new List<Action>();
            if (whole)
            {
                BorderLine was = XlStyles.ToBorder((edge.AllColumns ? xl.Row(edge.Row + 1).Style : xl.Column(edge.Column + 1).Style).Border)[side];
                kept.Add(() => Set(edge, side, was));
            }
            foreach (IXLCell cell in whole ? edge.XlRange.CellsUsed(XLCellsUsedOptions.All) : edge.XlRange.Cells())
            {
                BorderLine line = XlStyles.ToBorder(cell.Style.Border)[side];
                kept.Add(() => XlStyles.Apply(side, line, cell.Style.Border));
            }
            return kept;
        }

        private static void Set(IRange cells, BordersIndex edge, BorderLine line)
        {
            ((CellRange)cells).SetStyle(style => XlStyles.Apply(edge, line, style.Border));
        }
    }
}
