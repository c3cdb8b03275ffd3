// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>The format a table style gives one part of a table.</summary>
    public partial interface ITableStyleElement
    {
        DifferentialFormat Formatting { get; }

        /// <summary>True once the element's format has anything set.</summary>
        bool HasFormat { get; }

        /// <summary>Rows or columns per stripe (stripe elements only).</summary>
        int StripeSize { get; }
    }
}
