using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

#region command binding

/// <summary>
/// This class is an ICommand implementation for binding and handling the
/// commands defined by an MVVM ViewModel (MVC Controller).
/// </summary>
internal class RoutedCommandAdapter : ICommand
{
    RoutedCommand _rcmd;
    object _parameter = null;

    public event EventHandler CanExecuteChanged
    {
        add => _rcmd.CanExecuteChanged += value;
        remove => _rcmd.CanExecuteChanged -= value;
    }

    public RoutedCommandAdapter(RoutedCommand rcmd, object parameter = null)
    {
        _rcmd = rcmd;
        _parameter = parameter;
    }

    public bool CanExecute(object parameter)
    {
        // A fixed parameter overrides the caller's, unless the caller passes an ICheckable; then
        // the fixed value is written into its Tag and the checkable itself is forwarded, so the
        // handler can read both.
        if (_parameter != null)
        {
            if (parameter is ICheckable checkable)
            {
                checkable.Tag = _parameter;
            }
            else
            {
                parameter = _parameter;
            }
        }
        // A null target routes from the element that has keyboard focus.
        return _rcmd.CanExecute(parameter, null);
    }

    public void Execute(object parameter)
    {
        if (_parameter != null)
        {
            if (parameter is ICheckable checkable)
            {
                checkable.Tag = _parameter;
            }
            else
            {
                parameter = _parameter;
            }
        }
        _rcmd.Execute(parameter, null);
    }
}
#endregion

#region Basic Model View

/// <summary>
/// Base class for the ViewModel items of the application.
/// It provides support for property change notifications 
/// and for the parent/child relationship in the item tree.
/// </summary>
internal class ModelItem : INotifyPropertyChanged
{
    ModelItem _parent;
    ModelItemCollection _children;
    ModelTreeManager _model;
    System.Windows.FrameworkElement _view;

    /// <summary>
    /// Raised when a property on this object has a new value.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    internal AppServices Context
    {
        get
        {
            if (_model != null)
            {
                return _model.Context;
            }
            return null;
        }
    }

    public bool IsAttached => _model != null;

    public ModelItem Parent => _parent;

    public ModelItemCollection Children
    {
        get
        {
            if (_children == null)
            {
                _children = new ModelItemCollection(this);
            }
            return _children;
        }
    }

    public System.Windows.FrameworkElement View
    {
        get { return _view; }
        set { _view = value; }
    }

    /// <summary>
    /// Descendants excluding self.
    /// </summary>
    public IEnumerable<ModelItem> Descendants
    {
        get
        {
            foreach (var child in this.Children)
            {
                yield return child;
                // Recursive iteration; depth of nesting equals depth of the tree, so very deep
                // trees cost one nested enumerator per level.
                foreach (var t in child.Descendants)
                {
                    yield return t;
                }
            }
        }
    }

    /// <summary>
    /// Descendants including self.
    /// </summary>
    public IEnumerable<ModelItem> DescendantsAndSelf
    {
        get
        {
            yield return this;
            foreach (var child in this.Children)
            {
                foreach (var t in child.DescendantsAndSelf)
                {
                    yield return t;
                }
            }
        }
    }

    /// <summary>
    /// Checks to see if this element is this ModelItem's ancestor.
    /// </summary>
    /// <param name="element">the element to be checked</param>
    /// <returns>Whether or not this element is this ModelItem's ancestor</returns>
    public bool HasAncestor(ModelItem element)
    {
        // Starts from Parent, so an item is never its own ancestor.
        ModelItem currentElement = Parent;
        while (currentElement != null)
        {
            if (currentElement == element)
                return true;
            currentElement = currentElement.Parent;
        }
        return false;
    }

    public void SetParent(ModelItem value)
    {
        _parent = value;
    }

    /// <summary>
    /// Notify ViewModel that it is linked with a tree manager
    /// </summary>
    internal void SetManager(ModelTreeManager value)
    {
        // Moving an item between managers detaches from the old one before attaching to the new
        // one; setting the same manager twice raises nothing.
        if (_model != value)
        {
            if (_model != null)
            {
                OnDetached();
            }

            _model = value;
            if (_model != null)
            {
                OnAttached();
            }
        }
    }

    #region Virtual methods to overwrite
    /// <summary>
    /// Model Item is linked to this ViewModel - overwite this to do additional tracability work
    /// </summary>
    protected virtual void OnAttached() { }

    /// <summary>
    /// Model Item is unlinked to this ViewModel - overwite this to do additional tracability work
    /// </summary>
    protected virtual void OnDetached() { }
    #endregion

    /// <summary>
    /// Notify the tree manager that the child got this item as its new parent.
    /// </summary>
    /// <param name="child">child item</param>
    public void NotifyChildAdded(ModelItem child)
    {
        // Items not yet attached to a manager do not propagate; the child subtree is registered
        // later when this item's own subtree is added.
        if (_model != null)
        {
            _model.AddSubtree(child);
        }
    }

    /// <summary>
    /// Notify the tree manager that the child lost this item as its parent.
    /// </summary>
    /// <param name="child">child item</param>
    public void NotifyChildRemoved(ModelItem child)
    {
        if (_model != null)
        {
            _model.RemoveSubtree(child);
        }
    }

    /// <summary>
    /// Raises the PropertyChanged event for the given property.
    /// </summary>
    /// <param name="propertyName">The name of the property that changed.</param>
    internal virtual void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Returns the first parent in the ancestors that matches the TActualType generic argument.
    /// </summary>
    /// <typeparam name="TActualType">Specifies the type to query for</typeparam>
    /// <returns>Returns the first parent in the ancestors that matches the generic argument,
    /// otherwise null is returned.</returns>
    public TActualType GetAncestor<TActualType>() where TActualType : class
    {
        // Walks from the nearest parent upward and returns the closest match, never this item
        // itself.
        for (var ancestor = Parent; ancestor != null; ancestor = ancestor.Parent)
        {
            if (ancestor is TActualType viewModelAncestor)
                return viewModelAncestor;
        }
        return null;
    }
}

internal class ModelTreeManager
{
    AppServices _rootModel;
    ModelItem _viewModelItem;
    EventHandler<ModelItemEventArgs> _modelLinked;
    EventHandler<ModelItemEventArgs> _modelUnlinked;

    public event EventHandler<ModelItemEventArgs> ItemAdded
    {
        add => _modelLinked += value;
        remove => _modelLinked -= value;
    }

    public event EventHandler<ModelItemEventArgs> ItemRemoved
    {
        add => _modelUnlinked += value;
        remove => _modelUnlinked -= value;
    }

    public AppServices Context => _rootModel;

    /// <summary>
    /// Get the Items
    /// </summary>
    public IEnumerable<ModelItem> Items => _viewItemModelLookup.Keys;

    /// <summary>
    /// Root of the ViewModel Item accosiated with this ModelTreeManager
    /// </summary>
    public ModelItem Root
    {
        get => _viewModelItem;
        set
        {
            // Assigning the same root again is a no-op, so no remove/add events are raised for it.
            if (_viewModelItem != value)
            {
                // Only a parentless item can be a root; otherwise its subtree would be tracked
                // while its parent is not.
                if (value != null && value.Parent != null)
                {
                    throw new ArgumentException("The viewModel's parent should be null!");
                }
                // The old tree is fully unregistered before the new one is added, so the lookup is
                // empty and AddSubtree keeps the new value as root.
                if (_viewModelItem != null)
                {
                    RemoveSubtree(_viewModelItem);
                }
                if (value != null)
                {
                    AddSubtree(value);
                }
            }
        }
    }

    Dictionary<ModelItem, object> _viewItemModelLookup = new Dictionary<ModelItem, object>();

    public ModelTreeManager(AppServices rootModel)
    {
        this._rootModel = rootModel;
    }

    /// <summary>
    /// Registers the view item and all its descendants with this manager
    /// so their trace back association will be retained.
    /// </summary>
    /// <param name="viewItem">the view item that has been added</param>
    public void AddSubtree(ModelItem viewItem)
    {
        // The first subtree added to an empty manager becomes Root, so nodes added before Root is
        // assigned establish the root implicitly.
        if (_viewItemModelLookup.Count == 0)
        {
            _viewModelItem = viewItem;
        }

        // A leaf is registered directly without allocating the queue; note that reading Children
        // creates an empty collection on every leaf.
        if (viewItem.Children.Count == 0)
        {
            _markItemAsAssociated(viewItem);
            return;
        }
        var queue = new LinkedList<ModelItem>();

        queue.AddLast(viewItem);
        // Breadth-first walk: each item's children are queued before it is registered, so a parent
        // is always marked before its children and ItemAdded fires top-down, level by level.
        while (queue.Count > 0)
        {
            var firstViewItem = queue.First.Value;
            if (firstViewItem.Children.Count > 0)
            {
                foreach(var child in firstViewItem.Children)
                {
                    queue.AddLast(child);
                }
            }
            _markItemAsAssociated(firstViewItem);
            queue.RemoveFirst();
        }
    }

    /// <summary>
    /// Unregisters the view item and all its descendants from this manager
    /// so that their trace back associationship will be cleared.
    /// </summary>
    /// <param name="viewItem">the view item that is being removed</param>
    public void RemoveSubtree(ModelItem viewItem)
    {
        // Removing the current root leaves the manager without a Root; removing any other subtree
        // keeps it.
        if (_viewModelItem == viewItem)
        {
            _viewModelItem = null;
        }

        if (viewItem.Children.Count == 0)
        {
            _markItemAsUnassociated(viewItem);
            return;
        }
        var queue = new LinkedList<ModelItem>();

        queue.AddLast(viewItem);
        while (queue.Count > 0)
        {
            var firstViewItem = queue.First.Value;
            if (firstViewItem.Children.Count > 0)
            {
                foreach (var child in firstViewItem.Children)
                {
                    queue.AddLast(child);
                }
            }
            _markItemAsUnassociated(firstViewItem);
            queue.RemoveFirst();
        }
    }

    void _markItemAsAssociated(ModelItem viewItem)
    {
        // Dictionary.Add throws if the item is already registered, so adding a subtree that
        // overlaps one already tracked fails partway, leaving earlier items registered.
        _viewItemModelLookup.Add(viewItem, null);
        viewItem.SetManager(this);

        if (_modelLinked != null)
        {
            _modelLinked(this, new ModelItemEventArgs(viewItem));
        }
    }

    void _markItemAsUnassociated(ModelItem viewItem)
    {
        // The manager is cleared before the item leaves the lookup, so OnDetached runs while the
        // item is still listed in Items.
        viewItem.SetManager(null);
        _viewItemModelLookup.Remove(viewItem);

        if (_modelUnlinked != null)
        {
            _modelUnlinked(this, new ModelItemEventArgs(viewItem));
        }
    }
}

internal sealed class ModelItemEventArgs : EventArgs
{
    ModelItem _element;

    public ModelItem Item => _element;

    public ModelItemEventArgs(ModelItem item)
    {
        _element = item;
    }
}

/// <summary>
/// Simple collection class to represent the children of each ViewModel item
/// object in the MVC View model Tree.
/// </summary>
internal class ModelItemCollection : ObservableCollection<ModelItem>
{
    ModelItem Parent;

    void _checkItem(ModelItem viewModelItem)
    {
        if (viewModelItem == null)
            throw new ArgumentNullException("item");

        // Check if this model item alread has a parent
        //
        if (viewModelItem.Parent != null)
            throw new ArgumentException("The ModelItem has parent!");

        // Check if the item we are inserting is our ancestor.  If so we will
        // create a circular reference.
        //
        if (viewModelItem == Parent || Parent.HasAncestor(viewModelItem))
            throw new ArgumentException("The child is the parent's ancestor!");
    }

    protected void NotifyItemAdded(ModelItem child)
    {
        Parent.NotifyChildAdded(child);
    }

    protected void NotifyItemRemoved(ModelItem child)
    {
        Parent.NotifyChildRemoved(child);
    }

    public ModelItemCollection(ModelItem parent)
    {
        Parent = parent;
    }

    protected override void InsertItem(int index, ModelItem viewModelItem)
    {
        // Parent checks are repeated here, and a circular insertion is rejected as well.
        if (viewModelItem == null)
            throw new ArgumentNullException("The item can not be null!");
        if (viewModelItem.Parent != null)
            throw new ArgumentException("The item is already a child of another ViewModelItem!");
        _checkItem(viewModelItem);

        // The parent is set before the base insert raises CollectionChanged, so handlers see a
        // consistent Parent.
        viewModelItem.SetParent(Parent);
        base.InsertItem(index, viewModelItem);
        // Notification follows the insert so the manager walks the child's subtree after it is in
        // place.
        NotifyItemAdded(viewModelItem);
    }

    protected override void RemoveItem(int index)
    {
        // Capture the item before removal, as the slot no longer holds it afterwards.
        var viewItem = Items[index];
        viewItem.SetParent(null);
        base.RemoveItem(index);
        NotifyItemRemoved(viewItem);
    }

    protected override void SetItem(int index, ModelItem viewModelItem)
    {
        var oldItem = Items[index];

        // Only change parent if this is not the same object in the slot
        //
        if (oldItem != viewModelItem)
        {
            _checkItem(viewModelItem);
            oldItem.SetParent(null);
            viewModelItem.SetParent(Parent);
            base.SetItem(index, viewModelItem);
            // The old item is unregistered before the new one is registered, so removed and added
            // events fire in that order.
            NotifyItemRemoved(oldItem);
            NotifyItemAdded(viewModelItem);
        }
    }

    protected override void ClearItems()
    {
        if (Count > 0)
        {
            // Snapshot the children, since base.ClearItems empties Items before the manager is
            // notified.
            var children = this.ToArray();
            foreach (var child in Items)
            {
                child.SetParent(null);
            }

            // Parents are cleared before the reset notification, and each child is unregistered
            // only after the collection is empty.
            base.ClearItems();

            foreach (var child in children)
            {
                NotifyItemRemoved(child);
            }
        }
    }
}
#endregion
