using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// A read-only list whose items are fetched on demand in the background. Until an item is fetched
    /// the list hands out a VirtualizingItemWrapper that reports the item when it arrives. The count is
    /// fetched first; IsInitializing is true until it is known. Rows give items back with ReleaseItem
    /// when they no longer show them.
    /// </summary>
    public abstract class VirtualizingCollection : IList, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly Dispatcher _dispatcher;
        private readonly Dictionary<int, VirtualizingItemWrapper> _wrappers = new Dictionary<int, VirtualizingItemWrapper>();
        private int _count;
        private bool _isInitializing = true;

        protected VirtualizingCollection()
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
            Task.Run(() => FetchCount()).ContinueWith(t =>
            {
                if (t.Status == TaskStatus.RanToCompletion)
                    _dispatcher.BeginInvoke(new Action<int>(OnCountFetched), t.Result);
            });
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// True until the number of items is known.
        /// </summary>
        public bool IsInitializing
        {
            get { return _isInitializing; }
        }

        /// <summary>
        /// Returns the number of items; runs on a background thread.
        /// </summary>
        protected abstract int FetchCount();

        /// <summary>
        /// Returns the item at index; runs on a background thread.
        /// </summary>
        protected abstract object FetchItem(int index);

        public int Count
        {
            get { return _count; }
        }

        /// <summary>
        /// The wrapper of the item at index; its fetch starts on first request.
        /// </summary>
        public object this[int index]
        {
            get
            {
                if (index < 0 || index >= _count)
                    throw new ArgumentOutOfRangeException("index");
                VirtualizingItemWrapper wrapper;
                if (!_wrappers.TryGetValue(index, out wrapper))
                {
                    wrapper = new VirtualizingItemWrapper(index);
                    _wrappers[index] = wrapper;
                    Task.Run(() => FetchItem(index)).ContinueWith(t =>
                    {
                        if (t.Status == TaskStatus.RanToCompletion)
                            _dispatcher.BeginInvoke(new Action(() => wrapper.SetItem(t.Result)));
                    });
                }
                return wrapper;
            }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Forgets a fetched item (or its wrapper), so it is fetched again when next requested.
        /// </summary>
        public void ReleaseItem(object item)
        {
            if (item == null)
                return;
            int found = -1;
            foreach (KeyValuePair<int, VirtualizingItemWrapper> pair in _wrappers)
            {
                if (pair.Value == item || (!pair.Value.IsLoading && Equals(pair.Value.Item, item)))
                {
                    found = pair.Key;
                    break;
                }
            }
            if (found >= 0)
                _wrappers.Remove(found);
        }

        public int IndexOf(object value)
        {
            VirtualizingItemWrapper wrapper = value as VirtualizingItemWrapper;
            if (wrapper != null)
                return _wrappers.ContainsKey(wrapper.Index) && _wrappers[wrapper.Index] == wrapper ? wrapper.Index : -1;
            foreach (VirtualizingItemWrapper w in _wrappers.Values)
            {
                if (!w.IsLoading && Equals(w.Item, value))
                    return w.Index;
            }
            return -1;
        }

        public bool Contains(object value)
        {
            return IndexOf(value) >= 0;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < _count; i++)
                yield return this[i];
        }

        public void CopyTo(Array array, int index)
        {
            for (int i = 0; i < _count; i++)
                array.SetValue(this[i], index + i);
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool IsFixedSize
        {
            get { return true; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { return this; }
        }

        public int Add(object value)
        {
            throw new NotSupportedException();
        }

        public void Clear()
        {
            throw new NotSupportedException();
        }

        public void Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        public void Remove(object value)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        private void OnCountFetched(int count)
        {
            _count = count;
            _wrappers.Clear();
            _isInitializing = false;
            OnPropertyChanged("Count");
            OnPropertyChanged("IsInitializing");
            NotifyCollectionChangedEventHandler handler = CollectionChanged;
            if (handler != null)
                handler(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
