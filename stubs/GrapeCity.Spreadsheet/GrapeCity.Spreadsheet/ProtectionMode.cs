// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    [System.Flags]
    public enum ProtectionMode
    {
        None = 0,
    }
}
