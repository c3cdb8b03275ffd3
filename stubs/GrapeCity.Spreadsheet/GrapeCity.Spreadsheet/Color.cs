// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using GrapeCity.Core;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// A cell color: plain ARGB, an entry of the indexed palette, a theme color with a tint, or
    /// automatic.
    /// </summary>
    public partial struct Color : IEquatable<Color>
    {
        /// <summary>The 56-entry legacy palette (Excel's default colors), indexes 0-55.</summary>
        internal static readonly int[] Palette =
        {
            0x000000, 0xFFFFFF, 0xFF0000, 0x00FF00, 0x0000FF, 0xFFFF00, 0xFF00FF, 0x00FFFF,
            0x800000, 0x008000, 0x000080, 0x808000, 0x800080, 0x008080, 0xC0C0C0, 0x808080,
            0x9999FF, 0x993366, 0xFFFFCC, 0xCCFFFF, 0x660066, 0xFF8080, 0x0066CC, 0xCCCCFF,
            0x000080, 0xFF00FF, 0xFFFF00, 0x00FFFF, 0x800080, 0x800000, 0x008080, 0x0000FF,
            0x00CCFF, 0xCCFFFF, 0xCCFFCC, 0xFFFF99, 0x99CCFF, 0xFF99CC, 0xCC99FF, 0xFFCC99,
            0x3366FF, 0x33CCCC, 0x99CC00, 0xFFCC00, 0xFF9900, 0xFF6600, 0x666699, 0x969696,
            0x003366, 0x339966, 0x003300, 0x333300, 0x993300, 0x993366, 0x333399, 0x333333,
        };

        /// <summary>Office default theme colors, in ThemeColors order.</summary>
        internal static readonly int[] ThemePalette =
        {
            0xFFFFFF, 0x000000, 0xE7E6E6, 0x44546A, 0x4472C4, 0xED7D31, 0xA5A5A5, 0xFFC000, 0x5B9BD5, 0x70AD47, 0x0563C1, 0x954F72,
        };

        public static readonly Color Empty = new Color();

        public static readonly Color Auto = new Color { Type = ColorType.Auto, A = 255 };

        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public ColorType Type { get; set; }

        /// <summary>Lightens (positive) or darkens (negative) the color, -1..1.</summary>
        public double Tint { get; set; }

        /// <summary>The palette index or theme color number when Type says so.</summary>
        public int Index { get; set; }

        public bool IsEmpty()
        {
            return Equals(Empty);
        }

        public static Color FromArgb(int argb)
        {
            return FromArgb((argb >> 24) & 0xFF, (argb >> 16) & 0xFF, (argb >> 8) & 0xFF, argb & 0xFF);
        }

        public static Color FromArgb(int red, int green, int blue)
        {
            return FromArgb(255, red, green, blue);
        }

        public static Color FromArgb(int alpha, int red, int green, int blue)
        {
            return new Color { A = (byte)alpha, R = (byte)red, G = (byte)green, B = (byte)blue, Type = ColorType.RGB };
        }

        public static Color FromIndexedColor(int index, double tint = 0.0)
        {
            var color = index >= 0 && index < Palette.Length ? FromArgb(unchecked((int)0xFF000000) | Palette[index]) : FromArgb(0, 0, 0);
            color.Type = ColorType.Indexed;
            color.Index = index;
            color.Tint = tint;
            return color;
        }

        public static Color FromThemeColor(ThemeColors themeColor, double tint = 0.0)
        {
            int index = (int)themeColor;
            var color = index >= 0 && index < ThemePalette.Length ? FromArgb(unchecked((int)0xFF000000) | ThemePalette[index]) : FromArgb(0, 0, 0);
            color.Type = ColorType.Theme;
            color.Index = index;
            color.Tint = tint;
            return color;
        }

        public static Color FromKnownColor(KnownColor knownColor, double tint = 0.0)
        {
            var color = FromArgb(System.Drawing.Color.FromName(knownColor.ToString()).ToArgb());
            color.Type = ColorType.Known;
            color.Index = (int)knownColor;
            color.Tint = tint;
            return color;
        }

        public static Color FromFormatColorEnum(FormatColorEnum formatColor)
        {
            switch (formatColor)
            {
                case FormatColorEnum.NonUsed:
                    return Empty;
                case FormatColorEnum.Automatic:
                    return Auto;
                default:
                    return FromArgb(System.Drawing.Color.FromName(formatColor.ToString()).ToArgb());
            }
        }

        public ThemeColors ToThemeColors()
        {
            return Type == ColorType.Theme ? (ThemeColors)Index : (ThemeColors)(-1);
        }

        public int ToIndexedColor()
        {
            if (Type == ColorType.Indexed)
            {
                return Index;
            }
            int rgb = (R << 16) | (G << 8) | B;
            return Array.IndexOf(Palette, rgb);
        }

        /// <summary>True for the empty color and for automatic.</summary>
        public bool IsNoDefinedColor()
        {
            return IsEmpty() || Type == ColorType.Auto;
        }

        /// <summary>True for a fully transparent RGB color.</summary>
        public bool IsTransparent()
        {
            return Type == ColorType.RGB && A == 0;
        }

        public bool IsAutoColor()
        {
            return Type == ColorType.Auto;
        }

        /// <summary>The ARGB value with the tint applied.</summary>
        public int ToArgb()
        {
            return (A << 24) | (Apply(R) << 16) | (Apply(G) << 8) | Apply(B);
        }

        private int Apply(byte channel)
        {
            if (Tint == 0)
            {
                return channel;
            }
            double value = Tint < 0 ? channel * (1 + Tint) : channel + (255 - channel) * Tint;
            return (int)Math.Round(Math.Max(0, Math.Min(255, value)));
        }

        public bool Equals(Color other)
        {
            return A == other.A && R == other.R && G == other.G && B == other.B && Type == other.Type && Tint == other.Tint && Index == other.Index;
        }

        public override bool Equals(object obj)
        {
            return obj is Color other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(A, R, G, B, Type, Tint, Index);
        }

        public static bool operator ==(Color left, Color right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Color left, Color right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            switch (Type)
            {
                case ColorType.Theme:
                    // The theme color's name alone: the designer's cell style description looks it up as a resource key and shows the tint itself.
                    return ToThemeColors().ToString();
                case ColorType.Indexed:
                    return "Indexed " + Index;
                case ColorType.Auto:
                    return "Auto";
                default:
                    return "#" + ToArgb().ToString("X8");
            }
        }
    }
}
