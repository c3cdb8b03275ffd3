using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media.TextFormatting;
using GrapeCity.Drawing;
using GrapeCity.Wpf.SpreadSheet;

namespace GrapeCity.Windows.Media.TextFormatting
{
    /// <summary>
    /// The text of a shape for the WPF text formatter: the document's text with one run per
    /// formatted run of each paragraph. The line break between two paragraphs ends the line, and
    /// the end of the text ends the paragraph.
    /// </summary>
    internal sealed class TextFormatTextSource : TextSource
    {
        private readonly string _text;
        // Start index in the whole text, length and properties of each run, in text order.
        private readonly List<int> _starts = new List<int>();
        private readonly List<int> _lengths = new List<int>();
        private readonly List<TextFormatRunProperties> _properties = new List<TextFormatRunProperties>();

        internal TextFormatTextSource(BelnoRex spread, TextDocument txDoc, TextFormat defaultFormat, double textZoom)
        {
            _text = txDoc.Text ?? string.Empty;
            var formats = new Dictionary<TextFormat, TextFormatRunProperties>();
            int paragraphStart = 0;
            for (int p = 0; p < txDoc.ParagraphCount; p++)
            {
                TextParagraph paragraph = txDoc[p];
                TextFormat paragraphFormat = paragraph.DefaultFormat ?? defaultFormat;
                for (int r = 0; r < paragraph.TextRunCount; r++)
                {
                    int start, length;
                    TextFormat format = paragraph.GetRun(r, out start, out length) ?? paragraphFormat;
                    if (length <= 0)
                    {
                        continue;
                    }
                    TextFormatRunProperties properties;
                    if (!formats.TryGetValue(format, out properties))
                    {
                        properties = new TextFormatRunProperties(spread, format, textZoom);
                        formats.Add(format, properties);
                    }
                    _starts.Add(paragraphStart + start);
                    _lengths.Add(length);
                    _properties.Add(properties);
                }
                // The next paragraph starts after this one's text and the line break.
                paragraphStart += paragraph.Text.Length + 1;
            }
        }

        public override TextRun GetTextRun(int textSourceCharacterIndex)
        {
            if (textSourceCharacterIndex >= _text.Length)
            {
                return new TextEndOfParagraph(1);
            }
            if (_text[textSourceCharacterIndex] == '\n')
            {
                return new TextEndOfLine(1);
            }
            for (int i = 0; i < _starts.Count; i++)
            {
                int start = _starts[i];
                int end = start + _lengths[i];
                if (textSourceCharacterIndex >= start && textSourceCharacterIndex < end)
                {
                    return new TextCharacters(_text, textSourceCharacterIndex, end - textSourceCharacterIndex, _properties[i]);
                }
            }
            // Characters outside every run (there should be none) are passed over as hidden text.
            int next = _text.Length;
            foreach (int start in _starts)
            {
                if (start > textSourceCharacterIndex && start < next)
                {
                    next = start;
                }
            }
            int lineBreak = _text.IndexOf('\n', textSourceCharacterIndex);
            if (lineBreak >= 0 && lineBreak < next)
            {
                next = lineBreak;
            }
            return new TextHidden(next - textSourceCharacterIndex);
        }

        public override TextSpan<CultureSpecificCharacterBufferRange> GetPrecedingText(int textSourceCharacterIndexLimit)
        {
            int length = Math.Min(textSourceCharacterIndexLimit, _text.Length);
            var range = new CharacterBufferRange(_text, 0, length);
            return new TextSpan<CultureSpecificCharacterBufferRange>(length, new CultureSpecificCharacterBufferRange(CultureInfo.CurrentCulture, range));
        }

        public override int GetTextEffectCharacterIndexFromTextSourceCharacterIndex(int textSourceCharacterIndex)
        {
            return textSourceCharacterIndex;
        }
    }
}
