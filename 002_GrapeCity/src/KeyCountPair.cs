/*
 * An immutable key and count pair with value equality. Equals and GetHashCode compare both members
 * through EqualityComparer.Default, so pairs with equal key and count act as the same dictionary
 * key. Debugger attributes hide the fields and skip over the members while stepping.
 */
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class KeyCountPair<TKey, TCount>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TKey key;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TCount _count;

    public TKey Key { get { return key; } }
    public TCount Count { get { return _count; } }

    [DebuggerHidden]
    public KeyCountPair(TKey key, TCount count)
    {
        this.key = key;
        this._count = count;
    }

    [DebuggerHidden]
    public override bool Equals(object value)
    {
        KeyCountPair<TKey, TCount> entry = value as KeyCountPair<TKey, TCount>;
        // Reference-equal pairs match at once; otherwise a null or a value of another type fails.
        return this == entry ||
            (entry != null &&
            EqualityComparer<TKey>.Default.Equals(key, entry.key) &&
            EqualityComparer<TCount>.Default.Equals(_count, entry._count));
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Mixes both member hashes by multiply-add in unchecked arithmetic, so overflow wraps
        // instead of throwing.
        return unchecked((373731454 * -1521134295 + EqualityComparer<TKey>.Default.GetHashCode(key)) * -1521134295 + EqualityComparer<TCount>.Default.GetHashCode(_count));
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // Null members print as empty; e.g. key "a" and count 3 give "{ Key = a, Count = 3 }".
        return string.Format(null, "{{ Key = {0}, Count = {1} }}", key == null ? (object)null : (object)key.ToString(), _count == null ? (object)null : (object)_count.ToString());
    }
}
