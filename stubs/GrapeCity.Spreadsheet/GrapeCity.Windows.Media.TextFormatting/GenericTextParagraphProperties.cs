// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System.Windows;
using System.Windows.Media.TextFormatting;

namespace GrapeCity.Windows.Media.TextFormatting
{
    /// <summary>
    /// Paragraph settings for WPF's text formatter, given once when made; the alignment and the
    /// wrapping can be changed afterwards.
    /// </summary>
    public partial class GenericTextParagraphProperties : TextParagraphProperties
    {
        private readonly FlowDirection _flowDirection;
        private readonly bool _firstLineInParagraph;
        private readonly bool _alwaysCollapsible;
        private readonly TextRunProperties _defaultTextRunProperties;
        private readonly double _lineHeight;
        private readonly double _indent;
        private TextAlignment _textAlignment;
        private TextWrapping _textWrapping;

        public GenericTextParagraphProperties(FlowDirection flowDirection, TextAlignment textAlignment, bool firstLineInParagraph,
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

        public override FlowDirection FlowDirection
        {
            get { return _flowDirection; }
        }

        public override TextAlignment TextAlignment
        {
            get { return _textAlignment; }
        }

        public override bool FirstLineInParagraph
        {
            get { return _firstLineInParagraph; }
        }

        public override bool AlwaysCollapsible
        {
            get { return _alwaysCollapsible; }
        }

        public override TextRunProperties DefaultTextRunProperties
        {
            get { return _defaultTextRunProperties; }
        }

        public override TextWrapping TextWrapping
        {
            get { return _textWrapping; }
        }

        /// <summary>The line height in pixels; 0 lets each line take the height of its text.</summary>
        public override double LineHeight
        {
            get { return _lineHeight; }
        }

        public override double Indent
        {
            get { return _indent; }
        }

        /// <summary>No list markers: the paragraphs are plain text.</summary>
        public override TextMarkerProperties TextMarkerProperties
        {
            get { return null; }
        }

        public void SetTextAlignment(TextAlignment textAlignment)
        {
            _textAlignment = textAlignment;
        }

        public void SetTextWrapping(TextWrapping textWrapping)
        {
            _textWrapping = textWrapping;
        }
    }
}
