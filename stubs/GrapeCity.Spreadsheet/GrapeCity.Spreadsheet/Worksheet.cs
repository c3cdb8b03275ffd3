// Stands in for the spreadsheet engine (GrapeCity.Spreadsheet), which cannot be had: only what the parts call.
using System;
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// A worksheet. Cells are kept in the ClosedXML worksheet it is bound to. When the sheet is
    /// protected, cells whose locked flag is set refuse changes; unlocked cells accept them.
    /// </summary>
    public partial class Worksheet : IWorksheet, ISheet
    {
        public const int MaxRowCount = 1048576;
        public const int MaxColumnCount = 16384;

        private readonly WorksheetType _type;
        private readonly Factory _factory;
        private string _name;
        private Workbook _workbook;
        private IXLWorksheet _xl;

        public Worksheet(string name, WorksheetType sheetType, Factory factory)
        {
            _name = name;
            _type = sheetType;
            _factory = factory;
            RowCount = MaxRowCount;
            ColumnCount = MaxColumnCount;
        }

        internal IXLWorksheet Xl
        {
            get { return _xl ?? (_xl = new XLWorkbook().AddWorksheet(string.IsNullOrEmpty(_name) ? "Sheet1" : _name)); }
        }

        internal void Attach(Workbook workbook, IXLWorksheet xl)
        {
            _workbook = workbook;
            _xl = xl;
            _name = xl.Name;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (value == _name)
                {
                    return;
                }
                _workbook?.CheckStructureEditable();
                if (_xl != null)
                {
                    _xl.Name = value;
                }
                _name = value;
            }
        }

        public WorksheetType Type
        {
            get { return _type; }
        }

        public Factory Factory
        {
            get { return _factory; }
        }

        public Workbook Workbook
        {
            get { return _workbook; }
        }

        IWorkbook IWorksheet.Workbook
        {
            get { return _workbook; }
        }

        public WorkbookSet WorkbookSet
        {
            get { return _workbook?.WorkbookSet; }
        }

        public int Index
        {
            get { return _workbook == null ? -1 : _workbook.Worksheets.IndexOf(this); }
        }

        public int RowCount { get; set; }

        public int ColumnCount { get; set; }

        public IRange Cells
        {
            get { return new CellRange(this, 0, 0, RowCount - 1, ColumnCount - 1); }
        }

        public IRange Range(string reference)
        {
            return Cells[reference];
        }

        public IRange Range(int row, int column, int row2, int column2)
        {
            return new CellRange(this, row, column, row2, column2);
        }

        /// <summary>The value of a cell; a formula cell gives its result.</summary>
        public object GetValue(int row, int column)
        {
            return CellRange.ToObject(Xl.Cell(row + 1, column + 1).Value);
        }

        public void SetValue(int row, int column, object value)
        {
            Range(row, column, row, column).Value = value;
        }

        #region Protection
        private string _password;

        public bool ProtectContents
        {
            get { return Xl.IsProtected; }
        }

        public void Protect(string password)
        {
            _password = string.IsNullOrEmpty(password) ? null : password;
            if (Xl.IsProtected)
            {
                Xl.Unprotect();
            }
            Xl.Protect(_password);
        }

        public bool Unprotect(string password)
        {
            if (!Xl.IsProtected)
            {
                return true;
            }
            if (_password != null && _password != password)
            {
                return false;
            }
            try
            {
                Xl.Unprotect(_password ?? password);
            }
            catch (ArgumentException)
            {
                return false;
            }
            _password = null;
            return true;
        }

        /// <summary>Throws when the sheet is protected and a cell of the block is locked.</summary>
        internal void CheckCellsEditable(int row, int column, int row2, int column2)
        {
            if (!Xl.IsProtected)
            {
                return;
            }
            var range = Xl.Range(row + 1, column + 1, row2 + 1, column2 + 1);
            // A large block is checked on its written cells and its corners; cells never written
            // carry the style of their row or column, which the corners show.
            long count = (long)(row2 - row + 1) * (column2 - column + 1);
            var cells = count <= 65536 ? range.Cells(false) : range.Cells(true);
            foreach (var cell in cells)
            {
                if (IsLocked(cell))
                {
                    throw Locked(cell.Address.ToStringRelative());
                }
            }
            if (count > 65536 && (IsLocked(row, column) || IsLocked(row2, column2)))
            {
                throw Locked(range.RangeAddress.ToStringRelative());
            }
        }

        private Exception Locked(string address)
        {
            return new InvalidOperationException("The cell " + address + " is locked on the protected sheet '" + _name + "'.");
        }

        /// <summary>Throws when the sheet is protected: formats cannot change then.</summary>
        internal void CheckFormatEditable()
        {
            if (Xl.IsProtected && !Xl.Protection.AllowedElements.HasFlag(XLSheetProtectionElements.FormatCells))
            {
                throw new InvalidOperationException("The sheet '" + _name + "' is protected.");
            }
        }

        internal bool IsLocked(int row, int column)
        {
            return IsLocked(Xl.Cell(row + 1, column + 1));
        }

        private static bool IsLocked(IXLCell cell)
        {
            return cell.Style.Protection.Locked;
        }

        #endregion

        public void Activate()
        {
            if (_workbook != null)
            {
                _workbook.ActiveSheet = this;
            }
        }
    }
}
