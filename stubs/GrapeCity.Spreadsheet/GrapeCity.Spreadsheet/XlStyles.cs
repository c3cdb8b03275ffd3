// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using ClosedXML.Excel;
using GrapeCity.Core;

namespace GrapeCity.Spreadsheet
{
    /// <summary>Converts between the engine's formats and ClosedXML styles.</summary>
    internal static partial class XlStyles
    {
        /// <summary>Format codes of the built-in number format ids.</summary>
        internal static string BuiltInFormat(int id)
        {
            switch (id)
            {
                case 1: return "0";
                case 2: return "0.00";
                case 3: return "#,##0";
                case 4: return "#,##0.00";
                case 9: return "0%";
                case 10: return "0.00%";
                case 11: return "0.00E+00";
                case 12: return "# ?/?";
                case 13: return "# ??/??";
                case 14: return "m/d/yyyy";
                case 15: return "d-mmm-yy";
                case 16: return "d-mmm";
                case 17: return "mmm-yy";
                case 18: return "h:mm AM/PM";
                case 19: return "h:mm:ss AM/PM";
                case 20: return "h:mm";
                case 21: return "h:mm:ss";
                case 22: return "m/d/yyyy h:mm";
                case 37: return "#,##0 ;(#,##0)";
                case 38: return "#,##0 ;[Red](#,##0)";
                case 39: return "#,##0.00;(#,##0.00)";
                case 40: return "#,##0.00;[Red](#,##0.00)";
                case 45: return "mm:ss";
                case 46: return "[h]:mm:ss";
                case 47: return "mmss.0";
                case 48: return "##0.0E+0";
                case 49: return "@";
                default: return "General";
            }
        }

        public static string GetFormatCode(IXLNumberFormat format)
        {
            return !string.IsNullOrEmpty(format.Format) ? format.Format : BuiltInFormat(format.NumberFormatId);
        }

        public static Color ToColor(XLColor color)
        {
            if (color == null || !color.HasValue)
            {
                return Color.Empty;
            }
            switch (color.ColorType)
            {
                case XLColorType.Theme:
                    return Color.FromThemeColor(ToThemeColor(color.ThemeColor), color.ThemeTint);
                case XLColorType.Indexed:
                    return color.Indexed == 64 ? Color.Auto : Color.FromIndexedColor(color.Indexed);
                default:
                    // A file's RGB colours are opaque whatever their alpha byte says.
                    return Color.FromArgb(unchecked((int)0xFF000000) | color.Color.ToArgb());
            }
        }

        public static XLColor ToXLColor(Color color)
        {
            switch (color.Type)
            {
                case ColorType.Theme:
                    return XLColor.FromTheme(ToXLThemeColor((ThemeColors)color.Index), color.Tint);
                case ColorType.Indexed:
                    return XLColor.FromIndex(color.Index);
                case ColorType.Auto:
                    return XLColor.FromIndex(64);
                default:
                    return color.IsEmpty() ? XLColor.NoColor : XLColor.FromArgb(color.A, color.R, color.G, color.B);
            }
        }

        private static ThemeColors ToThemeColor(XLThemeColor color)
        {
            switch (color)
            {
                case XLThemeColor.Background1: return ThemeColors.Light1;
                case XLThemeColor.Text1: return ThemeColors.Dark1;
                case XLThemeColor.Background2: return ThemeColors.Light2;
                case XLThemeColor.Text2: return ThemeColors.Dark2;
                case XLThemeColor.Accent1: return ThemeColors.Accent1;
                case XLThemeColor.Accent2: return ThemeColors.Accent2;
                case XLThemeColor.Accent3: return ThemeColors.Accent3;
                case XLThemeColor.Accent4: return ThemeColors.Accent4;
                case XLThemeColor.Accent5: return ThemeColors.Accent5;
                case XLThemeColor.Accent6: return ThemeColors.Accent6;
                case XLThemeColor.Hyperlink: return ThemeColors.Hyperlink;
                default: return ThemeColors.FollowedHyperlink;
            }
        }

        private static XLThemeColor ToXLThemeColor(ThemeColors color)
        {
            switch (color)
            {
                case ThemeColors.Light1: return XLThemeColor.Background1;
                case ThemeColors.Dark1: return XLThemeColor.Text1;
                case ThemeColors.Light2: return XLThemeColor.Background2;
                case ThemeColors.Dark2: return XLThemeColor.Text2;
                case ThemeColors.Accent1: return XLThemeColor.Accent1;
                case ThemeColors.Accent2: return XLThemeColor.Accent2;
                case ThemeColors.Accent3: return XLThemeColor.Accent3;
                case ThemeColors.Accent4: return XLThemeColor.Accent4;
                case ThemeColors.Accent5: return XLThemeColor.Accent5;
                case ThemeColors.Accent6: return XLThemeColor.Accent6;
                case ThemeColors.Hyperlink: return XLThemeColor.Hyperlink;
                default: return XLThemeColor.FollowedHyperlink;
            }
        }

        public static Font ToFont(IXLFont font)
        {
            var result = new Font
            {
                Name = font.FontName,
                Size = font.FontSize,
                Bold = font.Bold,
                Italic = font.Italic,
                Strikethrough = font.Strikethrough,
                Color = ToColor(font.FontColor),
            };
            switch (font.Underline)
            {
                case XLFontUnderlineValues.Single: result.Underline = UnderlineStyle.Single; break;
                case XLFontUnderlineValues.Double: result.Underline = UnderlineStyle.Double; break;
                case XLFontUnderlineValues.SingleAccounting: result.Underline = UnderlineStyle.SingleAccounting; break;
                case XLFontUnderlineValues.DoubleAccounting: result.Underline = UnderlineStyle.DoubleAccounting; break;
                default: result.Underline = UnderlineStyle.None; break;
            }
            switch (font.VerticalAlignment)
            {
                case XLFontVerticalTextAlignmentValues.Superscript: result.VerticalAlign = VerticalTextAlignment.Superscript; break;
                case XLFontVerticalTextAlignmentValues.Subscript: result.VerticalAlign = VerticalTextAlignment.Subscript; break;
                default: result.VerticalAlign = VerticalTextAlignment.Baseline; break;
            }
            return result;
        }

        /// <summary>Writes the attributes the font has set.</summary>
        public static void Apply(Font font, IXLFont target)
        {
            if (font.IsSet(FontAttributes.Name)) target.FontName = font.Name;
            if (font.IsSet(FontAttributes.Size)) target.FontSize = font.Size;
            if (font.IsSet(FontAttributes.Bold)) target.Bold = font.Bold;
            if (font.IsSet(FontAttributes.Italic)) target.Italic = font.Italic;
            if (font.IsSet(FontAttributes.Strikethrough)) target.Strikethrough = font.Strikethrough;
            if (font.IsSet(FontAttributes.Color)) target.FontColor = ToXLColor(font.Color);
            if (font.IsSet(FontAttributes.Underline))
            {
                switch (font.Underline)
                {
                    case UnderlineStyle.Single: target.Underline = XLFontUnderlineValues.Single; break;
                    case UnderlineStyle.Double: target.Underline = XLFontUnderlineValues.Double; break;
                    case UnderlineStyle.SingleAccounting: target.Underline = XLFontUnderlineValues.SingleAccounting; break;
                    case UnderlineStyle.DoubleAccounting: target.Underline = XLFontUnderlineValues.DoubleAccounting; break;
                    default: target.Underline = XLFontUnderlineValues.None; break;
                }
            }
            if (font.IsSet(FontAttributes.VerticalAlign))
            {
                switch (font.VerticalAlign)
                {
                    case VerticalTextAlignment.Superscript: target.VerticalAlignment = XLFontVerticalTextAlignmentValues.Superscript; break;
                    case VerticalTextAlignment.Subscript: target.VerticalAlignment = XLFontVerticalTextAlignmentValues.Subscript; break;
                    default: target.VerticalAlignment = XLFontVerticalTextAlignmentValues.Baseline; break;
                }
            }
        }

        // ClosedXML numbers its alignments and border styles in another order than the engine;
        // these list ClosedXML's value at the index of the engine's.
        private static readonly XLAlignmentHorizontalValues[] XLHorizontalAlignments =
        {
            XLAlignmentHorizontalValues.General, XLAlignmentHorizontalValues.Left, XLAlignmentHorizontalValues.Center,
            XLAlignmentHorizontalValues.Right, XLAlignmentHorizontalValues.Fill, XLAlignmentHorizontalValues.Justify,
            XLAlignmentHorizontalValues.CenterContinuous, XLAlignmentHorizontalValues.Distributed,
        };

        private static readonly XLAlignmentVerticalValues[] XLVerticalAlignments =
        {
            XLAlignmentVerticalValues.Top, XLAlignmentVerticalValues.Center, XLAlignmentVerticalValues.Bottom,
            XLAlignmentVerticalValues.Justify, XLAlignmentVerticalValues.Distributed,
        };

        private static readonly XLBorderStyleValues[] XLBorderStyles =
        {
            XLBorderStyleValues.None, XLBorderStyleValues.Thin, XLBorderStyleValues.Medium, XLBorderStyleValues.Dashed,
            XLBorderStyleValues.Dotted, XLBorderStyleValues.Thick, XLBorderStyleValues.Double, XLBorderStyleValues.Hair,
            XLBorderStyleValues.MediumDashed, XLBorderStyleValues.DashDot, XLBorderStyleValues.MediumDashDot,
            XLBorderStyleValues.DashDotDot, XLBorderStyleValues.MediumDashDotDot, XLBorderStyleValues.SlantDashDot,
        };

        public static HorizontalAlignment ToHorizontalAlignment(XLAlignmentHorizontalValues alignment)
        {
            return (HorizontalAlignment)Array.IndexOf(XLHorizontalAlignments, alignment);
        }

        public static XLAlignmentHorizontalValues ToXLHorizontalAlignment(HorizontalAlignment alignment)
        {
            return XLHorizontalAlignments[(int)alignment];
        }

        public static VerticalAlignment ToVerticalAlignment(XLAlignmentVerticalValues alignment)
        {
            return (VerticalAlignment)Array.IndexOf(XLVerticalAlignments, alignment);
        }

        public static XLAlignmentVerticalValues ToXLVerticalAlignment(VerticalAlignment alignment)
        {
            return XLVerticalAlignments[(int)alignment];
        }

        public static PatternType ToPatternType(XLFillPatternValues pattern)
        {
            switch (pattern)
            {
                case XLFillPatternValues.None: return PatternType.None;
                case XLFillPatternValues.Solid: return PatternType.Solid;
                case XLFillPatternValues.MediumGray: return PatternType.Gray50;
                case XLFillPatternValues.DarkGray: return PatternType.Gray75;
                case XLFillPatternValues.LightGray: return PatternType.Gray25;
                case XLFillPatternValues.Gray125: return PatternType.Gray125;
                case XLFillPatternValues.Gray0625: return PatternType.Gray8;
                default: return PatternType.Solid;
            }
        }

        public static XLFillPatternValues ToXLPattern(PatternType pattern)
        {
            switch (pattern)
            {
                case PatternType.None: return XLFillPatternValues.None;
                case PatternType.Gray50: return XLFillPatternValues.MediumGray;
                case PatternType.Gray75: return XLFillPatternValues.DarkGray;
                case PatternType.Gray25: return XLFillPatternValues.LightGray;
                case PatternType.Gray125: return XLFillPatternValues.Gray125;
                case PatternType.Gray8: return XLFillPatternValues.Gray0625;
                default: return XLFillPatternValues.Solid;
            }
        }

        public static Fill ToFill(IXLFill fill)
        {
            if (fill.PatternType == XLFillPatternValues.Solid)
            {
                // ClosedXML keeps a solid fill's one colour as its background; the control paints
                // a solid fill without a pattern colour in its background colour.
                return new Fill(PatternType.Solid, Color.Empty, ToColor(fill.BackgroundColor));
            }
            return new Fill(ToPatternType(fill.PatternType), ToColor(fill.PatternColor), ToColor(fill.BackgroundColor));
        }

        public static void Apply(Fill fill, IXLFill target)
        {
            if (fill.IsEmpty())
            {
                return;
            }
            // ClosedXML skips a pattern equal to the one last set on the same block, though its
            // cells may have had another since (undo, Clear Formats, a fill of some of them):
            // another pattern first makes every cell take the one set below.
            target.PatternType = fill.IsNoFill() ? XLFillPatternValues.Solid : XLFillPatternValues.None;
            if (fill.IsNoFill())
            {
                target.PatternType = XLFillPatternValues.None;
                return;
            }
            if (fill.HasGradientEffect && fill.GradientEffect.Count > 0)
            {
                // A gradient is kept as a solid fill of its first color.
                target.BackgroundColor = ToXLColor(fill.GradientEffect[0].Color);
                return;
            }
            target.PatternType = ToXLPattern(fill.PatternType);
            if (!fill.BackgroundColor.IsEmpty())
            {
                target.BackgroundColor = ToXLColor(fill.BackgroundColor);
            }
            if (!fill.PatternColor.IsEmpty())
            {
                target.PatternColor = ToXLColor(fill.PatternColor);
            }
        }

        public static BorderLine ToBorderLine(XLBorderStyleValues style, XLColor color)
        {
            return new BorderLine((BorderLineStyle)Array.IndexOf(XLBorderStyles, style), style == XLBorderStyleValues.None ? Color.Empty : ToColor(color));
        }

        public static Border ToBorder(IXLBorder border)
        {
            return new Border(
                ToBorderLine(border.LeftBorder, border.LeftBorderColor),
                ToBorderLine(border.TopBorder, border.TopBorderColor),
                ToBorderLine(border.RightBorder, border.RightBorderColor),
                ToBorderLine(border.BottomBorder, border.BottomBorderColor),
                ToBorderLine(border.DiagonalBorder, border.DiagonalBorderColor),
                border.DiagonalUp,
                border.DiagonalDown);
        }

        private static XLBorderStyleValues ToXLBorderStyle(BorderLineStyle style)
        {
            return style == BorderLineStyle.Empty ? XLBorderStyleValues.None : XLBorderStyles[(int)style];
        }

        public static void Apply(BordersIndex index, BorderLine line, IXLBorder target)
        {
            if (line.IsEmpty())
            {
                return;
            }
            var style = ToXLBorderStyle(line.Style);
            var color = line.Color.IsEmpty() ? XLColor.Black : ToXLColor(line.Color);
            switch (index)
            {
                case BordersIndex.EdgeLeft: target.LeftBorder = style; target.LeftBorderColor = color; break;
                case BordersIndex.EdgeTop: target.TopBorder = style; target.TopBorderColor = color; break;
                case BordersIndex.EdgeRight: target.RightBorder = style; target.RightBorderColor = color; break;
                case BordersIndex.EdgeBottom: target.BottomBorder = style; target.BottomBorderColor = color; break;
                case BordersIndex.DiagonalUp:
                    target.DiagonalUp = !line.IsNoLine();
                    if (target.DiagonalUp)
                    {
                        target.DiagonalBorder = style;
                        target.DiagonalBorderColor = color;
                    }
                    break;
                case BordersIndex.DiagonalDown:
                    target.DiagonalDown = !line.IsNoLine();
                    if (target.DiagonalDown)
                    {
                        target.DiagonalBorder = style;
                        target.DiagonalBorderColor = color;
                    }
                    break;
            }
        }

        public static void Apply(Border border, IXLBorder target)
        {
            Apply(BordersIndex.EdgeLeft, border.Left, target);
            Apply(BordersIndex.EdgeTop, border.Top, target);
            Apply(BordersIndex.EdgeRight, border.Right, target);
            Apply(BordersIndex.EdgeBottom, border.Bottom, target);
            if (!border.Diagonal.IsEmpty())
            {
                Apply(BordersIndex.DiagonalUp, border.DiagonalUp ? border.Diagonal : BorderLine.NoLine, target);
                Apply(BordersIndex.DiagonalDown, border.DiagonalDown ? border.Diagonal : BorderLine.NoLine, target);
            }
        }

        public static Alignment ToAlignment(IXLAlignment alignment)
        {
            return new Alignment
            {
                HAlignment = ToHorizontalAlignment(alignment.Horizontal),
                VAlignment = ToVerticalAlignment(alignment.Vertical),
                TextRotation = alignment.TextRotation,
                WrapText = alignment.WrapText,
                ShrinkToFit = alignment.ShrinkToFit,
                Indent = alignment.Indent,
            };
        }

        /// <summary>Writes the attributes the alignment has set.</summary>
        public static void Apply(Alignment alignment, IXLAlignment target)
        {
            if (alignment.IsSet(AlignmentAttributes.HorizontalAlignment)) target.Horizontal = ToXLHorizontalAlignment(alignment.HAlignment);
            if (alignment.IsSet(AlignmentAttributes.VerticalAlignment)) target.Vertical = ToXLVerticalAlignment(alignment.VAlignment);
            if (alignment.IsSet(AlignmentAttributes.Orientation)) target.TextRotation = alignment.TextRotation;
            if (alignment.IsSet(AlignmentAttributes.WrapText)) target.WrapText = alignment.WrapText;
            if (alignment.IsSet(AlignmentAttributes.ShrinkToFit)) target.ShrinkToFit = alignment.ShrinkToFit;
            if (alignment.IsSet(AlignmentAttributes.Indent)) target.Indent = alignment.Indent;
        }

        public static StyleFormat ToStyleFormat(IXLStyle style)
        {
            return new StyleFormat
            {
                NumberFormat = new NumberFormat(GetFormatCode(style.NumberFormat)),
                Font = ToFont(style.Font),
                Fill = ToFill(style.Fill),
                Border = ToBorder(style.Border),
                Alignment = ToAlignment(style.Alignment),
                Protection = new Protection(style.Protection.Locked, style.Protection.Hidden),
            };
        }

        /// <summary>Writes every part of the format that is set.</summary>
        public static void Apply(StyleFormat format, IXLStyle target)
        {
            if (!format.NumberFormat.IsEmpty() && format.NumberFormat.FormatCode != null)
            {
                target.NumberFormat.Format = format.NumberFormat.FormatCode == "General" ? string.Empty : format.NumberFormat.FormatCode;
            }
            Apply(format.Font, target.Font);
            Apply(format.Fill, target.Fill);
            Apply(format.Border, target.Border);
            Apply(format.Alignment, target.Alignment);
            if (!format.Protection.IsEmpty())
            {
                target.Protection.Locked = format.Protection.Locked;
                target.Protection.Hidden = format.Protection.Hidden;
            }
        }
    }
}
