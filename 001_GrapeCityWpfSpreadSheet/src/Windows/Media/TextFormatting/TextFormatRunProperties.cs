using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;

namespace GrapeCity.Windows.Media.TextFormatting
{
    /// <summary>
    /// The WPF run properties of one run of shape text. The letters take the workbook's normal
    /// font scaled by the text zoom; the run's fill colours them and its stroke, if any, outlines
    /// them.
    /// </summary>
    internal sealed class TextFormatRunProperties : TextRunProperties
    {
        private readonly Typeface _typeface;
        private readonly double _emSize;
        private readonly Brush _foreground;
        private readonly Pen _pen;
        private readonly TextDecorationCollection _decorations;
        private readonly CultureInfo _culture;

        internal TextFormatRunProperties(BelnoRex spread, GrapeCity.Drawing.TextFormat format, double textZoom)
        {
            Font font = DrawingHelper.GetNormalFont(spread.WorkbookInternal);
            _typeface = DrawingHelper.GetTypeface(ref font);
            _emSize = DrawingHelper.PointsToPixels(font.Size) * textZoom;
            _decorations = DrawingHelper.GetTextDecorations(ref font);
            _foreground = format != null ? ShapesLayer.GetBrush(spread, null, format.Fill) : null;
            if (_foreground == null)
            {
                // A run without a fill of its own takes the normal font's colour.
                GrapeCity.Spreadsheet.Color color = font.Color;
                _foreground = color.IsAutoColor() ? Brushes.Black : spread.SharedObjects.GetBrush(ref color);
            }
            _pen = format != null ? ShapesLayer.GetPen(spread, null, format.Stroke) : null;
            _culture = spread.WorkbookInternal.WorkbookSet.Culture ?? CultureInfo.CurrentCulture;
            PixelsPerDip = spread.DpiX > 0 ? spread.DpiX / 96d : 1d;
        }

        /// <summary>
        /// The outline of the letters; null when the run has no stroke.
        /// </summary>
        internal Pen Pen => _pen;

        public override Typeface Typeface => _typeface;

        public override double FontRenderingEmSize => _emSize;

        public override double FontHintingEmSize => _emSize;

        public override TextDecorationCollection TextDecorations => _decorations;

        public override Brush ForegroundBrush => _foreground;

        public override Brush BackgroundBrush => null;

        public override CultureInfo CultureInfo => _culture;

        public override TextEffectCollection TextEffects => null;
    }
}
