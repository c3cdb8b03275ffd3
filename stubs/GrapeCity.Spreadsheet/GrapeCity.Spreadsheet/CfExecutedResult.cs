// Stands in for the spreadsheet engine (GrapeCity.Spreadsheet), which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>What conditional formats give a cell: the format to show it with and an icon.</summary>
    public partial struct CfExecutedResult
    {
        public static readonly CfExecutedResult Empty = new CfExecutedResult();

        /// <summary>A field, so that callers can pass it by reference.</summary>
        public StyleFormat Format;

        public CfIcon Icon;
    }
}
