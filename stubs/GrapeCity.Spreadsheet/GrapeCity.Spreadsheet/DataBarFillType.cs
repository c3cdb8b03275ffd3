// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.Spreadsheet
{
    public enum DataBarFillType
    {
        Solid,
        Gradient,
    }
}
