// Stands in for the spreadsheet engine, which cannot be had: only what the parts call.
using System;
using System.Collections.Generic;

namespace GrapeCity.Spreadsheet
{
    /// <summary>
    /// An array whose elements come in runs (intervals) sharing one value: a run is stored once,
    /// and reading any index of it gives the run's value.
    /// </summary>
    public partial class IntervalArray<T>
    {
        private readonly List<int> _starts = new List<int>();
        private readonly List<int> _ends = new List<int>();
        private readonly List<T> _values = new List<T>();

        /// <summary>One past the last index covered.</summary>
        public int ElementCount
        {
            get { return _ends.Count == 0 ? 0 : _ends[_ends.Count - 1] + 1; }
        }

        public int GetIntervalCount()
        {
            return _values.Count;
        }

        /// <summary>The value of the index-th interval.</summary>
        public T GetValueFromQuickAccessKey(int intervalIndex)
        {
            return _values[intervalIndex];
        }

        /// <summary>Gives indexes start .. start + length - 1 the value, replacing what covered them.</summary>
        public void Fill(int start, int length, T value)
        {
            if (length <= 0)
            {
                return;
            }
            int end = start + length - 1;
            for (int i = _values.Count - 1; i >= 0; i--)
            {
                if (_ends[i] < start || _starts[i] > end)
                {
                    continue;
                }
                // Keep the parts of an overlapped interval outside the new one.
                int oldStart = _starts[i], oldEnd = _ends[i];
                T oldValue = _values[i];
                _starts.RemoveAt(i);
                _ends.RemoveAt(i);
                _values.RemoveAt(i);
                if (oldEnd > end)
                {
                    Insert(end + 1, oldEnd, oldValue);
                }
                if (oldStart < start)
                {
                    Insert(oldStart, start - 1, oldValue);
                }
            }
            Insert(start, end, value);
        }

        private void Insert(int start, int end, T value)
        {
            int at = _starts.BinarySearch(start);
            at = at < 0 ? ~at : at;
            _starts.Insert(at, start);
            _ends.Insert(at, end);
            _values.Insert(at, value);
        }

        private int Find(int index)
        {
            int low = 0, high = _starts.Count - 1;
            while (low <= high)
            {
                int middle = (low + high) >> 1;
                if (_starts[middle] > index)
                {
                    high = middle - 1;
                }
                else if (_ends[middle] < index)
                {
                    low = middle + 1;
                }
                else
                {
                    return middle;
                }
            }
            return -1;
        }

        /// <summary>
        /// The number of the interval covering the index; when none does, the complement (~) of
        /// the number of the first interval after it.
        /// </summary>
        protected int GetQuickAccessKey(int index)
        {
            int i = Find(index);
            if (i >= 0)
            {
                return i;
            }
            int at = _starts.BinarySearch(index);
            return ~(at < 0 ? ~at : at);
        }

        /// <summary>Copies the values of indexes index .. index + count - 1 into the array from arrayIndex (default where no interval covers).</summary>
        public void CopyTo(T[] array, int arrayIndex, int index, int count)
        {
            for (int i = 0; i < count; i++)
            {
                T value;
                TryGet(index + i, out value);
                array[arrayIndex + i] = value;
            }
        }

        public bool TryGet(int index, out T value)
        {
            int i = Find(index);
            value = i < 0 ? default(T) : _values[i];
            return i >= 0;
        }

        public T this[int index]
        {
            get
            {
                if (!TryGet(index, out T value))
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }
                return value;
            }
        }
    }
}
