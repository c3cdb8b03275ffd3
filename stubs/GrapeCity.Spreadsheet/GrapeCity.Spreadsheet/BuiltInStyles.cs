// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using GrapeCity.Core;

namespace GrapeCity.Spreadsheet
{
    /// <summary>The names and formats of the built-in cell styles.</summary>
    internal static partial class BuiltInStyles
    {
        public static string NameOf(BuiltInStyle style)
        {
            switch (style)
            {
                case BuiltInStyle.Comma_0: return "Comma [0]";
                case BuiltInStyle.Currency_0: return "Currency [0]";
                case BuiltInStyle.Heading1: return "Heading 1";
                case BuiltInStyle.Heading2: return "Heading 2";
                case BuiltInStyle.Heading3: return "Heading 3";
                case BuiltInStyle.Heading4: return "Heading 4";
                case BuiltInStyle.InputStyle: return "Input";
                case BuiltInStyle.OutputStyle: return "Output";
                case BuiltInStyle.Check: return "Check Cell";
                case BuiltInStyle.Explanatory: return "Explanatory Text";
                case BuiltInStyle.Linked: return "Linked Cell";
                case BuiltInStyle.Warning: return "Warning Text";
            }
            var name = style.ToString();
            if (name.StartsWith("Accent") && name.Contains("_"))
            {
                // Accent1_20 is "20% - Accent1".
                var parts = name.Split('_');
                return parts[1] + "% - " + parts[0];
            }
            return name;
        }

        private static Font FontOf(double size = 0, bool bold = false, bool italic = false, int rgb = -1, ThemeColors? theme = null)
        {
            var font = new Font();
            if (size > 0) font.Size = size;
            if (bold) font.Bold = true;
            if (italic) font.Italic = true;
            if (rgb >= 0) font.Color = Color.FromArgb(unchecked((int)0xFF000000) | rgb);
            if (theme.HasValue) font.Color = Color.FromThemeColor(theme.Value);
            return font;
        }

        private static Fill Solid(int rgb)
        {
            return new Fill(PatternType.Solid, Color.Empty, Color.FromArgb(unchecked((int)0xFF000000) | rgb));
        }

        private static Border Box(int rgb, BorderLineStyle style)
        {
            var line = new BorderLine(style, Color.FromArgb(unchecked((int)0xFF000000) | rgb));
            return new Border(line, line, line, line, BorderLine.Empty, false, false);
        }

        private static Border Bottom(BorderLine line, BorderLine top = default(BorderLine))
        {
            var border = Border.Empty;
            border.Bottom = line;
            if (top.Style != BorderLineStyle.None || !top.Color.IsEmpty())
            {
                border.Top = top;
            }
            return border;
        }

        /// <summary>The format a built-in style gives.</summary>
        public static StyleFormat FormatOf(BuiltInStyle style)
        {
            var format = new StyleFormat { StyleName = NameOf(style) };
            switch (style)
            {
                case BuiltInStyle.Comma: format.NumberFormat = new NumberFormat("_(* #,##0.00_);_(* \\(#,##0.00\\);_(* \"-\"??_);_(@_)"); break;
                case BuiltInStyle.Comma_0: format.NumberFormat = new NumberFormat("_(* #,##0_);_(* \\(#,##0\\);_(* \"-\"_);_(@_)"); break;
                case BuiltInStyle.Currency: format.NumberFormat = new NumberFormat("_(\"$\"* #,##0.00_);_(\"$\"* \\(#,##0.00\\);_(\"$\"* \"-\"??_);_(@_)"); break;
                case BuiltInStyle.Currency_0: format.NumberFormat = new NumberFormat("_(\"$\"* #,##0_);_(\"$\"* \\(#,##0\\);_(\"$\"* \"-\"_);_(@_)"); break;
                case BuiltInStyle.Percent: format.NumberFormat = new NumberFormat("0%"); break;
                // Here the Title font gets only a size and a theme color; a workbook's built-in
                // Title style also takes the theme's heading font, which this stub leaves unset.
                case BuiltInStyle.Title: format.Font = FontOf(18, theme: ThemeColors.Dark2); break;
                case BuiltInStyle.Heading1: format.Font = FontOf(15, true, theme: ThemeColors.Dark2); format.Border = Bottom(new BorderLine(BorderLineStyle.Thick, Color.FromThemeColor(ThemeColors.Accent1))); break;
                case BuiltInStyle.Heading2: format.Font = FontOf(13, true, theme: ThemeColors.Dark2); format.Border = Bottom(new BorderLine(BorderLineStyle.Thick, Color.FromThemeColor(ThemeColors.Accent1, 0.5))); break;
                case BuiltInStyle.Heading3: format.Font = FontOf(11, true, theme: ThemeColors.Dark2); format.Border = Bottom(new BorderLine(BorderLineStyle.Medium, Color.FromThemeColor(ThemeColors.Accent1, 0.4))); break;
                case BuiltInStyle.Heading4: format.Font = FontOf(11, true, theme: ThemeColors.Dark2); break;
                case BuiltInStyle.Total: format.Font = FontOf(bold: true); format.Border = Bottom(new BorderLine(BorderLineStyle.Double, Color.FromThemeColor(ThemeColors.Accent1)), new BorderLine(BorderLineStyle.Thin, Color.FromThemeColor(ThemeColors.Accent1))); break;
                case BuiltInStyle.Good: format.Font = FontOf(rgb: 0x006100); format.Fill = Solid(0xC6EFCE); break;
                case BuiltInStyle.Bad: format.Font = FontOf(rgb: 0x9C0006); format.Fill = Solid(0xFFC7CE); break;
                case BuiltInStyle.Neutral: format.Font = FontOf(rgb: 0x9C5700); format.Fill = Solid(0xFFEB9C); break;
                case BuiltInStyle.InputStyle: format.Font = FontOf(rgb: 0x3F3F76); format.Fill = Solid(0xFFCC99); format.Border = Box(0x7F7F7F, BorderLineStyle.Thin); break;
                case BuiltInStyle.OutputStyle: format.Font = FontOf(bold: true, rgb: 0x3F3F3F); format.Fill = Solid(0xF2F2F2); format.Border = Box(0x3F3F3F, BorderLineStyle.Thin); break;
                case BuiltInStyle.Calculation: format.Font = FontOf(bold: true, rgb: 0xFA7D00); format.Fill = Solid(0xF2F2F2); format.Border = Box(0x7F7F7F, BorderLineStyle.Thin); break;
                case BuiltInStyle.Check: format.Font = FontOf(bold: true, theme: ThemeColors.Light1); format.Fill = Solid(0xA5A5A5); format.Border = Box(0x3F3F3F, BorderLineStyle.Double); break;
                case BuiltInStyle.Explanatory: format.Font = FontOf(italic: true, rgb: 0x7F7F7F); break;
                case BuiltInStyle.Linked: format.Font = FontOf(rgb: 0xFA7D00); format.Border = Bottom(new BorderLine(BorderLineStyle.Double, Color.FromArgb(unchecked((int)0xFFFF8001)))); break;
                case BuiltInStyle.Note: format.Fill = Solid(0xFFFFCC); format.Border = Box(0xB2B2B2, BorderLineStyle.Thin); break;
                case BuiltInStyle.Warning: format.Font = FontOf(rgb: 0xFF0000); break;
                case BuiltInStyle.Normal: break;
                default:
                    // Accent styles: a solid accent fill (white text), or a tint of it.
                    var name = style.ToString();
                    var accent = (ThemeColors)((int)ThemeColors.Accent1 + (name[6] - '1'));
                    if (name.Length == 7)
                    {
                        format.Font = FontOf(theme: ThemeColors.Light1);
                        format.Fill = new Fill(PatternType.Solid, Color.Empty, Color.FromThemeColor(accent));
                    }
                    else
                    {
                        double tint = name.EndsWith("20") ? 0.8 : name.EndsWith("40") ? 0.6 : 0.4;
                        format.Fill = new Fill(PatternType.Solid, Color.Empty, Color.FromThemeColor(accent, tint));
                        format.Font = FontOf(theme: name.EndsWith("60") ? ThemeColors.Light1 : ThemeColors.Dark1);
                    }
                    break;
            }
            return format;
        }
    }
}
