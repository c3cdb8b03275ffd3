/*
 * Carries the raw text from a FreeTextEntry control through a routed event. ValueEntered is fixed
 * at construction. A handler can store a result in ControlValue and set IsValueConverted, which
 * start as null and false.
 */
using System.Windows;

namespace DevComponents.WpfEditors
{
    /// <summary>
    /// Represents arguments that are necessary to convert text entered to FreeTextEntry controls.
    /// </summary>
    public class FreeTextEntryConversionEventArgs : RoutedEventArgs
    {
        public readonly string ValueEntered;
        public object ControlValue;
        public bool IsValueConverted;

        public FreeTextEntryConversionEventArgs(RoutedEvent routedEvent, string valueEntered)
            : base(routedEvent)
        {
            this.ValueEntered = valueEntered;
        }
        public FreeTextEntryConversionEventArgs(RoutedEvent routedEvent, object source, string valueEntered)
            : base(routedEvent, source)
        {
            this.ValueEntered = valueEntered;
        }
    }
}
