// Stands in for the spreadsheet engine (GrapeCity.Spreadsheet), which cannot be had: only what the parts call.
using ClosedXML.Excel;

namespace GrapeCity.Spreadsheet
{
    /// <summary>The filter of a worksheet, kept as the ClosedXML sheet's auto filter.</summary>
    public partial class AutoFilter
    {
        private readonly Worksheet _sheet;

        internal AutoFilter(Worksheet sheet)
        {
            _sheet = sheet;
        }

        private IXLAutoFilter Xl
        {
            get { return _sheet.Xl.AutoFilter; }
        }

        public Worksheet Worksheet
        {
            get { return _sheet; }
        }

        /// <summary>The filtered block, header row included.</summary>
        public IRange Range
        {
            get
            {
                var address = Xl.Range.RangeAddress;
                return _sheet.Range(address.FirstAddress.RowNumber - 1, address.FirstAddress.ColumnNumber - 1, address.LastAddress.RowNumber - 1, address.LastAddress.ColumnNumber - 1);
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
