using System;

namespace GrapeCity.Windows.Text.Filters
{
    /// <summary>
    /// Filter naming full-width hiragana.
    /// </summary>
    [Serializable]
    internal class HiraganaFilter : CharacterFilter
    {
        public override bool Accepts(char ch)
        {
            return CharCase.IsHiragana(ch);
        }
    }
}
