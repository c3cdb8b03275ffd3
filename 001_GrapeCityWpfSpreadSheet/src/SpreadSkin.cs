using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// The colours of the control's own parts: selection, header dividers, resizing guides,
    /// dynamic array outlines and tool tips. Every brush is frozen so all panes can share it.
    /// </summary>
    internal sealed class SpreadSkin
    {
        internal SpreadSkin()
        {
            DefaultSelectionBorderColor = Color.FromRgb(0x21, 0x73, 0x46);
            SelectionBorderBrush = Freeze(new SolidColorBrush(DefaultSelectionBorderColor));
            DefaultSelectionBackground = Freeze(new SolidColorBrush(Color.FromArgb(0x33, 0x21, 0x73, 0x46)));
            DefaultSelectionHeaderBackgroundColor = Freeze(new SolidColorBrush(Color.FromRgb(0xD2, 0xD2, 0xD2)));
            ResizerBrush = Freeze(new SolidColorBrush(Color.FromRgb(0x21, 0x73, 0x46)));
            DynamicArrayBrush = Freeze(new SolidColorBrush(Color.FromRgb(0x4A, 0x86, 0xE8)));
            DynamicArrayDashArray = new DoubleCollection(new double[] { 2, 2 });
            DynamicArrayDashArray.Freeze();
            Background = Freeze(new SolidColorBrush(Color.FromRgb(0xF3, 0xF3, 0xF3)));
            ToolTipBackground = Freeze(new SolidColorBrush(Color.FromRgb(0xFF, 0xFF, 0xE1)));
            ToolTipForeground = Brushes.Black;
            var divider = Freeze(new SolidColorBrush(Color.FromRgb(0xAB, 0xAB, 0xAB)));
            AreaBorderVerticalGradientStroke = Freeze(new Pen(divider, 1));
            AreaBorderHorizontalGradientStroke = Freeze(new Pen(divider, 1));
        }

        private static T Freeze<T>(T freezable) where T : System.Windows.Freezable
        {
            freezable.Freeze();
            return freezable;
        }

        internal Color DefaultSelectionBorderColor { get; }

        internal Brush SelectionBorderBrush { get; }

        internal Brush DefaultSelectionBackground { get; }

        internal Brush DefaultSelectionHeaderBackgroundColor { get; }

        internal Brush ResizerBrush { get; }

        internal Brush DynamicArrayBrush { get; }

        internal DoubleCollection DynamicArrayDashArray { get; }

        /// <summary>
        /// The background of headers and the zero-width indicator.
        /// </summary>
        internal Brush Background { get; }

        internal Brush ToolTipBackground { get; }

        internal Brush ToolTipForeground { get; }

        /// <summary>
        /// The divider lines between column headers.
        /// </summary>
        internal Pen AreaBorderVerticalGradientStroke { get; }

        /// <summary>
        /// The divider lines between row headers.
        /// </summary>
        internal Pen AreaBorderHorizontalGradientStroke { get; }
    }
}
