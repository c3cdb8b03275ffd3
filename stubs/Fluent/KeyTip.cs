// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Windows;

namespace Fluent
{
    /// <summary>
    /// Holds the key tip keys of an element (the letters a ribbon shows when Alt is pressed). This
    /// stand-in shows no key tips, so the keys are only kept.
    /// </summary>
    public static class KeyTip
    {
        public static readonly DependencyProperty KeysProperty =
            DependencyProperty.RegisterAttached("Keys", typeof(string), typeof(KeyTip), new FrameworkPropertyMetadata(null));

        public static void SetKeys(DependencyObject element, string value)
        {
            element.SetValue(KeysProperty, value);
        }
    }
}
