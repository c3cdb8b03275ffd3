using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Checks shared by the controls' property validators.
    /// </summary>
    internal static class ControlBase
    {
        /// <summary>
        /// True when the value is one of the enum's named values.
        /// </summary>
        public static bool IsValidEnumValue(Type enumType, object value)
        {
            return value != null && value.GetType() == enumType && Enum.IsDefined(enumType, value);
        }

        /// <summary>
        /// Whether the value is one the enum defines (for a flags enum, any combination of its
        /// flags).
        /// </summary>
        internal static bool _emo(Type enumType, object value)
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
