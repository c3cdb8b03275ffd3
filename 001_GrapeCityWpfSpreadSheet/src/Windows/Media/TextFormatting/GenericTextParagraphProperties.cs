/*
 * Supplies the paragraph settings the WPF text formatter reads when it lays out one block of cell
 * text. Flow direction, the first-line and collapsing flags, the default run properties, line
 * height and indent are fixed in the constructor. Alignment and wrapping stay writable through
 * SetTextAlignment and SetTextWrapping. The formatter only reads the overridden properties, so a
 * change made through either setter shows up on the next pass that formats lines with this same
 * instance.
 */
using System.Windows;
using System.Windows.Media.TextFormatting;

namespace GrapeCity.Windows.Media.TextFormatting
{
    /// <summary>
    /// Plain paragraph properties; alignment and wrapping can change between formatting passes.
    /// </summary>
    internal sealed class GenericTextParagraphProperties : TextParagraphProperties
    {
        private readonly FlowDirection _flowDirection;
        /// <summary>
        /// Not readonly, because SetTextAlignment replaces it between formatting passes.
        /// </summary>
        private TextAlignment _textAlignment;
        private readonly bool _firstLineInParagraph;
        private readonly bool _alwaysCollapsible;
        /// <summary>
        /// Handed in ready-made and returned as is, so a size change made on that run object, such
        /// as shrink-to-fit, also shows through this property.
        /// </summary>
        private readonly TextRunProperties _defaultTextRunProperties;
        /// <summary>
        /// Not readonly for the same reason, since SetTextWrapping replaces it.
        /// </summary>
        private TextWrapping _textWrapping;
        private readonly double _lineHeight;
        private readonly double _indent;

        internal GenericTextParagraphProperties(FlowDirection flowDirection, TextAlignment textAlignment, bool firstLineInParagraph,
            bool alwaysCollapsible, TextRunProperties defaultTextRunProperties, TextWrapping textWrapping, double lineHeight, double indent)
        {
            _flowDirection = flowDirection;
            _textAlignment = textAlignment;
            _firstLineInParagraph = firstLineInParagraph;
            _alwaysCollapsible = alwaysCollapsible;
            _defaultTextRunProperties = defaultTextRunProperties;
            _textWrapping = textWrapping;
            _lineHeight = lineHeight;
            _indent = indent;
        }

        public override FlowDirection FlowDirection => _flowDirection;

        public override TextAlignment TextAlignment => _textAlignment;

        public override bool FirstLineInParagraph => _firstLineInParagraph;

        public override bool AlwaysCollapsible => _alwaysCollapsible;

        public override TextRunProperties DefaultTextRunProperties => _defaultTextRunProperties;

        public override TextWrapping TextWrapping => _textWrapping;

        public override double LineHeight => _lineHeight;

        public override double Indent => _indent;

        /// <summary>
        /// Null means the formatter draws no list marker, such as a bullet or number, before the
        /// paragraph.
        /// </summary>
        public override TextMarkerProperties TextMarkerProperties => null;

        internal void SetTextAlignment(TextAlignment textAlignment)
        {
            _textAlignment = textAlignment;
        }

        internal void SetTextWrapping(TextWrapping textWrapping)
        {
            _textWrapping = textWrapping;
        }
    }
}
