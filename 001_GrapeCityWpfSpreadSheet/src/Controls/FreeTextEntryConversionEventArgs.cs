using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// Arguments of the ConvertFreeTextEntry event: the text the control could not read, and the
    /// value a handler converted it to.
    /// </summary>
    internal class FreeTextEntryConversionEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// The text entered.
        /// </summary>
        public readonly string ValueEntered;

        /// <summary>
        /// The value for the control, set by the handler that converts the text.
        /// </summary>
        public object ControlValue;

        /// <summary>
        /// Set by a handler once it has put the converted value in ControlValue.
        /// </summary>
        public bool IsValueConverted;

        public FreeTextEntryConversionEventArgs(RoutedEvent routedEvent, object source, string valueEntered)
            : base(routedEvent, source)
        {
            ValueEntered = valueEntered;
        }
    }
}
