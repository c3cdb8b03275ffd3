// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Windows;

namespace Fluent
{
    /// <summary>
    /// A ribbon button: an icon with a header, drawn small, middle or large.
    /// </summary>
    public class Button : System.Windows.Controls.Button
    {
        public static readonly DependencyProperty HeaderProperty = RibbonProperties.HeaderProperty.AddOwner(typeof(Button));

        public static readonly DependencyProperty IconProperty = RibbonProperties.IconProperty.AddOwner(typeof(Button));

        public static readonly DependencyProperty LargeIconProperty = RibbonProperties.LargeIconProperty.AddOwner(typeof(Button));

        public static readonly DependencyProperty SizeProperty = RibbonProperties.SizeProperty.AddOwner(typeof(Button));

        public static readonly DependencyProperty SizeDefinitionProperty = RibbonProperties.SizeDefinitionProperty.AddOwner(typeof(Button));

        public static readonly DependencyProperty IsDefinitiveProperty =
            DependencyProperty.Register("IsDefinitive", typeof(bool), typeof(Button), new PropertyMetadata(true));

        static Button()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Button), new FrameworkPropertyMetadata(typeof(Button)));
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

        public object LargeIcon
        {
            get { return GetValue(LargeIconProperty); }
            set { SetValue(LargeIconProperty, value); }
        }

        public RibbonControlSize Size
        {
            get { return (RibbonControlSize)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        public RibbonControlSize SizeDefinition
        {
            get { return (RibbonControlSize)GetValue(SizeDefinitionProperty); }
            set { SetValue(SizeDefinitionProperty, value); }
        }

        /// <summary>Whether a click on the button closes the backstage it is on (true unless set).</summary>
        public bool IsDefinitive
        {
            get { return (bool)GetValue(IsDefinitiveProperty); }
            set { SetValue(IsDefinitiveProperty, value); }
        }
    }
}
