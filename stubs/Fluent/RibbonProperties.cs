// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Windows;

namespace Fluent
{
    /// <summary>
    /// The properties the ribbon controls share; each control adds itself as an owner of those it
    /// shows. The templates read Size and LargeIcon through these, whether or not the control owns them.
    /// Registered as attached so their metadata (and the SizeDefinition callback) holds for every owner.
    /// Setting SizeDefinition sets Size, as a group box at full width would. Size is inherited, so a
    /// tool bar can make the controls in it small.
    /// </summary>
    internal static class RibbonProperties
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.RegisterAttached("Header", typeof(object), typeof(RibbonProperties), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.RegisterAttached("Icon", typeof(object), typeof(RibbonProperties), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty LargeIconProperty =
            DependencyProperty.RegisterAttached("LargeIcon", typeof(object), typeof(RibbonProperties), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.RegisterAttached("Size", typeof(RibbonControlSize), typeof(RibbonProperties),
                new FrameworkPropertyMetadata(RibbonControlSize.Large, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.Inherits));

        public static readonly DependencyProperty SizeDefinitionProperty =
            DependencyProperty.RegisterAttached("SizeDefinition", typeof(RibbonControlSize), typeof(RibbonProperties),
                new FrameworkPropertyMetadata(RibbonControlSize.Large, OnSizeDefinitionChanged));

        private static void OnSizeDefinitionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetValue(SizeProperty, e.NewValue);
        }
    }
}
