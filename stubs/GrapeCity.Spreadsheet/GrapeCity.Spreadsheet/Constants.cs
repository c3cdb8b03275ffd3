// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    public static partial class Constants
    {
        /// <summary>The row index that stands for the add-new row of a data-bound sheet.</summary>
        public const int NewRow = -2;
    }
}
