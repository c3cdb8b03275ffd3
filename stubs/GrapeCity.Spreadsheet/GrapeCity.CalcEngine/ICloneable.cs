// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.CalcEngine
{
    /// <summary>An object that makes a typed copy of itself.</summary>
    public partial interface ICloneable<T>
    {
        T Clone();
    }
}
