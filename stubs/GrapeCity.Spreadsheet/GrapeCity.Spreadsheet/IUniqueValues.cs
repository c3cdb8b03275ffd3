// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>A rule on values that appear more than once, or only once, among the cells.</summary>
    public partial interface IUniqueValues : IFormatCondition
    {
        DupeUnique DupeUnique { get; set; }
    }
}
