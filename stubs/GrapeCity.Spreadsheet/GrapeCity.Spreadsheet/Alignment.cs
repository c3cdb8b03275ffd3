// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;

namespace GrapeCity.Spreadsheet
{
    /// <summary>How text sits in a cell; each attribute remembers whether it was set.</summary>
    public partial struct Alignment : IEquatable<Alignment>
    {
        public static readonly Alignment Empty = new Alignment();

        private AlignmentAttributes _set;
        private HorizontalAlignment _hAlignment;
        private VerticalAlignment _vAlignment;
        private int _textRotation;
        private bool _wrapText;
        private bool _shrinkToFit;
        private int _indent;

        public HorizontalAlignment HAlignment
        {
            get { return _hAlignment; }
            set { _hAlignment = value; _set |= AlignmentAttributes.HorizontalAlignment; }
        }

        public VerticalAlignment VAlignment
        {
            get { return _vAlignment; }
            set { _vAlignment = value; _set |= AlignmentAttributes.VerticalAlignment; }
        }

        /// <summary>Degrees -90..90, or 255 for vertical (stacked) text.</summary>
        public int TextRotation
        {
            get { return _textRotation; }
            set { _textRotation = value; _set |= AlignmentAttributes.Orientation; }
        }

        public bool WrapText
        {
            get { return _wrapText; }
            set { _wrapText = value; _set |= AlignmentAttributes.WrapText; }
        }

        public bool ShrinkToFit
        {
            get { return _shrinkToFit; }
            set { _shrinkToFit = value; _set |= AlignmentAttributes.ShrinkToFit; }
        }

        public int Indent
        {
            get { return _indent; }
            set { _indent = value; _set |= AlignmentAttributes.Indent; }
        }

        public bool IsSet(AlignmentAttributes attributes)
        {
            return (_set & attributes) == attributes;
        }

        public bool IsEmpty()
        {
            return _set == AlignmentAttributes.None;
        }

        public bool Equals(Alignment other)
        {
            return _set == other._set && _hAlignment == other._hAlignment && _vAlignment == other._vAlignment && _textRotation == other._textRotation
                && _wrapText == other._wrapText && _shrinkToFit == other._shrinkToFit && _indent == other._indent;
        }

        public override bool Equals(object obj)
        {
            return obj is Alignment other && Equals(other);
        }

        public static bool operator ==(Alignment left, Alignment right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Alignment left, Alignment right)
        {
            return !left.Equals(right);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(_set, _hAlignment, _vAlignment, _textRotation, _wrapText, _shrinkToFit, _indent);
        }
    }
}
