/*
 * Builds a WPF Binding from a source object and either a dependency property or a path string. It
 * applies the binding to a target dependency property and returns the resulting expression. Both
 * public overloads turn their source selector into a PropertyPath and pass every option to one
 * private method. That method copies the options onto a new Binding and calls
 * BindingOperations.SetBinding, which replaces any binding already on the target property.
 */
using System.Windows;
using System.Windows.Data;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Sets up a binding from code in one call.
    /// </summary>
    public static class BindingExtension
    {
        /// <summary>
        /// Binds target's property to source's sourceProperty.
        /// </summary>
        public static BindingExpressionBase Bind(this DependencyObject target, DependencyProperty targetProperty, object source, DependencyProperty sourceProperty,
            BindingMode mode = BindingMode.OneWay, IValueConverter converter = null, object converterParameter = null,
            UpdateSourceTrigger updateSourceTrigger = UpdateSourceTrigger.Default, bool validatesOnDataErrors = false,
            bool validatesOnExceptions = false, bool notifyOnValidationError = false, string stringFormat = null)
        {
            // A PropertyPath built from a DependencyProperty refers to that property object
            // directly instead of looking it up by name.
            return Bind(target, targetProperty, source, new PropertyPath(sourceProperty), mode, converter, converterParameter,
                updateSourceTrigger, validatesOnDataErrors, validatesOnExceptions, notifyOnValidationError, stringFormat);
        }

        /// <summary>
        /// Binds target's property to the property at path on source.
        /// </summary>
        public static BindingExpressionBase Bind(this DependencyObject target, DependencyProperty targetProperty, object source, string path,
            BindingMode mode = BindingMode.OneWay, IValueConverter converter = null, object converterParameter = null,
            UpdateSourceTrigger updateSourceTrigger = UpdateSourceTrigger.Default, bool validatesOnDataErrors = false,
            bool validatesOnExceptions = false, bool notifyOnValidationError = false, string stringFormat = null)
        {
            // The string follows WPF property path syntax, such as "Items[0].Name". It is resolved
            // only when the binding attaches to its source, so a wrong path is reported in binding
            // trace output rather than thrown here.
            return Bind(target, targetProperty, source, new PropertyPath(path), mode, converter, converterParameter,
                updateSourceTrigger, validatesOnDataErrors, validatesOnExceptions, notifyOnValidationError, stringFormat);
        }

        private static BindingExpressionBase Bind(DependencyObject target, DependencyProperty targetProperty, object source, PropertyPath path,
            BindingMode mode, IValueConverter converter, object converterParameter, UpdateSourceTrigger updateSourceTrigger,
            bool validatesOnDataErrors, bool validatesOnExceptions, bool notifyOnValidationError, string stringFormat)
        {
            Binding binding = new Binding();
            binding.Source = source;
            binding.Path = path;
            binding.Mode = mode;
            binding.Converter = converter;
            binding.ConverterParameter = converterParameter;
            binding.UpdateSourceTrigger = updateSourceTrigger;
            binding.ValidatesOnDataErrors = validatesOnDataErrors;
            binding.ValidatesOnExceptions = validatesOnExceptions;
            binding.NotifyOnValidationError = notifyOnValidationError;
            // StringFormat takes effect only when the target property is of type string.
            if (stringFormat != null)
                binding.StringFormat = stringFormat;
            // The returned expression can push or pull values by hand, for example through
            // UpdateSource when UpdateSourceTrigger is Explicit.
            return BindingOperations.SetBinding(target, targetProperty, binding);
        }
    }
}
