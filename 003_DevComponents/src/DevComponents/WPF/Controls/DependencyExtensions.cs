using System.Windows;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Tells whether a dependency property has been given a value on an object.
    /// </summary>
    public static class DependencyExtensions
    {
        /// <summary>
        /// With anySource true the value is unset when nothing but the property default (or value
        /// inheritance) supplies it, so a style or template setter counts as set. With anySource false
        /// only the local value counts.
        /// </summary>
        public static bool IsUnsetValue(this DependencyProperty property, DependencyObject obj, bool anySource = true)
        {
            if (!anySource)
                return obj.ReadLocalValue(property) == DependencyProperty.UnsetValue;
            BaseValueSource source = DependencyPropertyHelper.GetValueSource(obj, property).BaseValueSource;
            return source == BaseValueSource.Default || source == BaseValueSource.Inherited || source == BaseValueSource.Unknown;
        }
    }
}
