// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>A table kept as a ClosedXML table, so it is saved with the workbook.</summary>
    public partial class Table : ITable
    {
        private Worksheet _sheet;
        private IXLTable _xl;
        private ITableStyle _tableStyle;

        internal Table(Worksheet sheet, IXLTable xl)
        {
            _sheet = sheet;
            _xl = xl;
        }

        internal IXLTable Xl
        {
            get { return _xl; }
        }

        /// <summary>Has the table stand on another sheet as the ClosedXML table made for it there (see <see cref="Tables.Take"/>).</summary>
        internal void MoveTo(Worksheet sheet, IXLTable xl)
        {
            _sheet = sheet;
            _xl = xl;
        }

        public string Name
        {
            get { return _xl.Name; }
            set { _xl.Name = value; }
        }

        public IWorksheet Worksheet
        {
            get { return _sheet; }
        }

        public Reference Reference
        {
            get
            {
                var address = _xl.RangeAddress;
                return new Reference(address.FirstAddress.RowNumber - 1, address.FirstAddress.ColumnNumber - 1, address.LastAddress.RowNumber - 1, address.LastAddress.ColumnNumber - 1);
            }
        }

        /// <summary>The block the table covers, header and totals rows included.</summary>
        public Reference Range
        {
            get { return Reference; }
        }

        IRange ITable.Range
        {
            get
            {
                var r = Reference;
                return _sheet.Range(r.Row, r.Column, r.Row2, r.Column2);
            }
        }

        public IRange TotalsRowRange
        {
            get
            {
                if (!_xl.ShowTotalsRow)
                {
                    return null;
                }
                var r = Reference;
                return _sheet.Range(r.Row2, r.Column, r.Row2, r.Column2);
            }
        }

        public bool ShowHeaders
        {
            get { return _xl.ShowHeaderRow; }
            set { _xl.ShowHeaderRow = value; }
        }

        public bool ShowTotals
        {
            get { return _xl.ShowTotalsRow; }
            set { _xl.ShowTotalsRow = value; }
        }

        public bool ShowTableStyleRowStripes
        {
            get { return _xl.ShowRowStripes; }
            set { _xl.ShowRowStripes = value; }
        }

        public bool ShowTableStyleColumnStripes
        {
            get { return _xl.ShowColumnStripes; }
            set { _xl.ShowColumnStripes = value; }
        }

        public bool ShowTableStyleFirstColumn
        {
            get { return _xl.EmphasizeFirstColumn; }
            set { _xl.EmphasizeFirstColumn = value; }
        }

        public bool ShowTableStyleLastColumn
        {
            get { return _xl.EmphasizeLastColumn; }
            set { _xl.EmphasizeLastColumn = value; }
        }

        public bool ShowAutoFilterDropDown
        {
            get { return _xl.ShowAutoFilter; }
            set { _xl.ShowAutoFilter = value; }
        }

        public bool ShowAutoFilter
        {
            get { return _xl.ShowAutoFilter; }
        }

        /// <summary>The table's filter, or null when its buttons are off.</summary>
        public AutoFilter AutoFilter
        {
            get { return _xl.ShowAutoFilter ? new AutoFilter(_sheet, _xl.AutoFilter, this) : null; }
        }

        /// <summary>The table's style; a built-in style is also written to the package.</summary>
        public ITableStyle TableStyle
        {
            get { return _tableStyle ?? _sheet.Workbook?.TableStyles[_xl.Theme.Name]; }
            set
            {
                _tableStyle = value;
                if (value != null && value.BuiltIn)
                {
                    _xl.Theme = XLTableTheme.FromName(value.Name);
                }
            }
        }

        public void Delete()
        {
            _sheet.Tables.Remove(this);
        }
    }
}
