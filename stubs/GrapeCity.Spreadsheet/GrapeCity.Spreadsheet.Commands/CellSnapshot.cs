// Stands in for the spreadsheet engine, which can't be had: a helper of the commands.
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>
    /// A copy of a block of cells (values, formulas, formats, merges; the sheet's named cell styles with them) that can be put back over the block, which the view is then told to redraw.
    /// A block of whole columns, whole rows or the whole sheet also keeps the style of ClosedXML's columns, rows or sheet (see CellRange.SetStyle).
    /// </summary>
    internal sealed class CellSnapshot
    {
        private readonly Worksheet _sheet;
        private readonly Reference _area;
        private readonly XLWorkbook _copy = new XLWorkbook();
        private readonly CellRange _whole;
        private readonly List<(Reference Range, string Name)> _styleNames;

        internal CellSnapshot(Worksheet sheet, Reference area)
        {
            _sheet = sheet;
            _area = area;
            _styleNames = sheet.CopyStyleNames();
            // The copy is held at the block's own place, so its formulas' references stay as they are.
            IXLWorksheet held = _copy.AddWorksheet("held");
            var range = new CellRange(sheet, new[] { area });
            if (range.AllRows || range.AllColumns)
            {
                _whole = range;
                // The held sheet takes the sheet's style, and the columns and rows whose style differs from it theirs.
                held.Style = sheet.Xl.Style;
                foreach (int n in Columns(sheet.Xl).Where(n => !sheet.Xl.Column(n).Style.Equals(sheet.Xl.Style)).ToList())
                {
                    held.Column(n).Style = sheet.Xl.Column(n).Style;
                }
                foreach (int n in Rows(sheet.Xl).Where(n => !sheet.Xl.Row(n).Style.Equals(sheet.Xl.Style)).ToList())
                {
                    held.Row(n).Style = sheet.Xl.Row(n).Style;
                }
            }
            Block(sheet.Xl).CopyTo(held.Cell(_area.Row + 1, _area.Column + 1));
        }

        internal void Restore()
        {
            if (_whole != null)
            {
                // The sheet's, columns' and rows' styles go back first, as each one styles the cells under it.
                if (_whole.AllRows && _whole.AllColumns && !_sheet.Xl.Style.Equals(Held.Style))
                {
                    _sheet.Xl.Style = Held.Style;
                }
                foreach (int n in Columns(_sheet.Xl).Union(Columns(Held)).Where(n => !_sheet.Xl.Column(n).Style.Equals(Held.Column(n).Style)).ToList())
                {
                    _sheet.Xl.Column(n).Style = Held.Column(n).Style;
                }
                foreach (int n in Rows(_sheet.Xl).Union(Rows(Held)).Where(n => !_sheet.Xl.Row(n).Style.Equals(Held.Row(n).Style)).ToList())
                {
                    _sheet.Xl.Row(n).Style = Held.Row(n).Style;
                }
            }
            IXLRange block = Block(_sheet.Xl);
            block.Unmerge();
            block.Clear();
            RangeActionsCommand.LandTotals(Block(Held).CopyTo(block.FirstCell()));
            _sheet.RestoreStyleNames(_styleNames);
            try
            {
                _sheet.Workbook?.OnCellsChanged();
            }
            catch (System.ArgumentException)
            {
                // ClosedXML threw at the workbook's recalculation (which holds a formula giving NaN at #NUM! itself): the block is back, and the calculation is finished.
                _sheet.Workbook?.FinishCalculation(new IXLCell[0]);
            }
            // The view draws the block again, as it was put back.
            Redraw(_sheet, _area);
        }

        /// <summary>Tells the view to draw a block of cells again, once a command has changed how they look.</summary>
        internal static void Redraw(Worksheet sheet, Reference area)
        {
            sheet.WorkbookSet?.UIManager?.DataChanged(sheet, area.Row, area.Column, area.Row2, area.Column2, UI.ActionCategory.Data | UI.ActionCategory.Layout);
        }

        /// <summary>The block's columns that ClosedXML keeps in a sheet, when the block is whole columns.</summary>
        private IEnumerable<int> Columns(IXLWorksheet xl)
        {
            return _whole.AllRows ? xl.Columns().Select(c => c.ColumnNumber()).Where(n => n > _whole.Column && n <= _whole.Column2 + 1) : Enumerable.Empty<int>();
        }

        /// <summary>The block's rows that ClosedXML keeps in a sheet, when the block is whole rows.</summary>
        private IEnumerable<int> Rows(IXLWorksheet xl)
        {
            return _whole.AllColumns ? xl.Rows().Select(r => r.RowNumber()).Where(n => n > _whole.Row && n <= _whole.Row2 + 1) : Enumerable.Empty<int>();
        }

        /// <summary>The sheet holding the copy, its cells at the block's own place.</summary>
        internal IXLWorksheet Held
        {
            get { return _copy.Worksheet(1); }
        }

        private IXLRange Block(IXLWorksheet xl)
        {
            return xl.Range(_area.Row + 1, _area.Column + 1, _area.Row2 + 1, _area.Column2 + 1);
        }
    }
}
