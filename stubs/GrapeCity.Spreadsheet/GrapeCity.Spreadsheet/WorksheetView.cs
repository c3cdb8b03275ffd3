// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// How a worksheet is shown: selections, active cell, zoom, gridlines, headings, frozen or split
    /// panes. Settings that the .xlsx format keeps live in the ClosedXML sheet view.
    /// </summary>
    public partial class WorksheetView
    {
        /// <summary>The gridline color index that means "automatic".</summary>
        public const int AutomaticGridlineColorIndex = 64;

        private readonly Worksheet _sheet;
        private readonly List<Reference> _selections = new List<Reference>();
        private int _activeRow;
        private int _activeColumn;
        private int _gridlineColorIndex = AutomaticGridlineColorIndex;
        private bool _split;

        internal WorksheetView(Worksheet sheet)
        {
            _sheet = sheet;
        }

        private IXLSheetView XlView
        {
            get { return _sheet.Xl.SheetView; }
        }

        #region Selection
        /// <summary>Which selection range holds the active cell.</summary>
        public int ActiveCellIndex { get; set; }

        public int SelectionCount
        {
            get { return _selections.Count; }
        }

        public void AddSelection(int row, int column, int row2, int column2, bool notify = true)
        {
            _selections.Add(new Reference(Math.Min(row, row2), Math.Min(column, column2), Math.Max(row, row2), Math.Max(column, column2)));
        }

        public void ClearSelections(bool notify = true)
        {
            _selections.Clear();
            ActiveCellIndex = 0;
        }

        /// <summary>Makes the block the only selection, its first cell active.</summary>
        public void SetSelection(Reference reference)
        {
            ClearSelections(false);
            AddSelection(reference.Row, reference.Column, reference.Row2, reference.Column2, false);
            SetActiveCell(Math.Max(0, reference.Row), Math.Max(0, reference.Column), false, false);
        }

        /// <summary>Takes the selections and active cell of another sheet's view, without telling the view.</summary>
        internal void CopySelection(WorksheetView source)
        {
            _selections.Clear();
            _selections.AddRange(source._selections);
            ActiveCellIndex = source.ActiveCellIndex;
            _activeRow = source._activeRow;
            _activeColumn = source._activeColumn;
        }

        public Reference GetSelection(int index)
        {
            return _selections[index];
        }

        public Reference[] GetSelections(bool copy = true)
        {
            return _selections.ToArray();
        }

        /// <summary>True when the cell lies in one of the selection ranges.</summary>
        public bool IsBelongToSelection(int row, int column)
        {
            return _selections.Any(r => r.Contains(row, column));
        }

        public void GetActiveCell(out int row, out int column)
        {
            row = _activeRow;
            column = _activeColumn;
        }

        /// <summary>
        /// Moves the active cell and tells the view; with moveViewport the view also scrolls it
        /// into sight.
        /// </summary>
        public void SetActiveCell(int row, int column, bool moveViewport, bool notify)
        {
            _activeRow = row;
            _activeColumn = column;
            _sheet.WorkbookSet?.UIManager?.ActiveCellChanged(_sheet, row, column, moveViewport);
        }
        #endregion

        #region Display
        public int ZoomScale
        {
            get { return XlView.ZoomScale; }
            set { XlView.ZoomScale = Math.Max(10, Math.Min(400, value)); }
        }

        public bool DisplayGridlines
        {
            get { return _sheet.Xl.ShowGridLines; }
            set { _sheet.Xl.ShowGridLines = value; }
        }

        public bool DisplayHeadings
        {
            get { return _sheet.Xl.ShowRowColHeaders; }
            set { _sheet.Xl.ShowRowColHeaders = value; }
        }

        public bool DisplayFormulas
        {
            get { return _sheet.Xl.ShowFormulas; }
            set { _sheet.Xl.ShowFormulas = value; }
        }

        public bool DisplayOutline
        {
            get { return _sheet.Xl.ShowOutlineSymbols; }
            set { _sheet.Xl.ShowOutlineSymbols = value; }
        }

        /// <summary>Palette index of the gridline color; 64 is automatic.</summary>
        public int GridlineColorIndex
        {
            get { return _gridlineColorIndex; }
            set { _gridlineColorIndex = value; }
        }

        public bool DefaultGridlineColor
        {
            get { return _gridlineColorIndex == AutomaticGridlineColorIndex; }
            set
            {
                if (value)
                {
                    _gridlineColorIndex = AutomaticGridlineColorIndex;
                }
            }
        }

        public CellReference TopLeftCell
        {
            get
            {
                var cell = XlView.TopLeftCellAddress;
                return cell == null || cell.RowNumber == 0 ? new CellReference(0, 0) : new CellReference(cell.RowNumber - 1, cell.ColumnNumber - 1);
            }
            set { XlView.TopLeftCellAddress = _sheet.Xl.Cell(value.Row + 1, value.Column + 1).Address; }
        }
        #endregion

        #region Panes
        /// <summary>Rows above the pane split (frozen or split).</summary>
        public int SplitRow
        {
            get { return XlView.SplitRow; }
            set { XlView.SplitRow = Math.Max(0, value); }
        }

        /// <summary>Columns left of the pane split (frozen or split).</summary>
        public int SplitColumn
        {
            get { return XlView.SplitColumn; }
            set { XlView.SplitColumn = Math.Max(0, value); }
        }

        /// <summary>True when the split rows and columns are frozen.</summary>
        public bool FreezePanes
        {
            get { return !_split && (SplitRow > 0 || SplitColumn > 0); }
            set
            {
                _split = !value;
                if (value)
                {
                    XlView.Freeze(SplitRow, SplitColumn);
                }
            }
        }

        /// <summary>True when the window is split into movable panes.</summary>
        public bool Split
        {
            get { return _split && (SplitRow > 0 || SplitColumn > 0); }
            set { _split = value; }
        }
        #endregion
    }
}
