using System.Globalization;
using System.Windows;
using System.Windows.Media;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// Turns cell fonts into WPF text.
    /// </summary>
    internal static class DrawingHelper
    {
        /// <summary>
        /// Below this size in pixels text is drawn in Display mode, which keeps small glyphs on the
        /// pixel grid; larger text uses Ideal mode.
        /// </summary>
        private const double DisplayModeMaxSize = 15d;

        internal static TextFormattingMode GetTextFormattingMode(BelnoRex spread, double fontSize)
        {
            return fontSize <= DisplayModeMaxSize ? TextFormattingMode.Display : TextFormattingMode.Ideal;
        }

        internal static double PointsToPixels(double points)
        {
            return points * 96d / 72d;
        }

        internal static Typeface GetTypeface(ref Font font)
        {
            string name = string.IsNullOrEmpty(font.Name) ? "Calibri" : font.Name;
            return new Typeface(new FontFamily(name),
                font.Italic ? FontStyles.Italic : FontStyles.Normal,
                font.Bold ? FontWeights.Bold : FontWeights.Normal,
                FontStretches.Normal);
        }

        internal static TextDecorationCollection GetTextDecorations(ref Font font)
        {
            bool underline = font.Underline != UnderlineStyle.None;
            if (!underline && !font.Strikethrough)
            {
                return null;
            }
            var decorations = new TextDecorationCollection();
            if (underline)
            {
                decorations.Add(TextDecorations.Underline);
            }
            if (font.Strikethrough)
            {
                decorations.Add(TextDecorations.Strikethrough);
            }
            decorations.Freeze();
            return decorations;
        }

        /// <summary>
        /// The text laid out on one line in the cell font, scaled by zoom.
        /// </summary>
        internal static FormattedText ToFormattedText(BelnoRex spread, string text, ref Font font, out Typeface typeface, double zoom)
        {
            typeface = GetTypeface(ref font);
            double size = PointsToPixels(font.Size) * zoom;
            if (size <= 0)
            {
                size = PointsToPixels(11) * zoom;
            }
            double pixelsPerDip = spread != null && spread.DpiX > 0 ? spread.DpiX / 96d : 1d;
            var formattedText = new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                typeface, size, Brushes.Black, null, GetTextFormattingMode(spread, size), pixelsPerDip);
            TextDecorationCollection decorations = GetTextDecorations(ref font);
            if (decorations != null)
            {
                formattedText.SetTextDecorations(decorations);
            }
            return formattedText;
        }
    }
}
