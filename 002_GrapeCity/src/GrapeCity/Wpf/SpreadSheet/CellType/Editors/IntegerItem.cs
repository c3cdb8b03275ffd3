/*
 * An Item<int> whose value must lie between 0 and 9 inclusive. Values are ordered as integers and
 * convert implicitly to and from int. Range checking runs in the base constructor and the Value
 * setter through the ValidateValue override, so every path that stores a value is checked.
 */
using System;
using System.Text;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// 整数アイテムです。
    /// <see cref="Item{T}"/>クラスを参照してください。
    /// </summary>
    public sealed class IntegerItem : Item<int>
    {
        /// <summary>
        /// <see cref="IntegerItem"/>クラスの新しいインスタンスを作成します。
        /// </summary>
        public IntegerItem()
            : base()
        {
        }

        /// <summary>
        /// 指定された値の<paramref name="value"/>を持つ<see cref="IntegerItem"/>クラスの新しいインスタンスを作成します。
        /// </summary>
        /// <param name="value">アイテムの初期値。</param>
        public IntegerItem(int value)
            : base(value)
        {
        }

        /// <summary>
        /// 指定したインスタンスのこのアイテムの値を現在のインスタンスのこのアイテムの値と比較します。
        /// </summary>
        /// <param name="first">比較する値</param>
        /// <param name="second">比較する値</param>
        /// <returns>整数<paramref name="first"/>が<paramref name="second"/>より小さい場合には-1、
        /// 整数<paramref name="first"/>が<paramref name="second"/>より等しい場合には0、
        /// 整数<paramref name="first"/>が<paramref name="second"/>より大きい場合には1が返されます。</returns>
        protected override int CompareValue(int first, int second)
        {
            // The sign of the result follows integer order, so 3 against 7 gives a negative result
            // and Item<T>.Value treats the values as different.
            return first.CompareTo(second);
        }

        /// <summary>
        /// 指定された値が有効かどうかを検証します。
        /// </summary>
        /// <param name="value"></param>
        internal override void ValidateValue(int value)
        {
            // Both bounds are inclusive: 0 and 9 pass, while -1 and 10 throw before anything is
            // stored.
            if (value < 0 || 9 < value)
            {
                // 0-9の10個の値が指定可能
                throw new ArgumentOutOfRangeException("value", SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", new object[] { "value", value, 0, 9 }));
            }
        }

        #region Operators

        public static implicit operator IntegerItem(int value)
        {
            // Goes through the checking constructor, so an assignment such as IntegerItem item =
            // 12 throws ArgumentOutOfRangeException.
            return new IntegerItem(value);
        }

        public static implicit operator int(IntegerItem value)
        {
            // A null item converts to 0 rather than throwing, so (int)(IntegerItem)null gives 0.
            if (value == null)
            {
                return default(int);
            }

            return value.Value;
        }

        #endregion Operators
    }
}
