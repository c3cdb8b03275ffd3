using System.Globalization;
using System.Windows.Media.TextFormatting;

namespace GrapeCity.Windows.Media.TextFormatting
{
    /// <summary>
    /// A text source holding a single run, so that one run of a formatted line can be formatted
    /// and drawn on its own. The run is formatted in a line as wide as the run itself, so the
    /// formatter asks for it at index 0 and then for what follows it, which ends the paragraph.
    /// </summary>
    internal sealed class TextRunTextSource : TextSource
    {
        /// <summary>
        /// The run given out from index 0.
        /// </summary>
        internal TextRun TextRun { get; set; }

        public override TextRun GetTextRun(int textSourceCharacterIndex)
        {
            TextRun run = TextRun;
            if (run != null && textSourceCharacterIndex == 0)
            {
                return run;
            }
            return new TextEndOfParagraph(1);
        }

        public override TextSpan<CultureSpecificCharacterBufferRange> GetPrecedingText(int textSourceCharacterIndexLimit)
        {
            var range = new CharacterBufferRange(string.Empty, 0, 0);
            return new TextSpan<CultureSpecificCharacterBufferRange>(0, new CultureSpecificCharacterBufferRange(CultureInfo.CurrentCulture, range));
        }

        public override int GetTextEffectCharacterIndexFromTextSourceCharacterIndex(int textSourceCharacterIndex)
        {
            return textSourceCharacterIndex;
        }
    }
}
