// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System.Collections.Generic;

namespace GrapeCity.Spreadsheet
{
    /// <summary>An array indexed over a large range of which few entries are set; unset entries read as default.</summary>
    public partial class SparseArray<T>
    {
        private readonly Dictionary<int, T> _items = new Dictionary<int, T>();

        public T this[int index]
        {
            get { return _items.TryGetValue(index, out T value) ? value : default(T); }
            set
            {
                if (EqualityComparer<T>.Default.Equals(value, default(T)))
                {
                    _items.Remove(index);
                }
                else
                {
                    _items[index] = value;
                }
            }
        }
    }
}
