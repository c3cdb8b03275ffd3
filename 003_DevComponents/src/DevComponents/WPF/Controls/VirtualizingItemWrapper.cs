using System.ComponentModel;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Stands in a VirtualizingCollection for an item still being loaded; reports Item and IsLoading
    /// once the item arrives.
    /// </summary>
    public class VirtualizingItemWrapper : INotifyPropertyChanged
    {
        private object _item;
        private bool _isLoading = true;

        public VirtualizingItemWrapper(int index)
        {
            Index = index;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Position of the item in the collection.
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// The loaded item; null while loading.
        /// </summary>
        public object Item
        {
            get { return _item; }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
        }

        /// <summary>
        /// Stores the loaded item and reports Item, then IsLoading.
        /// </summary>
        internal void SetItem(object item)
        {
            _item = item;
            _isLoading = false;
            OnPropertyChanged("Item");
            OnPropertyChanged("IsLoading");
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
