// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    /// <summary>A cell font; each attribute remembers whether it was set.</summary>
    public partial struct Font : IEquatable<Font>
    {
        public static readonly Font Empty = new Font();

        private FontAttributes _set;
        private string _name;
        private double _size;
        private FontStyle _style;
        private Color _color;
        private UnderlineStyle _underline;
        private VerticalTextAlignment _verticalAlign;
        private ThemeFont _themeFont;

        /// <summary>Builds a font; an enum argument of 255 leaves that attribute unset.</summary>
        public Font(string name, double size, FontStyle style, Color color, UnderlineStyle underline, VerticalTextAlignment verticalAlign, ThemeFont themeFont)
        {
            _set = FontAttributes.None;
            _name = null;
            _size = 0;
            _style = FontStyle.Regular;
            _color = Color.Empty;
            _underline = UnderlineStyle.None;
            _verticalAlign = VerticalTextAlignment.None;
            _themeFont = ThemeFont.None;
            if (name != null)
            {
                Name = name;
            }
            if (size > 0)
            {
                Size = size;
            }
            Bold = (style & FontStyle.Bold) != 0;
            Italic = (style & FontStyle.Italic) != 0;
            Strikethrough = (style & FontStyle.Strikethrough) != 0;
            if (!color.IsEmpty())
            {
                Color = color;
            }
            if ((int)underline != 255)
            {
                Underline = underline;
            }
            if ((int)verticalAlign != 255)
            {
                VerticalAlign = verticalAlign;
            }
            if ((int)themeFont != 255)
            {
                ThemeFont = themeFont;
            }
        }

        public bool IsSet(FontAttributes attributes)
        {
            return (_set & attributes) == attributes;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; _set |= FontAttributes.Name; }
        }

        public double Size
        {
            get { return _size; }
            set { _size = value; _set |= FontAttributes.Size; }
        }

        public FontStyle Style
        {
            get { return _style; }
        }

        public Color Color
        {
            get { return _color; }
            set { _color = value; _set |= FontAttributes.Color; }
        }

        public UnderlineStyle Underline
        {
            get { return _underline; }
            set { _underline = value; _set |= FontAttributes.Underline; }
        }

        public VerticalTextAlignment VerticalAlign
        {
            get { return _verticalAlign; }
            set { _verticalAlign = value; _set |= FontAttributes.VerticalAlign; }
        }

        public ThemeFont ThemeFont
        {
            get { return _themeFont; }
            set { _themeFont = value; _set |= FontAttributes.ThemeFont; }
        }

        public bool Bold
        {
            get { return (_style & FontStyle.Bold) != 0; }
            set { _style = value ? _style | FontStyle.Bold : _style & ~FontStyle.Bold; _set |= FontAttributes.Bold; }
        }

        public bool Italic
        {
            get { return (_style & FontStyle.Italic) != 0; }
            set { _style = value ? _style | FontStyle.Italic : _style & ~FontStyle.Italic; _set |= FontAttributes.Italic; }
        }

        public bool Strikethrough
        {
            get { return (_style & FontStyle.Strikethrough) != 0; }
            set { _style = value ? _style | FontStyle.Strikethrough : _style & ~FontStyle.Strikethrough; _set |= FontAttributes.Strikethrough; }
        }

        public bool Superscript
        {
            get { return _verticalAlign == VerticalTextAlignment.Superscript; }
        }

        public bool Subscript
        {
            get { return _verticalAlign == VerticalTextAlignment.Subscript; }
        }

        public bool IsEmpty()
        {
            return _set == FontAttributes.None;
        }

        /// <summary>This font with the attributes set in other laid over it.</summary>
        public Font Merge(Font other)
        {
            var result = this;
            if (other.IsSet(FontAttributes.Name)) result.Name = other.Name;
            if (other.IsSet(FontAttributes.Size)) result.Size = other.Size;
            if (other.IsSet(FontAttributes.Bold)) result.Bold = other.Bold;
            if (other.IsSet(FontAttributes.Italic)) result.Italic = other.Italic;
            if (other.IsSet(FontAttributes.Strikethrough)) result.Strikethrough = other.Strikethrough;
            if (other.IsSet(FontAttributes.Color)) result.Color = other.Color;
            if (other.IsSet(FontAttributes.Underline)) result.Underline = other.Underline;
            if (other.IsSet(FontAttributes.VerticalAlign)) result.VerticalAlign = other.VerticalAlign;
            if (other.IsSet(FontAttributes.ThemeFont)) result.ThemeFont = other.ThemeFont;
            return result;
        }

        public bool Equals(Font other)
        {
            return _set == other._set && _name == other._name && _size == other._size && _style == other._style && _color == other._color
                && _underline == other._underline && _verticalAlign == other._verticalAlign && _themeFont == other._themeFont;
        }

        public override bool Equals(object obj)
        {
            return obj is Font other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(_set, _name, _size, _style, _color, _underline, _verticalAlign, _themeFont);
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
