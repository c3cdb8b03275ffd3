// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Linq;
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// The row (or column) outline (grouping) of a worksheet, read from the ClosedXML rows' (or
    /// columns') outline levels. A block is a run of rows or columns with the same level.
    /// </summary>
    public partial class Outline : IOutline
    {
        private readonly Worksheet _sheet;
        private readonly bool _columns;

        internal Outline(Worksheet sheet, bool columns = false)
        {
            _sheet = sheet;
            _columns = columns;
        }

        public SummaryRow SummaryRow
        {
            get { return _sheet.Xl.Outline.SummaryVLocation == XLOutlineSummaryVLocation.Top ? SummaryRow.Above : SummaryRow.Below; }
            set { _sheet.Xl.Outline.SummaryVLocation = value == SummaryRow.Above ? XLOutlineSummaryVLocation.Top : XLOutlineSummaryVLocation.Bottom; }
        }

        public SummaryColumn SummaryColumn
        {
            get { return _sheet.Xl.Outline.SummaryHLocation == XLOutlineSummaryHLocation.Left ? SummaryColumn.Left : SummaryColumn.Right; }
            set { _sheet.Xl.Outline.SummaryHLocation = value == SummaryColumn.Left ? XLOutlineSummaryHLocation.Left : XLOutlineSummaryHLocation.Right; }
        }

        public int MaxOutlineLevel
        {
            get { return _sheet.LayoutManager.GetMaxOutlineLevel(!_columns); }
        }

        private int Count
        {
            get { return _columns ? _sheet.ColumnCount : _sheet.RowCount; }
        }

        private int Level(int index)
        {
            return index < 0 || index >= Count ? 0 : _columns ? _sheet.Xl.Column(index + 1).OutlineLevel : _sheet.Xl.Row(index + 1).OutlineLevel;
        }

        /// <summary>The block holding start: its bounds, level and whether it is collapsed; returns its first row.</summary>
        public int GetFirstBlock(int start, out int blockStart, out int blockEnd, out int level, out bool collapsed)
        {
            Block(start, out blockStart, out blockEnd, out level, out collapsed);
            return blockStart;
        }

        /// <summary>The block after the one starting at modelIndex; returns its first row, or Int32.MaxValue after the last.</summary>
        public int GetNextBlock(int modelIndex, out int blockStart, out int blockEnd, out int level, out bool collapsed)
        {
            Block(modelIndex, out int _, out int end, out int _, out bool _);
            if (end >= Count - 1)
            {
                blockStart = blockEnd = level = 0;
                collapsed = false;
                return int.MaxValue;
            }
            Block(end + 1, out blockStart, out blockEnd, out level, out collapsed);
            return blockStart;
        }

        private void Block(int index, out int blockStart, out int blockEnd, out int level, out bool collapsed)
        {
            int lvl = level = Level(index);
            if (lvl == 0)
            {
                // Rows never grouped have level 0, so a level-0 block reaches from the grouped row
                // before it to the grouped row after it.
                var grouped = _columns ? _sheet.Xl.Columns().Where(c => c.OutlineLevel > 0).Select(c => c.ColumnNumber() - 1).ToArray()
                    : _sheet.Xl.Rows().Where(r => r.OutlineLevel > 0).Select(r => r.RowNumber() - 1).ToArray();
                blockStart = grouped.Where(i => i < index).DefaultIfEmpty(-1).Max() + 1;
                blockEnd = grouped.Where(i => i > index).DefaultIfEmpty(Count).Min() - 1;
                collapsed = false;
                return;
            }
            blockStart = index;
            while (blockStart > 0 && Level(blockStart - 1) == lvl)
            {
                blockStart--;
            }
            blockEnd = index;
            while (blockEnd < Count - 1 && Level(blockEnd + 1) == lvl)
            {
                blockEnd++;
            }
            collapsed = _columns ? _sheet.Xl.Column(blockStart + 1).IsHidden : _sheet.Xl.Row(blockStart + 1).IsHidden;
        }
    }
}
