// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System.Collections.Generic;

namespace GrapeCity.Drawing
{
    /// <summary>The text of a shape: paragraphs, and how the text sits in the shape.</summary>
    public partial class TextDocument
    {
        private readonly List<TextParagraph> _paragraphs = new List<TextParagraph>();

        public TextBodyProperties BodyProperties { get; }

        public int ParagraphCount
        {
            get { return _paragraphs.Count; }
        }

        public TextParagraph this[int index]
        {
            get { return _paragraphs[index]; }
        }

        /// <summary>The whole text, paragraphs separated by line breaks.</summary>
        public string Text
        {
            get { return string.Join("\n", _paragraphs.ConvertAll(p => p.Text)); }
        }
    }
}
