// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.CalcEngine
{
    /// <summary>Settings formulas are evaluated with.</summary>
    public partial class EvaluationContext
    {
        /// <summary>Dates and times follow Excel's serial numbers, 1900 leap-year bug included.</summary>
        public bool ExcelDateTimeCompatible { get; } = true;
    }
}
