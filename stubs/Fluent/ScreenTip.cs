// Stands in for the Fluent ribbon library, which can't be had here: only what the designer uses.
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Fluent
{
    /// <summary>
    /// A tool tip with a bold title over a wrapped description. A ribbon-aligned tip (the default)
    /// opens under its control; otherwise it opens at the mouse.
    /// </summary>
    public class ScreenTip : System.Windows.Controls.ToolTip
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ScreenTip), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ScreenTip), new FrameworkPropertyMetadata(string.Empty));

        public static readonly DependencyProperty IsRibbonAlignedProperty =
            DependencyProperty.Register("IsRibbonAligned", typeof(bool), typeof(ScreenTip), new FrameworkPropertyMetadata(true, OnIsRibbonAlignedChanged));

        static ScreenTip()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScreenTip), new FrameworkPropertyMetadata(typeof(ScreenTip)));
        }

        public ScreenTip()
        {
            // Set locally, since the tool tip service only applies its own placement where the tip
            // has none of its own.
            Placement = PlacementMode.Bottom;
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsRibbonAligned
        {
            get { return (bool)GetValue(IsRibbonAlignedProperty); }
            set { SetValue(IsRibbonAlignedProperty, value); }
        }

        private static void OnIsRibbonAlignedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetValue(PlacementProperty, (bool)e.NewValue ? PlacementMode.Bottom : PlacementMode.Mouse);
        }
    }
}
