// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A table (list object) on a worksheet.</summary>
    public partial interface ITable
    {
        string Name { get; }

        IWorksheet Worksheet { get; }

        /// <summary>The whole table, header and totals rows included.</summary>
        IRange Range { get; }

        /// <summary>The totals row, or null when it is hidden.</summary>
        IRange TotalsRowRange { get; }

        bool ShowHeaders { get; set; }

        bool ShowTotals { get; set; }

        bool ShowTableStyleRowStripes { get; set; }

        bool ShowTableStyleColumnStripes { get; set; }

        bool ShowTableStyleFirstColumn { get; set; }

        bool ShowTableStyleLastColumn { get; set; }

        bool ShowAutoFilterDropDown { get; }

        bool ShowAutoFilter { get; }

        ITableStyle TableStyle { get; set; }
    }
}
