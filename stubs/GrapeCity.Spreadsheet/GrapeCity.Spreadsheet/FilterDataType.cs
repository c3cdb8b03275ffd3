// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>What most values of a filter column are, which decides the filter menu offered.</summary>
    public enum FilterDataType
    {
        Text,
        Number,
        DateTime,
    }
}
