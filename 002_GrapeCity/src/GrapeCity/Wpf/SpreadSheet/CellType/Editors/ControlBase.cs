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
    }
}
