// Stands in for the spreadsheet engine (GrapeCity.Spreadsheet), which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    public enum DupeUnique
    {
        Duplicate,
        Unique,
    }
}
