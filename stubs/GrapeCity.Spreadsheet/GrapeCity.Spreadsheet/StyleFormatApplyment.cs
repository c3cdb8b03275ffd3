// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    /// <summary>Which parts of a StyleFormat a named style applies.</summary>
    [System.Flags]
    public enum StyleFormatApplyment
    {
        NumberFormat = 1,
        Alignment = 2,
        Font = 4,
        Border = 8,
        Interior = 16,
        Protection = 32,
        All = 63,
    }
}
