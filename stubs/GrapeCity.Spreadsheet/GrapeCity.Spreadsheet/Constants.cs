// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    public static partial class Constants
    {
        /// <summary>The row index that stands for the add-new row of a data-bound sheet (the view's new-row index).</summary>
        public const int NewRow = int.MaxValue - 1;
    }
}
