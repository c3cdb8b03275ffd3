using System;
using System.ComponentModel;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// Checks the values the cell types' settings are given, before they are stored.
    /// </summary>
    internal static class ValueValidator
    {
        /// <summary>
        /// A value below minimum is refused.
        /// </summary>
        internal static void CheckMinimum(int value, int minimum, string propertyName)
        {
            if ((value < minimum))
            {
                throw new ArgumentOutOfRangeException(propertyName, value, string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} must be {1} or more.", propertyName, minimum));
            }
        }

        /// <summary>
        /// A value the enum does not define is refused.
        /// </summary>
        internal static void CheckEnumValue(Type enumType, object value, string propertyName)
        {
            if ((ControlBase.IsValidEnumValue(enumType, value) == false))
            {
                throw new InvalidEnumArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} is not a valid value for {1}.", value, propertyName));
            }
        }
    }
}
