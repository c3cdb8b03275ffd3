// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>The filter of a worksheet, kept as the ClosedXML sheet's auto filter.</summary>
    public partial class AutoFilter
    {
        private readonly Worksheet _sheet;
        private readonly IXLAutoFilter _xl;

        private readonly object _container;

        internal AutoFilter(Worksheet sheet, IXLAutoFilter xl = null, object container = null)
        {
            _sheet = sheet;
            _xl = xl;
            _container = container;
        }

        /// <summary>What the filter belongs to: the table (ITable) whose filter it is, or else the worksheet.</summary>
        public object Container
        {
            get { return _container ?? _sheet; }
        }

        internal IXLAutoFilter XlFilter
        {
            get { return Xl; }
        }

        private IXLAutoFilter Xl
        {
            get { return _xl ?? _sheet.Xl.AutoFilter; }
        }

        /// <summary>A column of the filter, counted from its first column.</summary>
        public AutoFilterColumn this[int index]
        {
            get
            {
                var range = Range;
                if (index < 0 || index > range.Column2 - range.Column)
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }
                return new AutoFilterColumn(this, index);
            }
        }

        /// <summary>The sort the filter keeps, or null when it is not sorted.</summary>
        public Sort Sort
        {
            get
            {
                if (!Xl.Sorted)
                {
                    return null;
                }
                int column = Xl.Range.RangeAddress.FirstAddress.ColumnNumber - 1 + Xl.SortColumn - 1;
                return new Sort(new[] { new SortField(column, Xl.SortOrder == XLSortOrder.Descending ? SortOrder.Descending : SortOrder.Ascending) });
            }
        }

        public Worksheet Worksheet
        {
            get { return _sheet; }
        }

        /// <summary>The filtered block, header row included.</summary>
        public Reference Range
        {
            get
            {
                var address = Xl.Range.RangeAddress;
                return new Reference(address.FirstAddress.RowNumber - 1, address.FirstAddress.ColumnNumber - 1, address.LastAddress.RowNumber - 1, address.LastAddress.ColumnNumber - 1);
            }
        }

        /// <summary>Filters the rows again by the current criteria (after the data changed).</summary>
        public void ApplyFilter()
        {
            Xl.Reapply();
        }

        /// <summary>Drops every criterion and shows all rows, keeping the filter buttons.</summary>
        public void ShowAllData()
        {
            var range = Xl.Range;
            Xl.Clear();
            range.SetAutoFilter();
        }
    }
}
