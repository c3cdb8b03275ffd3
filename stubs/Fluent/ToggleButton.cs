// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Windows;

namespace Fluent
{
    /// <summary>
    /// A ribbon toggle button: an icon with a header, drawn small, middle or large, shaded while checked.
    /// </summary>
    public class ToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public static readonly DependencyProperty HeaderProperty = RibbonProperties.HeaderProperty.AddOwner(typeof(ToggleButton));

        public static readonly DependencyProperty IconProperty = RibbonProperties.IconProperty.AddOwner(typeof(ToggleButton));

        public static readonly DependencyProperty SizeDefinitionProperty = RibbonProperties.SizeDefinitionProperty.AddOwner(typeof(ToggleButton));

        static ToggleButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToggleButton), new FrameworkPropertyMetadata(typeof(ToggleButton)));
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public RibbonControlSize SizeDefinition
        {
            get { return (RibbonControlSize)GetValue(SizeDefinitionProperty); }
            set { SetValue(SizeDefinitionProperty, value); }
        }
    }
}
