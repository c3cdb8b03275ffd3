/*
 * Accepts a character only when it is katakana and also double-byte, so half-width katakana is
 * rejected.
 */
using System;

namespace GrapeCity.Windows.Text.Filters
{
    /// <summary>
    /// Filter naming full-width katakana.
    /// </summary>
    [Serializable]
    internal class FullWidthKatakanaFilter : CharacterFilter
    {
        public override bool Accepts(char ch)
        {
            return CharCase.IsKatakana(ch) && CharCase.IsDBCSChar(ch);
        }
    }
}
