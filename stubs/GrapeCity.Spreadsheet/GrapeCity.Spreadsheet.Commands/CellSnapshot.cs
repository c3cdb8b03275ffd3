// Stands in for the spreadsheet engine, which can't be had: a helper of the commands.
using ClosedXML.Excel;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>A copy of a block of cells (values, formulas, formats, merges) that can be put back over the block, which the view is then told to redraw.</summary>
    internal sealed class CellSnapshot
    {
        private readonly Worksheet _sheet;
        private readonly Reference _area;
        private readonly XLWorkbook _copy = new XLWorkbook();

        internal CellSnapshot(Worksheet sheet, Reference area)
        {
            _sheet = sheet;
            _area = area;
            // The copy is held at the block's own place, so its formulas' references stay as they are.
            IXLWorksheet held = _copy.AddWorksheet("held");
            Block(sheet.Xl).CopyTo(held.Cell(_area.Row + 1, _area.Column + 1));
        }

        internal void Restore()
        {
            IXLRange block = Block(_sheet.Xl);
            block.Unmerge();
            block.Clear();
            RangeActionsCommand.LandTotals(Block(Held).CopyTo(block.FirstCell()));
            _sheet.Workbook?.OnCellsChanged();
            // The view draws the block again, as it was put back.
            _sheet.WorkbookSet?.UIManager?.DataChanged(_sheet, _area.Row, _area.Column, _area.Row2, _area.Column2, UI.ActionCategory.Data | UI.ActionCategory.Layout);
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
