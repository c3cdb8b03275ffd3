// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>The borders of a range or style.</summary>
    public partial interface IBorders
    {
        IBorder this[BordersIndex index] { get; }

        /// <summary>Sets every edge the border has set.</summary>
        void ApplyBorder(Border border);
    }
}
