// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.CalcEngine
{
    public enum ReferenceStyle
    {
        A1,
        R1C1,
    }
}
