using System.Collections.Generic;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Dictionary helpers.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// The first key whose value equals value; the key type's default when there is none.
        /// </summary>
        public static TKey KeyFromValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TValue value)
        {
            EqualityComparer<TValue> comparer = EqualityComparer<TValue>.Default;
            foreach (KeyValuePair<TKey, TValue> pair in dictionary)
            {
                if (comparer.Equals(pair.Value, value))
                    return pair.Key;
            }
            return default(TKey);
        }
    }
}
