using System.Collections;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Helpers for non-generic sequences.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Number of elements of the sequence (0 for null); uses ICollection.Count when there is one.
        /// </summary>
        public static int Count(this IEnumerable source)
        {
            if (source == null)
                return 0;
            ICollection collection = source as ICollection;
            if (collection != null)
                return collection.Count;
            int count = 0;
            IEnumerator enumerator = source.GetEnumerator();
            while (enumerator.MoveNext())
                count++;
            return count;
        }

        /// <summary>
        /// True when the sequence has at least one element; false for null.
        /// </summary>
        public static bool HasItems(this IEnumerable source)
        {
            if (source == null)
                return false;
            ICollection collection = source as ICollection;
            if (collection != null)
                return collection.Count > 0;
            return source.GetEnumerator().MoveNext();
        }
    }
}
