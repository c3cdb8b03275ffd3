/*
 * Gives the WPF text formatter the character settings of one run: typeface, size, brush,
 * decorations and culture. One constructor derives them from a workbook Font and the BelnoRex
 * instance, and the other takes them ready-made, as PlainTextSource does to build an invisible
 * copy of a run. The size is the only value that can change afterwards, through
 * SetFontRenderingEmSize, and it feeds both the rendering size and the hinting size. Background
 * and text effects are always null.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet;

namespace GrapeCity.Windows.Media.TextFormatting
{
    /// <summary>
    /// The WPF run properties of a cell font: typeface from name, bold and italic; size in pixels
    /// (points × 96 / 72); the font colour; underline and strike-through as decorations.
    /// </summary>
    internal sealed class GenericTextRunProperties : TextRunProperties
    {
        private readonly Typeface _typeface;
        /// <summary>
        /// The only mutable field, so that shrink-to-fit can resize text without building new
        /// properties.
        /// </summary>
        private double _emSize;
        private readonly Brush _foreground;
        private readonly TextDecorationCollection _decorations;
        private readonly CultureInfo _culture;

        internal GenericTextRunProperties(ref Font font, BelnoRex spread)
        {
            _typeface = DrawingHelper.GetTypeface(ref font);
            // The point size becomes pixels, so a 12 pt font gives an em size of 16.
            _emSize = DrawingHelper.PointsToPixels(font.Size);
            GrapeCity.Spreadsheet.Color color = font.Color;
            // A font left on automatic colour always draws black; any other colour takes the brush
            // that SharedObjects.GetBrush returns for it.
            _foreground = color.IsAutoColor() ? Brushes.Black : spread.SharedObjects.GetBrush(ref color);
            _decorations = DrawingHelper.GetTextDecorations(ref font);
            // The workbook set's culture decides shaping and number substitution; when that
            // culture is null, the thread's current culture is used.
            _culture = spread.WorkbookInternal.WorkbookSet.Culture ?? CultureInfo.CurrentCulture;
            // A DIP is 1/96 inch, so a DpiX of 144 gives 1.5 and a DpiX of 96 gives 1. A DpiX of
            // zero or below falls back to 1, which avoids a zero or negative scale.
            PixelsPerDip = spread.DpiX > 0 ? spread.DpiX / 96d : 1d;
        }

        internal GenericTextRunProperties(Typeface typeface, double emSize, Brush foreground, TextDecorationCollection decorations, CultureInfo culture, double pixelsPerDip)
        {
            _typeface = typeface;
            _emSize = emSize;
            _foreground = foreground;
            _decorations = decorations;
            _culture = culture;
            PixelsPerDip = pixelsPerDip;
        }

        public override Typeface Typeface => _typeface;

        public override double FontRenderingEmSize => _emSize;

        /// <summary>
        /// Hinting follows the rendering size, so SetFontRenderingEmSize changes both sizes
        /// together.
        /// </summary>
        public override double FontHintingEmSize => _emSize;

        public override TextDecorationCollection TextDecorations => _decorations;

        public override Brush ForegroundBrush => _foreground;

        public override Brush BackgroundBrush => null;

        public override CultureInfo CultureInfo => _culture;

        public override TextEffectCollection TextEffects => null;

        /// <summary>
        /// Changes the size, as shrink-to-fit does.
        /// </summary>
        internal void SetFontRenderingEmSize(double emSize)
        {
            _emSize = emSize;
        }
    }
}
