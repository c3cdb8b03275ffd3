// Stands in for the spreadsheet engine (GrapeCity.Spreadsheet), which cannot be had: only what the parts call.
namespace GrapeCity.CalcEngine
{
    /// <summary>A single calculated value that a callee can fill.</summary>
    public partial interface IPrimitiveValue
    {
        PrimitiveValueType ValueType { get; }

        void SetValue(string value, bool isFormula);
    }
}
