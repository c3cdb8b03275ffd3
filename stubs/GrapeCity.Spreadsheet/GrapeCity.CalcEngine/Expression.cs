// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
namespace GrapeCity.CalcEngine
{
    /// <summary>A formula (A1 text without "=") and the cell it was written for; relative references count from that cell.</summary>
    public partial class Expression
    {
        public Expression(string formula, int row = 0, int column = 0)
        {
            Formula = formula != null && formula.StartsWith("=") ? formula.Substring(1) : formula;
            Row = row;
            Column = column;
        }

        public string Formula { get; }

        public int Row { get; }

        public int Column { get; }

        public override string ToString()
        {
            return Formula;
        }
    }
}
