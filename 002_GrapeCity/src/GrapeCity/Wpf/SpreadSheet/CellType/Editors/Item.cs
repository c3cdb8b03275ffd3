/*
 * Base class for editor items that hold one typed value and a flag recording whether a value was
 * ever stored. Each subclass supplies the comparison and may override validation and
 * normalization. The constructor and the Value setter both run them in the same order: validate,
 * normalize, store. The equality operators, Equals and IEquatable all go through CompareItems, so
 * two items are equal when neither holds a value or when the subclass comparison returns 0.
 * PropertyChanged is raised for "Value" only when an assignment changes the compared value, and
 * ContentProperty lets XAML give the value as element content.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Markup;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// アイテムを表します。
    /// </summary>
    [ContentProperty("Value")]
    public abstract class Item<T> : IEquatable<Item<T>>, INotifyPropertyChanged
    {
        #region Fields (3)

        /// <summary>
        /// Holds default(T) until a value is stored; CompareItems and the Value setter still
        /// compare against it.
        /// </summary>
        private T _value;
        /// <summary>
        /// False after the parameterless constructor and true once the value constructor or a
        /// changing assignment has stored a value; it never goes back to false.
        /// </summary>
        private bool _hasValue;
        /// <summary>
        /// Backs the explicitly implemented PropertyChanged event.
        /// </summary>
        private PropertyChangedEventHandler _propertyChangedEventHandler;

        #endregion Fields

        #region Constructors (2)

        /// <summary>
        /// 初期化値が未定義の<see cref="Item&lt;T&gt;"/>クラスのインスタンスを作成します。
        /// </summary>
        protected Item() : base()
        {
        }

        /// <summary>
        /// 指定された値で<see cref="Item&lt;T&gt;"/>クラスのインスタンスを作成します。
        /// </summary>
        protected Item(T value)
        {
            // These virtual calls run subclass overrides before the subclass constructor body, so
            // overrides must not depend on subclass instance state. Validation sees the raw value,
            // before normalization.
            ValidateValue(value);
            value = NormalizeValue(value);

            _value = value;
            _hasValue = true;
        }

        #endregion Constructors

        #region Protected Methods (1)

        /// <summary>
        /// このインスタンスの値を比較します。
        /// </summary>
        /// <param name="first">比較する値</param>
        /// <param name="second">比較する値</param>
        /// <returns>
        /// <paramref name="first"/>が<paramref name="second"/>より小さい場合には-1、
        /// <paramref name="first"/>が<paramref name="second"/>と等しい場合には0、
        /// <paramref name="first"/>が<paramref name="second"/>より大きい場合には1が返されます。
        /// </returns>
        protected abstract int CompareValue(T first, T second);

        #endregion Protected Methods

        #region Public Properties (1)

        /// <summary>
        /// 現在の<see cref="Item&lt;T&gt;"/>の値を取得または設定します。
        /// </summary>
        /// <value>
        /// このインスタンスの値を取得します。
        /// </value>
        public T Value
        {
            get
            {
                return _value;
            }
            set
            {
                // An invalid value throws here and leaves the current value and HasValue
                // unchanged.
                ValidateValue(value);
                value = NormalizeValue(value);

                // Assigning a value that compares equal to the current one stores nothing and
                // raises no notification. This also holds when no value has been stored yet,
                // because the current value is then default(T).
                if (CompareValue(Value, value) != 0)
                {
                    _value = value;
                    _hasValue = true;

                    RaisePropertyChanged();
                }
            }
        }

        #endregion Public Properties

        #region Internal Properties (1)

        /// <summary>
        /// CompareItems uses this to treat two items that both lack a value as equal.
        /// </summary>
        internal bool HasValue
        {
            get { return _hasValue; }
        }

        #endregion Internal Properties 

        #region Internal Methods (3)

        /// <summary>
        /// 指定された値が有効かどうかを検証します。
        /// </summary>
        /// <param name="value"></param>
        internal virtual void ValidateValue(T value)
        {
            // At default state, Item accepts every value.
        }

        /// <summary>
        /// 指定した値をアイテムの値として適切な値に変換します。
        /// </summary>
        internal virtual T NormalizeValue(T value)
        {
            // At default state, The value isn't needed to be converted.
            return value;
        }

        /// <summary>
        /// このインスタンスの値が変更されたタイミングで呼ばれ、<see cref="INotifyPropertyChanged"/>の<see cref="INotifyPropertyChanged.PropertyChanged"/>を発生させます。
        /// </summary>
        internal virtual void RaisePropertyChanged()
        {
            // Invoking the delegate field notifies every subscriber added through the interface
            // event.
            if (_propertyChangedEventHandler != null)
            {
                _propertyChangedEventHandler(this, new PropertyChangedEventArgs("Value"));
            }
        }

        #endregion Internal Methods

        #region Operators (2)

        /// <summary>
        /// <see cref="Item&lt;T&gt;"/>インスタンスの値の等価比較を行います。
        /// </summary>
        /// <param name="left">左辺オペランド</param>
        /// <param name="right">右辺オペランド</param>
        /// <returns>2つのインスタンスの値が等しい場合には<c>true</c>。
        /// 等しくない場合には<c>false</c>。</returns>
        public static bool operator ==(Item<T> left, Item<T> right)
        {
            // Both Object and null are ok.
            bool isLeftNull = Equals(left, null);
            // The static object.Equals is used instead of == so that the null checks do not
            // recurse into this operator.
            bool isRightNull = Equals(right, null);

            if (isLeftNull && isRightNull)
            {
                return true;
            }

            // A null left side with a non-null right side gives false. A non-null left side
            // against a null right side also gives false, because CompareItems returns 1 for a
            // null argument.
            return !isLeftNull && left.CompareItems(right) == 0;
        }

        /// <summary>
        /// <see cref="Item&lt;T&gt;"/>インスタンスの値の等価比較を行います。
        /// </summary>
        /// <param name="left">左辺オペランド</param>
        /// <param name="right">右辺オペランド</param>
        /// <returns>2つのインスタンスの値が等しくない場合には<c>true</c>。
        /// 等しい場合には<c>false</c>。</returns>
        public static bool operator !=(Item<T> left, Item<T> right)
        {
            // Both Object and null are ok.
            bool isLeftNull = Equals(left, null);
            bool isRightNull = Equals(right, null);

            if (isLeftNull && isRightNull)
            {
                return false;
            }

            // Mirrors the == operator: one null side gives true, both null gives false, and
            // otherwise the result is a nonzero CompareItems result.
            return isLeftNull || left.CompareItems(right) != 0;
        }

        #endregion Operators

        #region Internal Methods (1)

        internal int CompareItems(Item<T> item)
        {
            // A null argument ranks below this item, so the result is 1 and the items are never
            // equal.
            if (Equals(item, null))
            {
                return 1;
            }

            // The stored values are ignored only when neither item holds a value; otherwise the
            // subclass comparison decides.
            if (!HasValue && !item.HasValue)
            {
                return 0;
            }

            return CompareValue(Value, item.Value);
        }

        #endregion Internal Methods

        #region Public Methods (2)

        /// <summary>
        /// 現在のインスタンスが<see cref="Item&lt;T&gt;"/>型にキャストまたは格納された値と等しいかどうかを判断します。
        /// </summary>
        /// <param name="obj">現在のインスタンスと比較する <see cref="Object"/>。</param>
        /// <returns>
        /// 指定した値と現在のインスタンスが等しい場合は true。それ以外の場合は false。
        /// </returns>
        public override bool Equals(object obj)
        {
            // An argument that is not an Item<T> casts to null, gives 1 and so returns false.
            return CompareItems(obj as Item<T>) == 0;
        }

        /// <summary>
        /// 既定のハッシュ関数として機能します。
        /// </summary>
        /// <returns>
        /// 現在のインスタンスのハッシュ コード。
        /// </returns>
        public override int GetHashCode()
        {
            // An item that holds a value hashes by that value; one that does not falls back to the
            // object's default hash.
            if (HasValue)
            {
                return Value.GetHashCode();
            }
            else
            {
                return base.GetHashCode();
            }
        }

        #endregion Public Methods

        #region Explicit Interface Members (2)

        /// <summary>
        /// Explicit implementation, so subscribers attach through the INotifyPropertyChanged
        /// interface, as WPF binding does.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add
            {
                _propertyChangedEventHandler += value;
            }
            remove
            {
                _propertyChangedEventHandler -= value;
            }
        }

        /// <summary>
        /// Same rule as Equals(object), without the type test.
        /// </summary>
        bool IEquatable<Item<T>>.Equals(Item<T> that)
        {
            return CompareItems(that) == 0;
        }

        #endregion Explicit Interface Members
    }
}
