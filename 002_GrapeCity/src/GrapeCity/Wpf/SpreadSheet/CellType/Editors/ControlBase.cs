using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Checks the editors' property values share.
    /// </summary>
    internal static partial class ControlBase
    {
        /// <summary>
        /// Whether the value is one the enum defines; the validators of the display fields call
        /// it by this name.
        /// </summary>
        public static bool IsValidEnumValue(Type enumType, object value)
        {
            return IsDefinedEnumValue(enumType, value);
        }

        /// <summary>
        /// Whether the value is one the enum defines (for a flags enum, any combination of its
        /// flags).
        /// </summary>
        internal static bool IsDefinedEnumValue(Type enumType, object value)
        {
            if (value == null || !enumType.IsEnum)
            {
                return false;
            }
            if (Enum.IsDefined(enumType, value))
            {
                return true;
            }
            if (!enumType.IsDefined(typeof(FlagsAttribute), false))
            {
                return false;
            }
            long bits = Convert.ToInt64(value);
            long all = 0;
            foreach (object flag in Enum.GetValues(enumType))
            {
                all |= Convert.ToInt64(flag);
            }
            return (bits & ~all) == 0;
        }
    }
}
