// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.CalcEngine
{
    /// <summary>Helpers about calculated values.</summary>
    public static partial class CalcHelper
    {
        /// <summary>True for a value formulas take as a number: any numeric type, a date or a time span (not text, TRUE/FALSE or an error).</summary>
        public static bool IsNumericValue(object value)
        {
            switch (Type.GetTypeCode(value?.GetType()))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                case TypeCode.DateTime:
                    return true;
            }
            return value is TimeSpan;
        }
    }
}
