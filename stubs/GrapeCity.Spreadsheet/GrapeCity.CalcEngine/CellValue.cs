// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Globalization;

namespace GrapeCity.CalcEngine
{
    /// <summary>A cell's value: nothing, a number (dates as their serial number), text, TRUE/FALSE or an error.</summary>
    public partial class CellValue : IPrimitiveValue
    {
        private object _value;

        /// <summary>The value as set: null, double, string, bool, DateTime or CalcError.</summary>
        public object Value
        {
            get { return _value; }
        }

        public PrimitiveValueType ValueType
        {
            get
            {
                if (_value == null)
                {
                    return PrimitiveValueType.Empty;
                }
                if (_value is string)
                {
                    return PrimitiveValueType.Text;
                }
                if (_value is bool)
                {
                    return PrimitiveValueType.Boolean;
                }
                if (_value is CalcError)
                {
                    return PrimitiveValueType.Error;
                }
                return PrimitiveValueType.Number;
            }
        }

        /// <summary>Sets text; a formula's text ("=...") is kept as it is.</summary>
        public void SetValue(string value, bool isFormula)
        {
            _value = value;
        }

        /// <summary>Sets any value; other numeric types are kept as double.</summary>
        public void SetValue(object value)
        {
            if (value is IConvertible && !(value is string) && !(value is bool) && !(value is DateTime) && !(value is char))
            {
                value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            _value = value;
        }

        [Obsolete("Formulas take numbers through their evaluation context.")]
        public double GetNumber(EvaluationContext context, bool convert)
        {
            if (_value is double)
            {
                return (double)_value;
            }
            if (_value is DateTime)
            {
                return ((DateTime)_value).ToOADate();
            }
            if (convert)
            {
                if (_value is bool)
                {
                    return (bool)_value ? 1 : 0;
                }
                double d;
                string text = _value as string;
                if (text != null && double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out d))
                {
                    return d;
                }
            }
            return 0;
        }
    }
}
