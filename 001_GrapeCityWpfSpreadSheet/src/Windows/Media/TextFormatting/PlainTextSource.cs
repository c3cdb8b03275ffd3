/*
 * Feeds one cell's display text to the WPF text formatter in runs. The constructor expands the
 * repeated fill character in place and marks the dynamic-space characters as hidden. GetTextRun
 * then hands out maximal stretches that are all hidden or all visible. Hidden stretches use a
 * transparent copy of the run properties, so they keep their measured width but draw nothing.
 */
using System;
using System.Globalization;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace GrapeCity.Windows.Media.TextFormatting
{
    /// <summary>
    /// The text of one cell for the WPF text formatter. The character at repeatIndex is written
    /// repeatCount more times (a fill format such as "* "), and the characters at the dynamic space
    /// positions take their width but are not drawn (a format such as "_)").
    /// </summary>
    internal sealed class PlainTextSource : TextSource
    {
        private readonly string _text;
        /// <summary>
        /// One flag per character of the expanded text, where true means the character is measured
        /// but drawn in the transparent brush.
        /// </summary>
        private readonly bool[] _hidden;
        private readonly TextRunProperties _properties;
        /// <summary>
        /// Shares the typeface, size and culture of the visible properties and has no decorations,
        /// so a hidden character takes the same width but shows no underline or strike-through.
        /// </summary>
        private readonly TextRunProperties _hiddenProperties;

        internal PlainTextSource(string text, TextRunProperties properties, int[] dynamicSpacePositions, int repeatIndex, int repeatCount)
        {
            text = text ?? string.Empty;
            // The repeat applies only when repeatIndex points inside the text and repeatCount is
            // positive; in every other case the text is used unchanged and no positions shift.
            int extra = repeatIndex >= 0 && repeatIndex < text.Length && repeatCount > 0 ? repeatCount : 0;
            // The copies go directly after the original character. For example, text "A-B" with
            // repeatIndex 1 and repeatCount 3 becomes "A----B", which has length 6.
            _text = extra == 0 ? text : text.Insert(repeatIndex + 1, new string(text[repeatIndex], extra));
            _hidden = new bool[_text.Length];
            if (dynamicSpacePositions != null)
            {
                foreach (int position in dynamicSpacePositions)
                {
                    // Positions count in the text before the repeated characters were added.
                    int index = extra != 0 && position > repeatIndex ? position + extra : position;
                    // Positions that fall outside the expanded text are dropped silently and do
                    // not throw.
                    if (index >= 0 && index < _hidden.Length)
                    {
                        _hidden[index] = true;
                    }
                }
            }
            _properties = properties;
            // The size is copied at this point, so any size change meant for the hidden characters
            // must already be on properties when this source is built. A null properties throws
            // here.
            _hiddenProperties = new GenericTextRunProperties(properties.Typeface, properties.FontRenderingEmSize, Brushes.Transparent,
                null, properties.CultureInfo, properties.PixelsPerDip);
            PixelsPerDip = properties.PixelsPerDip;
        }

        internal string Text => _text;

        public override TextRun GetTextRun(int textSourceCharacterIndex)
        {
            if (textSourceCharacterIndex >= _text.Length)
            {
                // Asking at or past the end yields the one-character end-of-paragraph run that
                // tells the formatter the text is finished.
                return new TextEndOfParagraph(1);
            }
            if (textSourceCharacterIndex < 0)
            {
                // A negative index is clamped and served as if it were 0.
                textSourceCharacterIndex = 0;
            }
            bool hidden = _hidden[textSourceCharacterIndex];
            int end = textSourceCharacterIndex + 1;
            // The run is extended while the hidden flag stays the same. For example, flags
            // visible, visible, hidden, visible give runs of lengths 2, 1 and 1.
            while (end < _text.Length && _hidden[end] == hidden)
            {
                end++;
            }
            return new TextCharacters(_text, textSourceCharacterIndex, end - textSourceCharacterIndex, hidden ? _hiddenProperties : _properties);
        }

        public override TextSpan<CultureSpecificCharacterBufferRange> GetPrecedingText(int textSourceCharacterIndexLimit)
        {
            // The limit is clamped to 0 through the text length, so a limit of 10 on "abc" returns
            // all 3 characters and a negative limit returns none.
            int length = Math.Max(0, Math.Min(textSourceCharacterIndexLimit, _text.Length));
            var range = new CharacterBufferRange(_text, 0, length);
            return new TextSpan<CultureSpecificCharacterBufferRange>(length,
                new CultureSpecificCharacterBufferRange(_properties.CultureInfo ?? CultureInfo.CurrentCulture, range));
        }

        /// <summary>
        /// No text effects are used, so the two index spaces are identical.
        /// </summary>
        public override int GetTextEffectCharacterIndexFromTextSourceCharacterIndex(int textSourceCharacterIndex)
        {
            return textSourceCharacterIndex;
        }
    }
}
