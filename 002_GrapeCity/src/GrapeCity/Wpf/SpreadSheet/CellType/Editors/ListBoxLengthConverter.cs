/*
 * Converts between ListBoxLength and text or numbers, acting as the type converter named on that
 * struct. ConvertFrom reads a star weight, one of the three named lengths, or a plain number,
 * which it takes as pixels. ConvertTo writes matching text, so its output is accepted back by
 * ConvertFrom.
 */
namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    public class ListBoxLengthConverter : TypeConverter
    {
        private static string starSuffix = "*";

        /// <summary>
        /// Paired by index with namedLengthTexts, so the two arrays must keep the same order.
        /// </summary>
        private static ListBoxLength[] namedLengths = new ListBoxLength[3]
        {
            ListBoxLength.Auto,
            ListBoxLength.SizeToSubItems,
            ListBoxLength.SizeToHeader
        };

        /// <summary>
        /// These are lower case but are matched ignoring case in ConvertFrom.
        /// </summary>
        private static string[] namedLengthTexts = new string[3] { "auto", "sizetosubitems", "sizetoheader" };

        /// <summary>
        /// Only the integer, floating-point, decimal and string type codes return true; any other
        /// source type returns false.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            switch (Type.GetTypeCode(sourceType))
            {
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                case TypeCode.String:
                    return true;
                default:
                    return false;
            }
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            if (value is string s)
            {
                // Whitespace is trimmed first, so " 2* " is read like "2*".
                s = s.Trim();
                if (s.EndsWith(starSuffix, StringComparison.Ordinal))
                {
                    double num;
                    string value2 = s.Substring(0, s.Length - ListBoxLengthConverter.starSuffix.Length);
                    // The text before "*" is the weight, parsed with the given culture or else the
                    // current one. Under the invariant culture "2.5*" gives Star 2.5, and a bare
                    // "*" gives weight 1.0.
                    num = (string.IsNullOrEmpty(value2) ? 1.0 : Convert.ToDouble(value2, culture ?? CultureInfo.CurrentCulture));
                    return new ListBoxLength(num, ListBoxLengthUnitType.Star);
                }
                // The name lookup runs after the star test, so "auto" or "AUTO" returns the shared
                // Auto instance. Text that matches no name falls through to the number parse.
                for (int i = 0; i < ListBoxLengthConverter.namedLengthTexts.Length; i++)
                {
                    if (s.Equals(ListBoxLengthConverter.namedLengthTexts[i], StringComparison.OrdinalIgnoreCase))
                    {
                        return ListBoxLengthConverter.namedLengths[i];
                    }
                }
            }
            double value3 = Convert.ToDouble(value, culture ?? CultureInfo.CurrentCulture);
            // NaN, which the constructor would reject, is returned as Auto instead.
            if (double.IsNaN(value3))
            {
                return ListBoxLength.Auto;
            }
            return new ListBoxLength(value3);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == (Type)null)
            {
                throw new ArgumentNullException(nameof(destinationType));
            }
            if (destinationType != typeof(string))
            {
                throw new NotSupportedException(SR.GetString("NotSupportedException.CannotConvertTo", (object)"ListBoxLengthConverter", (object)destinationType.ToString()));
            }
            if (!(value is ListBoxLength listBoxLength))
            {
                throw new ArgumentException(SR.GetString("ArgumentException.ValueShouldNotBe", (object)"null"), nameof(value));
            }
            // Named units are written capitalized, which ConvertFrom still matches because it
            // ignores case.
            switch (listBoxLength.UnitType)
            {
                case ListBoxLengthUnitType.Auto:
                    return "Auto";
                case ListBoxLengthUnitType.SizeToSubItems:
                    return "SizeToSubItems";
                case ListBoxLengthUnitType.SizeToHeader:
                    return "SizeToHeader";
                case ListBoxLengthUnitType.Star:
                    // A star weight for which DoubleHelper.AreClose(1.0, Value) holds prints as a bare
                    // "*", which ConvertFrom reads back as weight 1.0.
                    if (DoubleHelper.AreClose(1.0, listBoxLength.Value))
                    {
                        return ListBoxLengthConverter.starSuffix;
                    }
                    return Convert.ToString(listBoxLength.Value, culture ?? CultureInfo.CurrentCulture) + ListBoxLengthConverter.starSuffix;
                default:
                    // Pixel lengths land here and are written as the bare number, which
                    // ConvertFrom reads back as a pixel length.
                    return Convert.ToString(listBoxLength.Value, culture ?? CultureInfo.CurrentCulture);
            }
        }
    }
}
