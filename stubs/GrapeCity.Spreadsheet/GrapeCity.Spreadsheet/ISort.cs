// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    public partial interface ISort
    {
        System.Collections.Generic.IReadOnlyList<SortField> SortFields { get; }
    }
}
