using System;

namespace GrapeCity.Windows.Text.Filters
{
    /// <summary>
    /// Base of the character filters. Accepts tells whether a character is one of the kinds the
    /// filter names; Check applies Include (false for a "^" exclude format) and, with AutoConvert,
    /// tries the width, case and kana variants of the character.
    /// </summary>
    [Serializable]
    internal class CharacterFilter
    {
        private bool _include = true;
        private bool _autoConvert;

        /// <summary>
        /// True when the listed kinds are allowed, false when they are excluded.
        /// </summary>
        public bool Include
        {
            get
            {
                return _include;
            }
            set
            {
                _include = value;
            }
        }

        /// <summary>
        /// When true, a refused character may be replaced by a converted form the filter allows.
        /// </summary>
        public bool AutoConvert
        {
            get
            {
                return _autoConvert;
            }
            set
            {
                _autoConvert = value;
            }
        }

        /// <summary>
        /// A bare filter names no kind of character.
        /// </summary>
        public virtual bool Accepts(char ch)
        {
            return false;
        }

        /// <summary>
        /// Checks the character set at index (a half-width kana with its sound mark counts as one).
        /// Returns the allowed text and moves index past it, or returns an empty string and leaves
        /// index where it was.
        /// </summary>
        public string Check(string text, ref int index)
        {
            if (text == null || index < 0 || index >= text.Length)
            {
                return string.Empty;
            }

            ConvertedCharSet charSet = ConvertedCharSet.Create(text, index);
            char[] chars = charSet.Characters;
            if (this.Passes(chars))
            {
                index += chars.Length;
                return new string(chars);
            }

            if (this.AutoConvert)
            {
                ElementEnumerator enumerator = charSet.CreateEnumerator();
                while (enumerator.MoveNext())
                {
                    char[] variant = enumerator.Current;
                    if (variant != null && variant.Length > 0 && this.Passes(variant))
                    {
                        index += chars.Length;
                        return new string(variant);
                    }
                }
            }

            return string.Empty;
        }

        private bool Passes(char[] chars)
        {
            for (int i = 0; i < chars.Length; i++)
            {
                if (this.Accepts(chars[i]) != this.Include)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
