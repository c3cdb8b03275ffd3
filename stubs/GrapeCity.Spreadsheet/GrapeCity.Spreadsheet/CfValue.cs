// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using GrapeCity.CalcEngine;

namespace GrapeCity.Spreadsheet
{
    /// <summary>A threshold of a conditional format: a value, or a formula.</summary>
    public partial struct CfValue
    {
        /// <summary>The value; null for a formula.</summary>
        public IPrimitiveValue Value;

        /// <summary>The formula; null for a value.</summary>
        public Expression Expression;
    }
}
