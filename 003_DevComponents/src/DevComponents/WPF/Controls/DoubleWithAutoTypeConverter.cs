/*
 * Lets text such as XAML give a double either as a number or as the word Auto: ConvertFrom turns
 * Auto into NaN, and ConvertTo turns NaN back into Auto so the value survives a round trip.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Converts between double and string where "Auto" stands for double.NaN (size taken from content).
    /// </summary>
    public class DoubleWithAutoTypeConverter : TypeConverter
    {
        private const string Auto = "Auto";

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || sourceType == typeof(double) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || destinationType == typeof(double) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is double)
                return value;
            string text = value as string;
            if (text != null)
            {
                text = text.Trim();
                // The text is trimmed and compared ignoring case, so " auto " also yields NaN.
                if (string.Equals(text, Auto, StringComparison.OrdinalIgnoreCase))
                    return double.NaN;
                // Uses the given culture, else the current one; under the invariant culture
                // "1,234.5" gives 1234.5 because AllowThousands is set, and text that is not a
                // number throws FormatException.
                return double.Parse(text, NumberStyles.Float | NumberStyles.AllowThousands, culture ?? CultureInfo.CurrentCulture);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value is double)
            {
                double d = (double)value;
                if (destinationType == typeof(string))
                    return double.IsNaN(d) ? Auto : d.ToString(culture ?? CultureInfo.CurrentCulture);
                if (destinationType == typeof(double))
                    return d;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
