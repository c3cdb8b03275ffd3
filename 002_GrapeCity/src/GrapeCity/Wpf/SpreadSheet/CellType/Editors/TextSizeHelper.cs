using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Measures and formats text in a control's font.
    /// </summary>
    internal static class TextSizeHelper
    {
        public static FormattedText CreateFormattedText(string text, Control control, Brush foreground)
        {
            Typeface typeface = new Typeface(control.FontFamily, control.FontStyle, control.FontWeight, control.FontStretch);
            double pixelsPerDip = VisualTreeHelper.GetDpi(control).PixelsPerDip;
            return new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, control.FlowDirection, typeface, control.FontSize, foreground ?? Brushes.Black, pixelsPerDip);
        }

        /// <summary>
        /// The size of the text including trailing spaces; empty text is one line high.
        /// </summary>
        public static Size MeasureText(string text, Control control)
        {
            FormattedText formatted = CreateFormattedText(string.IsNullOrEmpty(text) ? " " : text, control, control.Foreground);
            double width = string.IsNullOrEmpty(text) ? 0.0 : formatted.WidthIncludingTrailingWhitespace;
            return new Size(width, formatted.Height);
        }
    }
}
