// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>Receives one run of equally sized rows or columns: first and last model index, size in pixels (0 = hidden), whether it can be resized, and its merge policy.</summary>
    public delegate void LayoutRunCallback(int startIndex, int endIndex, int size, bool resizable, MergePolicy mergePolicy);

    /// <summary>
    /// Row and column sizes in pixels, hidden rows and columns, merged cells, outline levels and the
    /// panes of a worksheet. Sizes come from the ClosedXML sheet (points and character widths).
    /// </summary>
    public partial class LayoutManager
    {
        private readonly Worksheet _sheet;
        private readonly int[] _paneRows = new int[2];
        private readonly int[] _paneColumns = new int[2];
        private readonly int[] _paneOffsetsY = new int[2];
        private readonly int[] _paneOffsetsX = new int[2];
        private int _activePaneRow;
        private int _activePaneColumn;

        internal LayoutManager(Worksheet sheet)
        {
            _sheet = sheet;
        }

        private IXLWorksheet Xl
        {
            get { return _sheet.Xl; }
        }

        #region Sizes
        internal static int PointsToPixels(double points)
        {
            return (int)Math.Round(points * 96.0 / 72.0, MidpointRounding.AwayFromZero);
        }

        internal static double PixelsToPoints(double pixels)
        {
            return pixels * 72.0 / 96.0;
        }

        /// <summary>Character width units (a 7-pixel digit plus 5 pixels of padding) to pixels.</summary>
        internal static int CharactersToPixels(double width)
        {
            return width <= 0 ? 0 : (int)Math.Truncate(width * 7 + 5);
        }

        internal static double PixelsToCharacters(double pixels)
        {
            return pixels <= 5 ? pixels / 12.0 : (pixels - 5) / 7.0;
        }

        /// <summary>Height in pixels of a row (0 when hidden); -1 gives the default height.</summary>
        public int GetRowHeight(int row)
        {
            if (row < 0)
            {
                return PointsToPixels(Xl.RowHeight);
            }
            var xlRow = Xl.Row(row + 1);
            return xlRow.IsHidden ? 0 : PointsToPixels(xlRow.Height);
        }

        /// <summary>Width in pixels of a column (0 when hidden); -1 gives the default width.</summary>
        public int GetColumnWidth(int column)
        {
            if (column < 0)
            {
                return CharactersToPixels(Xl.ColumnWidth);
            }
            var xlColumn = Xl.Column(column + 1);
            return xlColumn.IsHidden ? 0 : CharactersToPixels(xlColumn.Width);
        }

        public void SetRowHeight(int row, int row2, int pixels)
        {
            Xl.Rows(row + 1, row2 + 1).Height = PixelsToPoints(pixels);
        }

        public void SetColumnWidth(int column, int column2, int pixels)
        {
            Xl.Columns(column + 1, column2 + 1).Width = PixelsToCharacters(pixels);
        }

        /// <summary>
        /// Calls back once per run of rows (or columns) of the same size between start and end,
        /// in order; only rows the sheet has touched can differ from the default.
        /// </summary>
        public void GenerateUILayout(int start, int end, bool isRow, LayoutRunCallback callback)
        {
            var special = new SortedDictionary<int, int>();
            if (isRow)
            {
                foreach (var row in Xl.Rows())
                {
                    int index = row.RowNumber() - 1;
                    if (index >= start && index <= end)
                    {
                        special[index] = GetRowHeight(index);
                    }
                }
            }
            else
            {
                foreach (var column in Xl.Columns())
                {
                    int index = column.ColumnNumber() - 1;
                    if (index >= start && index <= end)
                    {
                        special[index] = GetColumnWidth(index);
                    }
                }
            }
            int defaultSize = isRow ? GetRowHeight(-1) : GetColumnWidth(-1);
            int runStart = start;
            int runSize = -1;
            int position = start;
            foreach (var pair in special)
            {
                if (pair.Key > position)
                {
                    Emit(ref runStart, ref runSize, position, pair.Key - 1, defaultSize, callback);
                }
                Emit(ref runStart, ref runSize, pair.Key, pair.Key, pair.Value, callback);
                position = pair.Key + 1;
            }
            if (position <= end)
            {
                Emit(ref runStart, ref runSize, position, end, defaultSize, callback);
            }
            if (runSize >= 0)
            {
                callback(runStart, end, runSize, true, MergePolicy.None);
            }
        }

        private static void Emit(ref int runStart, ref int runSize, int from, int to, int size, LayoutRunCallback callback)
        {
            if (runSize == size)
            {
                return;
            }
            if (runSize >= 0)
            {
                callback(runStart, from - 1, runSize, true, MergePolicy.None);
            }
            runStart = from;
            runSize = size;
        }

        public AxisVisibility GetRowAxisVisibility()
        {
            return new AxisVisibility(index => GetRowHeight(index) > 0);
        }

        public AxisVisibility GetColumnAxisVisibility()
        {
            return new AxisVisibility(index => GetColumnWidth(index) > 0);
        }

        /// <summary>The next row after index whose hidden state differs from index's, or RowCount.</summary>
        public int NextDifferenceVisibleRow(int index)
        {
            bool visible = GetRowHeight(index) > 0;
            var touched = Xl.Rows().Select(r => r.RowNumber() - 1).Where(i => i > index).OrderBy(i => i);
            int previous = index;
            foreach (var i in touched)
            {
                if (i > previous + 1 && visible != (GetRowHeight(-1) > 0))
                {
                    return previous + 1;
                }
                if ((GetRowHeight(i) > 0) != visible)
                {
                    return i;
                }
                previous = i;
            }
            return previous + 1 < _sheet.RowCount && visible != (GetRowHeight(-1) > 0) ? previous + 1 : _sheet.RowCount;
        }

        /// <summary>The next column after index whose hidden state differs from index's, or ColumnCount.</summary>
        public int NextDifferenceVisibleColumn(int index)
        {
            bool visible = GetColumnWidth(index) > 0;
            var touched = Xl.Columns().Select(c => c.ColumnNumber() - 1).Where(i => i > index).OrderBy(i => i);
            int previous = index;
            foreach (var i in touched)
            {
                if (i > previous + 1 && visible != (GetColumnWidth(-1) > 0))
                {
                    return previous + 1;
                }
                if ((GetColumnWidth(i) > 0) != visible)
                {
                    return i;
                }
                previous = i;
            }
            return previous + 1 < _sheet.ColumnCount && visible != (GetColumnWidth(-1) > 0) ? previous + 1 : _sheet.ColumnCount;
        }

        /// <summary>The deepest outline level of the rows (true) or columns (false).</summary>
        public int GetMaxOutlineLevel(bool rows)
        {
            return rows ? Xl.Rows().Select(r => r.OutlineLevel).DefaultIfEmpty(0).Max() : Xl.Columns().Select(c => c.OutlineLevel).DefaultIfEmpty(0).Max();
        }

        /// <summary>True when the rows (or columns) have outline groups.</summary>
        public bool IsOutlineAvailable(bool rows)
        {
            return GetMaxOutlineLevel(rows) > 0;
        }
        #endregion

        #region Merged cells
        /// <summary>True when the sheet has merged cells.</summary>
        public bool IsMergedCellAvailable()
        {
            return Xl.MergedRanges.Any();
        }

        private IEnumerable<Reference> MergedRanges
        {
            get
            {
                foreach (var range in Xl.MergedRanges)
                {
                    var address = range.RangeAddress;
                    yield return new Reference(address.FirstAddress.RowNumber - 1, address.FirstAddress.ColumnNumber - 1, address.LastAddress.RowNumber - 1, address.LastAddress.ColumnNumber - 1);
                }
            }
        }

        /// <summary>The merged block holding the cell, if any.</summary>
        public bool FindMergedCell(int row, int column, out Reference mergedCell)
        {
            foreach (var merged in MergedRanges)
            {
                if (merged.Contains(row, column))
                {
                    mergedCell = merged;
                    return true;
                }
            }
            mergedCell = Reference.Empty;
            return false;
        }

        /// <summary>
        /// The block grown until no merged block sticks out of it; false when no merged block
        /// touches it.
        /// </summary>
        public bool FindMergedCell(int row, int column, int row2, int column2, out Reference result)
        {
            var merged = MergedRanges.ToList();
            result = new Reference(row, column, row2, column2);
            bool found = false;
            bool grown;
            do
            {
                grown = false;
                foreach (var m in merged)
                {
                    if (result.IsIntersected(m) && !result.Contains(m))
                    {
                        result = result.Union(m.Row, m.Column, m.Row2, m.Column2);
                        grown = true;
                    }
                    found |= result.IsIntersected(m);
                }
            }
            while (grown);
            if (!found)
            {
                result = Reference.Empty;
            }
            return found;
        }

        /// <summary>The first merged block overlapping the block, or Empty.</summary>
        public Reference FindOverlapMergedCell(int row, int column, int row2, int column2)
        {
            foreach (var merged in MergedRanges)
            {
                if (merged.IsIntersected(row, column, row2, column2))
                {
                    return merged;
                }
            }
            return Reference.Empty;
        }
        #endregion

        #region Panes
        /// <summary>Panes stacked top to bottom: 2 when rows are frozen or split.</summary>
        public int GetVerticalPaneCount()
        {
            return _sheet.View.SplitRow > 0 ? 2 : 1;
        }

        /// <summary>Panes side by side: 2 when columns are frozen or split.</summary>
        public int GetHorizontalPaneCount()
        {
            return _sheet.View.SplitColumn > 0 ? 2 : 1;
        }

        public void GetActivePane(out int paneRow, out int paneColumn)
        {
            paneRow = Math.Min(_activePaneRow, GetVerticalPaneCount() - 1);
            paneColumn = Math.Min(_activePaneColumn, GetHorizontalPaneCount() - 1);
        }

        public void SetActivePane(int paneRow, int paneColumn)
        {
            _activePaneRow = paneRow;
            _activePaneColumn = paneColumn;
        }

        /// <summary>The first row a pane shows; the lower pane of frozen rows starts at the split.</summary>
        public int GetPaneRow(int paneRow)
        {
            var view = _sheet.View;
            if (paneRow > 0 && view.FreezePanes)
            {
                return Math.Max(_paneRows[1], view.SplitRow);
            }
            return _paneRows[Math.Max(0, Math.Min(1, paneRow))];
        }

        public int GetPaneColumn(int paneColumn)
        {
            var view = _sheet.View;
            if (paneColumn > 0 && view.FreezePanes)
            {
                return Math.Max(_paneColumns[1], view.SplitColumn);
            }
            return _paneColumns[Math.Max(0, Math.Min(1, paneColumn))];
        }

        public void SetPaneRow(int paneRow, int row)
        {
            _paneRows[Math.Max(0, Math.Min(1, paneRow))] = row;
        }

        public void SetPaneColumn(int paneColumn, int column)
        {
            _paneColumns[Math.Max(0, Math.Min(1, paneColumn))] = column;
        }

        /// <summary>The pixel offset into the first row of a pane, at the current zoom.</summary>
        public int GetScaledPaneOffsetY(int paneRow)
        {
            return (int)Math.Round(_paneOffsetsY[Math.Max(0, Math.Min(1, paneRow))] * _sheet.View.ZoomScale / 100.0);
        }

        /// <summary>The pixel offset into the first column of a pane, at the current zoom.</summary>
        public int GetScaledPaneOffsetX(int paneColumn)
        {
            return (int)Math.Round(_paneOffsetsX[Math.Max(0, Math.Min(1, paneColumn))] * _sheet.View.ZoomScale / 100.0);
        }

        /// <summary>The unscaled pixel offset into the first row of a pane.</summary>
        public int GetPaneOffsetY(int paneRow)
        {
            return _paneOffsetsY[Math.Max(0, Math.Min(1, paneRow))];
        }

        public void SetPaneOffsetY(int paneRow, int offset)
        {
            _paneOffsetsY[Math.Max(0, Math.Min(1, paneRow))] = offset;
        }

        /// <summary>The unscaled pixel offset into the first column of a pane.</summary>
        public int GetPaneOffsetX(int paneColumn)
        {
            return _paneOffsetsX[Math.Max(0, Math.Min(1, paneColumn))];
        }

        public void SetPaneOffsetX(int paneColumn, int offset)
        {
            _paneOffsetsX[Math.Max(0, Math.Min(1, paneColumn))] = offset;
        }
        #endregion
    }
}
