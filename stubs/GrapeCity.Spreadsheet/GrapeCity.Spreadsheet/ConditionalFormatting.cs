// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using GrapeCity.CalcEngine;
using GrapeCity.Spreadsheet.UI;

namespace GrapeCity.Spreadsheet
{
    /// <summary>Helpers for conditional-format rules.</summary>
    public static partial class ConditionalFormatting
    {
        /// <summary>
        /// Reads a threshold as typed for the cell at row, column: a Formula threshold, or text
        /// starting with "=", is a formula; anything else is read as typed input.
        /// </summary>
        public static CfValue GetCfValue(Worksheet worksheet, int row, int column, string text, ParseInputMode mode, CfValueType valueType)
        {
            var result = new CfValue();
            if (valueType == CfValueType.Formula && text != null && !text.StartsWith("="))
            {
                text = "=" + text;
            }
            IPrimitiveValue value;
            Expression expression;
            int error;
            if (UIHelper.ParseInput(worksheet, text, null, row, column, out value, out expression, out error, mode))
            {
                result.Value = value;
                result.Expression = expression;
            }
            return result;
        }
    }
}
