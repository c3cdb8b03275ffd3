/*
 * Presents a control's items through an ICollectionView. That view is either a ListCollectionView
 * over the items added here, or the default view of an ItemsSource. Reads (Count, the indexer,
 * IndexOf, enumeration) go through the view, so they see its sorting. Writes go to the underlying
 * list, and a view index is turned into a list position by looking up the item shown there. The
 * view's CollectionChanged is passed on as this collection's own event. RefreshSource swaps the
 * view, and RefreshSorts rewrites its sort descriptions.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// The items of an AdvTabularControl or AdvTreeNode: either items added directly, or a view over the
    /// ItemsSource. Sorting is done through the view.
    /// </summary>
    public class ItemsCollection : IList, INotifyCollectionChanged
    {
        /// <summary>
        /// Holds the items added directly; it is the underlying list whenever _source is null.
        /// </summary>
        private readonly ObservableCollection<object> _internalItems = new ObservableCollection<object>();
        /// <summary>
        /// The ItemsSource; null means the internal items are used, and it decides which list every
        /// write goes to.
        /// </summary>
        private IEnumerable _source;
        /// <summary>
        /// The view that all reads go through; AttachView keeps this collection subscribed to its
        /// changes.
        /// </summary>
        private ICollectionView _view;
        /// <summary>
        /// Set only around a write while there is no ItemsSource, so handlers of the forwarded
        /// event can tell that change came through this collection.
        /// </summary>
        private bool _isInternalUpdate;
        private NotifyCollectionChangedEventHandler _collectionChanged;

        /// <param name="owner">The control the items belong to; the collection needs nothing of it.</param>
        public ItemsCollection(object owner)
        {
            // Starts with an empty view over the internal items, so reads work before any
            // ItemsSource is given.
            AttachView(new ListCollectionView(_internalItems));
        }

        event NotifyCollectionChangedEventHandler INotifyCollectionChanged.CollectionChanged
        {
            add { _collectionChanged += value; }
            remove { _collectionChanged -= value; }
        }

        /// <summary>
        /// True while a change made through this collection (not through the ItemsSource) is reported.
        /// </summary>
        public bool IsInternalUpdate
        {
            get { return _isInternalUpdate; }
        }

        /// <summary>
        /// True when the items can be added and removed here: there is no ItemsSource, or the source is
        /// a list that can grow and shrink.
        /// </summary>
        public bool ControlsSourceCollection
        {
            get
            {
                // No ItemsSource means the internal ObservableCollection, which can always grow
                // and shrink.
                if (_source == null)
                    return true;
                IList list = _source as IList;
                // A List<T> source gives true; an array is an IList but has a fixed size, and a
                // plain IEnumerable is no IList, so both give false.
                return list != null && !list.IsReadOnly && !list.IsFixedSize;
            }
        }

        /// <summary>
        /// Whether the items can be sorted.
        /// </summary>
        public bool CanSort
        {
            get { return _view != null && _view.CanSort; }
        }

        public bool HasItems
        {
            get { return Count > 0; }
        }

        public int Count
        {
            get
            {
                CollectionView collectionView = _view as CollectionView;
                if (collectionView != null)
                    return collectionView.Count;
                // A view that is not a CollectionView has no Count, so it is enumerated, which
                // costs one pass over the items.
                return _view != null ? _view.Cast<object>().Count() : 0;
            }
        }

        public object this[int index]
        {
            get
            {
                CollectionView collectionView = _view as CollectionView;
                if (collectionView != null)
                    return collectionView.GetItemAt(index);
                return _view.Cast<object>().ElementAt(index);
            }
            set
            {
                IList list = WritableList();
                // Reset in finally so a throwing write cannot leave the flag set for later source
                // changes.
                _isInternalUpdate = _source == null;
                try
                {
                    // The view index is mapped to a list position. For example, a view sorted
                    // descending shows [C, B, A] over the list [A, B, C], so index 0 writes
                    // list[2].
                    list[ListIndex(index)] = value;
                }
                finally
                {
                    _isInternalUpdate = false;
                }
            }
        }

        public int IndexOf(object item)
        {
            CollectionView collectionView = _view as CollectionView;
            if (collectionView != null)
                return collectionView.IndexOf(item);
            int index = 0;
            foreach (object o in _view)
            {
                // Equals is the static object.Equals, so null items compare without throwing.
                if (Equals(o, item))
                    return index;
                index++;
            }
            return -1;
        }

        public bool Contains(object item)
        {
            return IndexOf(item) >= 0;
        }

        /// <summary>
        /// Whether the underlying list (ItemsSource, or the items added here) holds item, whatever
        /// the view shows.
        /// </summary>
        public bool UnderlyingCollectionContains(object item)
        {
            // Unlike Contains, this also finds items the view filters out.
            IEnumerable source = _source ?? _internalItems;
            IList list = source as IList;
            if (list != null)
                return list.Contains(item);
            foreach (object o in source)
            {
                if (Equals(o, item))
                    return true;
            }
            return false;
        }

        public int Add(object item)
        {
            IList list = WritableList();
            _isInternalUpdate = _source == null;
            try
            {
                list.Add(item);
            }
            finally
            {
                _isInternalUpdate = false;
            }
            // Returns the item's position in the view, which under sorting need not be the end; it
            // is -1 when the view filters the item out.
            return IndexOf(item);
        }

        public void Insert(int index, object item)
        {
            IList list = WritableList();
            _isInternalUpdate = _source == null;
            try
            {
                // An index at or past the view's end appends to the list. Otherwise the item goes
                // before the list position of the item shown at that view index. With the view [C,
                // B, A] over [A, B, C], Insert(1, X) looks up B at list index 1 and gives [A, X,
                // B, C].
                list.Insert(index >= Count ? list.Count : ListIndex(index), item);
            }
            finally
            {
                _isInternalUpdate = false;
            }
        }

        public void Remove(object item)
        {
            IList list = WritableList();
            _isInternalUpdate = _source == null;
            try
            {
                // IList.Remove takes the first equal item in the underlying list.
                list.Remove(item);
            }
            finally
            {
                _isInternalUpdate = false;
            }
        }

        public void RemoveAt(int index)
        {
            // Removes by item, so with duplicate items the first equal one in the underlying list
            // goes, which may not be the one shown at index.
            Remove(this[index]);
        }

        public void Clear()
        {
            IList list = WritableList();
            _isInternalUpdate = _source == null;
            try
            {
                list.Clear();
            }
            finally
            {
                _isInternalUpdate = false;
            }
        }

        /// <summary>
        /// Shows newSource's items instead (or the items added here when newSource is null) and reports
        /// a reset.
        /// </summary>
        public void RefreshSource(IEnumerable newSource)
        {
            // Switching from directly added items to an ItemsSource needs the internal items
            // emptied first; the internal items are kept when the source is set back to null.
            if (newSource != null && _internalItems.Count > 0)
                throw new InvalidOperationException("Items must be empty before using ItemsSource.");
            _source = newSource;
            // GetDefaultView returns the view shared by everyone bound to the same source, so
            // sorting applied here shows there too.
            ICollectionView view = newSource != null ? CollectionViewSource.GetDefaultView(newSource) : new ListCollectionView(_internalItems);
            AttachView(view);
            // Attaching a new view raises no change of its own, so a reset is reported to make
            // listeners reload every item.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Sorts the view by sorts (in priority order); null clears the sorting.
        /// </summary>
        public void RefreshSorts(SortDescriptionCollection sorts)
        {
            if (!CanSort)
                return;
            // DeferRefresh makes the view re-sort once when disposed, not after each clear and
            // add.
            using (_view.DeferRefresh())
            {
                _view.SortDescriptions.Clear();
                if (sorts != null)
                {
                    foreach (SortDescription sort in sorts)
                        _view.SortDescriptions.Add(sort);
                }
            }
        }

        public IEnumerator GetEnumerator()
        {
            return _view.GetEnumerator();
        }

        public void CopyTo(Array array, int index)
        {
            // Copies in view order, starting at index in array.
            foreach (object item in this)
                array.SetValue(item, index++);
        }

        bool IList.IsFixedSize
        {
            get { return !ControlsSourceCollection; }
        }

        bool IList.IsReadOnly
        {
            get { return !ControlsSourceCollection; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        void IList.Remove(object value)
        {
            Remove(value);
        }

        private IList WritableList()
        {
            // Writes through an ItemsSource that is not a growable IList throw here, before any
            // flag is set.
            if (!ControlsSourceCollection)
                throw new InvalidOperationException("The items come from an ItemsSource that cannot be changed.");
            return (IList)(_source ?? _internalItems);
        }

        /// <summary>
        /// Position in the underlying list of the item shown at view index.
        /// </summary>
        private int ListIndex(int viewIndex)
        {
            IList list = (IList)(_source ?? _internalItems);
            // The first equal item in the list is taken, so with duplicate items the position can
            // belong to another copy.
            return list.IndexOf(this[viewIndex]);
        }

        private void AttachView(ICollectionView view)
        {
            // Unsubscribes from the old view so it stops forwarding changes once it is replaced.
            if (_view != null)
                _view.CollectionChanged -= View_CollectionChanged;
            _view = view;
            if (_view != null)
                _view.CollectionChanged += View_CollectionChanged;
        }

        private void View_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnCollectionChanged(e);
        }

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Copied to a local so an unsubscribe between the check and the call cannot leave a
            // null handler to invoke.
            NotifyCollectionChangedEventHandler handler = _collectionChanged;
            if (handler != null)
                handler(this, e);
        }
    }
}
