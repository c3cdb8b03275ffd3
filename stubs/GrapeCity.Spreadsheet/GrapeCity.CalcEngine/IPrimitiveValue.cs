// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.CalcEngine
{
    /// <summary>A single calculated value that a callee can fill.</summary>
    public partial interface IPrimitiveValue
    {
        PrimitiveValueType ValueType { get; }

        void SetValue(string value, bool isFormula);

        /// <summary>The value as a number; with convert, text and TRUE/FALSE are turned into one.</summary>
        [Obsolete("Formulas take numbers through their evaluation context.")]
        double GetNumber(EvaluationContext context, bool convert);
    }
}
