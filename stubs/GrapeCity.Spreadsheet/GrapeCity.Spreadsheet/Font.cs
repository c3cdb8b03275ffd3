// Stands in for the spreadsheet engine (GrapeCity.Spreadsheet), which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    /// <summary>A cell font.</summary>
    public partial struct Font : IEquatable<Font>
    {
        public static readonly Font Empty = new Font();

        public Font(string name, double size, FontStyle style, Color color, UnderlineStyle underline, VerticalTextAlignment verticalAlign, ThemeFont themeFont)
        {
            Name = name;
            Size = size;
            Style = style;
            Color = color;
            Underline = underline;
            VerticalAlign = verticalAlign;
            ThemeFont = themeFont;
        }

        public string Name { get; set; }

        public double Size { get; set; }

        public FontStyle Style { get; set; }

        public Color Color { get; set; }

        public UnderlineStyle Underline { get; set; }

        public VerticalTextAlignment VerticalAlign { get; set; }

        public ThemeFont ThemeFont { get; set; }

        public bool Bold
        {
            get { return (Style & FontStyle.Bold) != 0; }
            set { Style = value ? Style | FontStyle.Bold : Style & ~FontStyle.Bold; }
        }

        public bool Italic
        {
            get { return (Style & FontStyle.Italic) != 0; }
            set { Style = value ? Style | FontStyle.Italic : Style & ~FontStyle.Italic; }
        }

        public bool Strikethrough
        {
            get { return (Style & FontStyle.Strikethrough) != 0; }
            set { Style = value ? Style | FontStyle.Strikethrough : Style & ~FontStyle.Strikethrough; }
        }

        public bool Superscript
        {
            get { return VerticalAlign == VerticalTextAlignment.Superscript; }
        }

        public bool Subscript
        {
            get { return VerticalAlign == VerticalTextAlignment.Subscript; }
        }

        public bool IsEmpty
        {
            get { return Equals(Empty); }
        }

        public bool Equals(Font other)
        {
            return Name == other.Name && Size == other.Size && Style == other.Style && Color == other.Color
                && Underline == other.Underline && VerticalAlign == other.VerticalAlign && ThemeFont == other.ThemeFont;
        }

        public override bool Equals(object obj)
        {
            return obj is Font other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Name, Size, Style, Color, Underline, VerticalAlign, ThemeFont);
        }

        public static bool operator ==(Font left, Font right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Font left, Font right)
        {
            return !left.Equals(right);
        }
    }
}
