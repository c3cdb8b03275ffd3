// Stands in for the spreadsheet engine (GrapeCity.Spreadsheet), which cannot be had: only what the parts call.
namespace GrapeCity.CalcEngine
{
    /// <summary>A parsed formula, kept as its A1 text.</summary>
    public partial class Expression
    {
        public Expression(string formula)
        {
            Formula = formula;
        }

        public string Formula { get; }

        public override string ToString()
        {
            return Formula;
        }
    }
}
