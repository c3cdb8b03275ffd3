// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Windows;
using System.Windows.Markup;

namespace Fluent
{
    /// <summary>
    /// An entry of the quick access toolbar; the toolbar shows its Target control.
    /// </summary>
    [ContentProperty("Target")]
    public class QuickAccessMenuItem : MenuItem
    {
        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof(UIElement), typeof(QuickAccessMenuItem), new FrameworkPropertyMetadata(null));

        static QuickAccessMenuItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuickAccessMenuItem), new FrameworkPropertyMetadata(typeof(QuickAccessMenuItem)));
        }

        public UIElement Target
        {
            get { return (UIElement)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }
    }
}
