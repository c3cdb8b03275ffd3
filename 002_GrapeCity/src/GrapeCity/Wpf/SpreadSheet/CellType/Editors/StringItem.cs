/*
 * An Item<string> whose value must be non-empty and contain no character from
 * ExcludedCharacters.MultilinePunctuationChars. Embedded "\0" characters are removed before the
 * value is stored. Validation runs before normalization in both the constructor and the Value
 * setter. The parameterless constructor starts from a single space, which passes validation.
 * Implicit conversions to and from string go through the validating constructor and a
 * null-tolerant getter.
 */
using System;
using System.Linq;
using System.Text;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// 文字列を表すアイテムです。
    /// <see cref="Item{T}"/>を参照してください。
    /// </summary>
    public sealed class StringItem : Item<string>
    {
        /// <summary>
        /// 空白1文字をこのアイテムの初期値として、<see cref="StringItem"/>クラスの新しいインスタンスを作成します。
        /// </summary>
        public StringItem()
            : base(" ")
        {
        }

        /// <summary>
        /// 指定された文字列<paramref name="value"/>をこのアイテムの初期値として、<see cref="StringItem"/>クラスの新しいインスタンスを作成します。
        /// </summary>
        /// <param name="value">アイテムの初期値。</param>
        public StringItem(string value)
            : base(value)
        {
        }

        /// <summary>
        /// 指定したインスタンスのこのアイテムの値を現在のインスタンスのこのアイテムの値と比較します。
        /// </summary>
        /// <param name="first">比較する値</param>
        /// <param name="second">比較する値</param>
        /// <returns>文字列<paramref name="first"/>が<paramref name="second"/>より小さい場合には-1、
        /// 文字列<paramref name="first"/>が<paramref name="second"/>より等しい場合には0、
        /// 文字列<paramref name="first"/>が<paramref name="second"/>より大きい場合には1が返されます。</returns>
        protected override int CompareValue(string first, string second)
        {
            // string.Compare uses the current culture, so ordering, and whether a new value counts
            // as a change in the Value setter, follow that culture's rules.
            return string.Compare(first, second);
        }

        #region Operators

        public static implicit operator StringItem(string value)
        {
            // Goes through the validating constructor, so converting null, an empty string or text
            // with an excluded character throws ArgumentException.
            return new StringItem(value);
        }

        public static implicit operator string(StringItem value)
        {
            // A null item converts to a null string rather than throwing.
            if (value == null)
            {
                return null;
            }

            return value.Value;
        }

        #endregion Operators

        /// <summary>
        /// 指定された値が有効かどうかを検証します。
        /// </summary>
        /// <param name="value"></param>
        internal override void ValidateValue(string value)
        {
            // 渡された文字列が空または、改行が含まれているとき
            if (string.IsNullOrEmpty(value) || value.IndexOfAny(ExcludedCharacters.MultilinePunctuationChars.ToArray()) != -1)
            {
                // 指定されたtextがnull、多行文字、または正しくない形式
                throw new ArgumentException(SR.GetString("SL.PropertyMetaData.InvalidValue"));
            }
        }

        /// <summary>
        /// 指定した値をアイテムの値として適切な値に変換します。
        /// ここでは\0を消しています。
        /// </summary>
        internal override string NormalizeValue(string value)
        {
            // Null normally cannot reach here, because validation throws for null before
            // normalization runs.
            if (value == null)
            {
                return null;
            }

            // Removes every embedded "\0"; for example "a\0b" is stored as "ab".
            return value.Replace("\0", string.Empty);
        }
    }
}
