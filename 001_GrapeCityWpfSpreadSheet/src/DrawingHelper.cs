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
        /// <summary>
        /// The font of the workbook's Normal style, which shape text is drawn in; Calibri 11 when
        /// the style sets no font.
        /// </summary>
        internal static Font GetNormalFont(GrapeCity.Wpf.SpreadSheet.UI.WpfWorkbook workbook)
        {
            Font font = workbook != null ? workbook.Styles.NormalStyle.Font : Font.Empty;
            if (string.IsNullOrEmpty(font.Name))
            {
                font.Name = "Calibri";
            }
            if (font.Size <= 0)
            {
                font.Size = 11;
            }
            return font;
        }

        /// <summary>
        /// The size in pixels of a shape's text, from which its formatting mode is chosen: the
        /// size of the font its runs are drawn in.
        /// </summary>
        internal static double GetFontSize(GrapeCity.Wpf.SpreadSheet.UI.WpfWorkbook workbook, GrapeCity.Drawing.TextDocument txDoc)
        {
            return PointsToPixels(GetNormalFont(workbook).Size);
        }

        /// <summary>
        /// How the lines of a shape's text are aligned. The engine's paragraphs carry no
        /// alignment of their own, so text starts at the left as a new shape's text does.
        /// </summary>
        internal static TextAlignment GetLayoutTextAlignment(GrapeCity.Drawing.TextDocument txDoc)
        {
            return TextAlignment.Left;
        }
        /// <summary>
        /// A shape's whole text as one FormattedText in the workbook's normal font scaled by zoom,
        /// each run coloured by its own fill, or by defaultFormat's where it has none.
        /// </summary>
        internal static FormattedText ToFormattedText(BelnoRex spread, GrapeCity.Drawing.TextDocument txDoc, GrapeCity.Drawing.TextFormat defaultFormat, double zoom)
        {
            Font font = GetNormalFont(spread?.WorkbookInternal);
            Typeface typeface;
            FormattedText formattedText = ToFormattedText(spread, txDoc.Text, ref font, out typeface, zoom);
            Brush defaultBrush = defaultFormat != null
                ? GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.ShapesLayer.GetBrush(spread, null, defaultFormat.Fill)
                : null;
            if (defaultBrush != null)
            {
                formattedText.SetForegroundBrush(defaultBrush);
            }
            int paragraphStart = 0;
            for (int p = 0; p < txDoc.ParagraphCount; p++)
            {
                GrapeCity.Drawing.TextParagraph paragraph = txDoc[p];
                for (int r = 0; r < paragraph.TextRunCount; r++)
                {
                    int start, length;
                    GrapeCity.Drawing.TextFormat format = paragraph.GetRun(r, out start, out length) ?? paragraph.DefaultFormat;
                    Brush brush = format != null
                        ? GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.ShapesLayer.GetBrush(spread, null, format.Fill)
                        : null;
                    if (brush != null && length > 0)
                    {
                        formattedText.SetForegroundBrush(brush, paragraphStart + start, length);
                    }
                }
                paragraphStart += paragraph.Text.Length + 1;
            }
            return formattedText;
        }
        /// <summary>
        /// The WPF pen of a shape or chart outline, in the outline's paint and width; null when
        /// the outline paints nothing or has no width.
        /// </summary>
        internal static Pen GetPen(BelnoRex spread, GrapeCity.Drawing.Pen pen)
        {
            if (pen == null || pen.Width <= 0)
            {
                return null;
            }
            Brush brush = spread.SharedObjects.ShapeBrushConverter.ConvertCore(pen.Brush);
            if (brush == null)
            {
                return null;
            }
            var result = new Pen(brush, pen.Width);
            result.Freeze();
            return result;
        }
    }
}
