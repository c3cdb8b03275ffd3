using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// 汎用オブジェクトアイテムです。
    /// <see cref="Item{T}"/>クラスを参照してください。
    /// </summary>
    /// <remarks>
    /// ここで定義されている比較演算子は等価演算子のみトリビアルにサポートしています。
    /// <see cref="System.IComparable"/>インターフェイスを実装しているクラスのインスタンスの場合には
    /// このクラスは<see cref="System.IComparable"/>の<see cref="System.IComparable.CompareTo"/>メソッドによる比較を行います。
    /// </remarks>
    public sealed class ObjectItem : Item<object>
    {
        /// <summary>
        /// <see cref="ObjectItem"/>クラスの新しいインスタンスを作成します。
        /// </summary>
        public ObjectItem()
        {
        }

        /// <summary>
        /// 指定された値で<see cref="ObjectItem"/>クラスの新しいインスタンスを作成します。
        /// </summary>
        /// <param name="value">
        /// <see cref="ObjectItem"/>の初期値。
        /// </param>
        public ObjectItem(object value)
            : base(value)
        {
        }

        /// <summary>
        /// 指定したインスタンスのこのアイテムの値を現在のインスタンスのこのアイテムの値と比較します。
        /// </summary>
        /// <param name="first">比較する値</param>
        /// <param name="second">比較する値</param>
        /// <returns>
        /// 値<paramref name="first"/>が<paramref name="second"/>より小さい場合には-1、
        /// 値<paramref name="first"/>が<paramref name="second"/>より等しい場合には0、
        /// 値<paramref name="first"/>が<paramref name="second"/>より大きい場合には1が返されます。
        /// </returns>
        protected override int CompareValue(object first, object second)
        {
            // null sorts before any non-null value, and two nulls are equal.
            if (first == null && second == null)
            {
                return 0;
            }
            else if (first == null && second != null)
            {
                return -1;
            }
            else if (first != null && second == null)
            {
                return 1;
            }
            else
            {
                // Values that are Equals compare as 0 even when they are not IComparable.
                if (object.Equals(first, second))
                {
                    return 0;
                }

                var firstComparable = first as IComparable;
                if (firstComparable != null)
                {
                    // Only the first value's IComparable is used, and it must accept the type of
                    // the second value.
                    return firstComparable.CompareTo(second);
                }
                // Unequal values without IComparable cannot be ordered, so the Value setter, ==
                // and Equals all throw here.
                throw new NotSupportedException();
            }
        }
    }
}
