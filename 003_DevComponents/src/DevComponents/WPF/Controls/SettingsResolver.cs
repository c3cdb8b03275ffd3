/*
 * Maps a property or type to an EditorSettings subclass. Nullable types are unwrapped to choose
 * the editor, while PropertyType keeps the type as it was given.
 */
using System;
using System.Reflection;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Picks the editor settings for a value type: numeric, date, time of day, enum (a selector of its
    /// values), or plain settings for anything else.
    /// </summary>
    public static class SettingsResolver
    {
        public static EditorSettings GetSettings(PropertyInfo property)
        {
            // A null property or type returns null rather than plain settings.
            if (property == null)
                return null;
            return GetSettings(property.PropertyType);
        }

        public static EditorSettings GetSettings(Type type)
        {
            if (type == null)
                return null;
            // Example: int? is tested as int and so gets numeric settings, yet PropertyType below
            // is still set to int?.
            Type valueType = Nullable.GetUnderlyingType(type) ?? type;
            EditorSettings settings;
            // Enums are tested first, so an enum gets a selector whose PossibleValues hold the
            // values from Enum.GetValues, in that order.
            if (valueType.IsEnum)
            {
                SelectorEditorSettings selector = new SelectorEditorSettings();
                foreach (object value in Enum.GetValues(valueType))
                    selector.PossibleValues.Add(value);
                settings = selector;
            }
            else if (valueType.IsNumeric())
            {
                settings = new NumericEditorSettings();
            }
            else if (valueType == typeof(DateTime))
            {
                settings = new DateEditorSettings();
            }
            else if (valueType == typeof(TimeSpan))
            {
                // TimeSpan is edited as a time of day.
                settings = new TimeOfDayEditorSettings();
            }
            else
            {
                settings = new EditorSettings();
            }
            settings.PropertyType = type;
            return settings;
        }
    }
}
