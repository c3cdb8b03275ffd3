/*
 * A WPF control for editing a list of objects. It shows the items in a list box, offers creatable
 * item types in a combo box, and shows the selected item's properties in a property grid through
 * ContentTypeDescriptor. Assigning Collection takes a snapshot of its members and clears the
 * change state. Each property edit keeps the value it had before its first change, per item and
 * property name, so that CancelChanged can put back both the membership and the old values.
 * Creatable types come from AddItemTypes or, by reflection, from the collection's Add methods and
 * subclasses found in loaded assemblies. Grid updates are queued on the dispatcher at
 * ApplicationIdle priority.
 */
using DevComponents.WPF.Controls;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using GrapeCity.Wpf.SpreadSheet.CellType.Views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    [DesignTimeVisibleAttribute(false)]
    public partial class CollectionEditor : UserControl, INotifyPropertyChanged, ICellTypeDesignerDialogControl, ICellTypeValidateSupportControl
    {
        /// <summary>
        /// Set by GetItemType when the collection has an Add(object) overload. While true,
        /// GetAddItemTypes does not scan loaded assemblies for subclasses. Assigning a new
        /// Collection resets it.
        /// </summary>
        private bool addAcceptsObject;

        private Type[] addItemTypes;

        private IList collection;

        private object collectionOwner;

        /// <summary>
        /// Shallow copy of the collection's members, taken when Collection is assigned.
        /// RestoreCollection copies these back when changes are cancelled.
        /// </summary>
        private List<object> originalItems;

        /// <summary>
        /// Outer key is the edited item instance. The inner map goes from property name to the
        /// value before that property was first edited.
        /// </summary>
        private Dictionary<object, Dictionary<string, object>> pendingValueChanges;

        /// <summary>
        /// Property values of the item on display, captured by name when it is shown.
        /// OnPropertyValueChanged reads old values from here.
        /// </summary>
        private Dictionary<string, object> propertyValues;

        /// <summary>
        /// RestoreCollection rebuilds the membership only when the first flag is set, and
        /// re-applies recorded values only when the second is set.
        /// </summary>
        private bool collectionLayoutModify;
        private bool itemValueModify;

        private Type[] filteredItemTypes;

        private CollectionEditorCommands collectionCommands;

        private ContentTypeDescriptor currentDescriptor;

        /// <summary>
        /// InitializeComponent must run first because the next calls use the named controls it
        /// creates.
        /// </summary>
        public CollectionEditor()
        {
            this.InitializeComponent();

            this.InitializeTexts();

            this.AttachedItemListSelectionChangedEvent();
            this.propertyGrid.SelectedObjectChanged += this.OnSelectedObjectChanged;
        }

        private void InitializeTexts()
        {
            this.selectItemLabel.Text = SR.GetString("CollectionEditor_SelectItem");
            this.propertyGridLabel.Text = SR.GetString("CollectionEditor_Properties");
            this.addButton.Content = SR.GetString("CollectionEditor_Add");
        }

        public Type[] AddItemTypes
        {
            get { return this.addItemTypes; }
            // The combo box is refilled only when a collection is already loaded; otherwise the
            // next Collection assignment picks up these types. Types without a public
            // parameterless constructor are dropped when the list is filled.
            set
            {
                if (this.addItemTypes != value)
                {
                    this.addItemTypes = value;
                    if (this.Collection != null)
                    {
                        this.FillAddItemTypes(this.Collection);
                    }
                }
            }
        }

        public IList Collection
        {
            get { return this.collection; }
            set
            {
                // Assigning a new list first clears both flags, both visual lists and the pending
                // changes, so state from the previous collection cannot leak into CancelChanged.
                if (this.collection != value)
                {
                    this.CollectionLayoutModify = false;
                    this.ItemValueModify = false;
                    this.addAcceptsObject = false;

                    this.selectCombo.Items.Clear();
                    this.itemList.Items.Clear();

                    this.PendingValueChanges.Clear();

                    if (value != null && this.IsSupportedCollection(value))
                    {
                        this.collection = value;

                        // The snapshot copies references, not items. Later edits to the live list
                        // leave it unchanged, while property edits to shared items still show
                        // through it.
                        if (this.originalItems == null)
                        {
                            this.originalItems = new List<object>();
                        }
                        else
                        {
                            this.originalItems.Clear();
                        }
                        foreach (var item in this.collection)
                        {
                            this.originalItems.Add(item);
                        }

                        this.FillItemList(this.collection);
                    }
                    // Commands re-query whether they can run, because the item list has changed.
                    EditorCommand.OnCommandCanExecutedChanged();
                }
            }
        }

        public object CollectionOwner
        {
            get { return this.collectionOwner; }
            set
            {
                if (this.collectionOwner != value)
                {
                    this.collectionOwner = value;
                }
            }
        }

        internal virtual List<object> OriginalItems
        {
            get { return this.originalItems; }
        }

        internal virtual Dictionary<object, Dictionary<string, object>> PendingValueChanges
        {
            get
            {
                if (this.pendingValueChanges == null)
                {
                    this.pendingValueChanges = new Dictionary<object, Dictionary<string, object>>();
                }
                return this.pendingValueChanges;
            }
        }

        internal Dictionary<string, object> PropertyValues
        {
            get
            {
                if (this.propertyValues == null)
                {
                    this.propertyValues = new Dictionary<string, object>();
                }
                return this.propertyValues;
            }
        }

        public bool CollectionLayoutModify
        {
            get { return this.collectionLayoutModify; }
            set
            {
                this.collectionLayoutModify = value;

            }
        }
        public bool ItemValueModify
        {
            get { return this.itemValueModify; }
            set
            {
                this.itemValueModify = value;

            }
        }
        /// <summary>
        /// True when either membership or item values have changed.
        /// </summary>
        public bool Modify
        {
            get
            {
                return this.CollectionLayoutModify || this.ItemValueModify;
            }
        }

        public Type[] FilteredItemTypes
        {
            get { return this.filteredItemTypes; }
            set { this.filteredItemTypes = value; }
        }

        public CollectionEditorCommands CollectionCommands
        {
            get
            {
                // Created on first access with this editor as its target. Setting the property
                // raises PropertyChanged so bindings refresh.
                if (this.collectionCommands == null)
                {
                    this.collectionCommands = new CollectionEditorCommands(this);
                }
                return this.collectionCommands;
            }
            set
            {
                this.collectionCommands = value;
                this.OnPropertyChanged("CollectionCommands");
            }
        }

        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// Lock-free add and remove: the handler chain is read, combined or reduced, and swapped in
        /// with CompareExchange. The loop retries if another thread changed the field between the
        /// read and the swap.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
                PropertyChangedEventHandler propertyChangedEventHandler2;
                do
                {
                    propertyChangedEventHandler2 = propertyChangedEventHandler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
                    propertyChangedEventHandler = Interlocked.CompareExchange(ref this.propertyChanged, value2, propertyChangedEventHandler2);
                }
                while (propertyChangedEventHandler != propertyChangedEventHandler2);
            }
            remove
            {
                PropertyChangedEventHandler propertyChangedEventHandler = this.propertyChanged;
                PropertyChangedEventHandler propertyChangedEventHandler2;
                do
                {
                    propertyChangedEventHandler2 = propertyChangedEventHandler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
                    propertyChangedEventHandler = Interlocked.CompareExchange(ref this.propertyChanged, value2, propertyChangedEventHandler2);
                }
                while (propertyChangedEventHandler != propertyChangedEventHandler2);
            }
        }

        private void OnPropertyChanged(string name)
        {
            if (this.propertyChanged != null)
            {
                this.propertyChanged.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Rebuilds the add-type combo box, then adds one entry per non-null item, labelled with
        /// the type name and carrying the instance in Tag. Selecting index 0 raises
        /// SelectionChanged, which shows the first item in the grid.
        /// </summary>
        private void FillItemList(IEnumerable items)
        {
            if (items != null)
            {
                this.FillAddItemTypes(items);

                foreach (var item in items)
                {
                    if (item != null)
                    {
                        var lbitem = new ListBoxItem();
                        lbitem.Content = item.GetType().Name;
                        lbitem.Tag = item;
                        this.itemList.Items.Add(lbitem);
                    }
                }
            }

            if (this.itemList.Items.Count > 0)
            {
                this.itemList.SelectedIndex = 0;
            }
        }

        private void FillAddItemTypes(object collection)
        {
            this.selectCombo.Items.Clear();
            List<Type> list;
            // Explicit AddItemTypes take priority over discovery by reflection. Of them, only
            // types with a public parameterless constructor are kept, for example [Foo(),
            // Bar(int)] yields [Foo].
            if (this.AddItemTypes != null)
            {
                list = new List<Type>();
                for (int i = 0; i < this.AddItemTypes.Length; i++)
                {
                    if (HasDefaultConstructor(this.AddItemTypes[i]))
                    {
                        list.Add(this.AddItemTypes[i]);
                    }
                }
            }
            else
            {
                list = this.GetAddItemTypes(collection);
            }

            foreach (var type in list)
            {
                var cbitem = new ComboBoxItem();
                cbitem.Content = type.Name;
                cbitem.Tag = type;
                this.selectCombo.Items.Add(cbitem);
            }

            if (this.selectCombo.Items.Count > 0)
            {
                this.selectCombo.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Accepts arrays, non-generic IList, or any type that implements the generic
        /// IList&lt;T&gt;.
        /// </summary>
        private bool IsSupportedCollection(object collection)
        {
            if (collection is Array)
            {
                return true;
            }
            else if (collection is IList)
            {
                return true;
            }
            else
            {
                Type type = collection.GetType();
                return type.GetInterfaces().Any(p => p.IsGenericType && p.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IList<>));
            }
        }

        /// <summary>
        /// Example: if the only Add takes a concrete Foo with Foo(), the result is Foo followed by
        /// every public, constructible, unfiltered subclass of Foo in loaded assemblies. The
        /// subclass scan is skipped when Add accepts object.
        /// </summary>
        private List<Type> GetAddItemTypes(object collection)
        {
            List<Type> list = new List<Type>();
            Type type = this.GetItemType(collection);

            if (type != null)
            {
                if (!type.IsAbstract && !type.IsArray && HasDefaultConstructor(type))
                {
                    list.Add(type);
                }

                if (!this.addAcceptsObject)
                {
                    CollectionEditor.CollectSubclasses(type, list, this.FilteredItemTypes);
                }
            }
            return list;
        }

        /// <summary>
        /// Looks through public methods named Add with exactly one parameter. A string, value-type
        /// or generic parameter is skipped and the search goes on. Any other reference type except
        /// object and Control is returned. A Control parameter stops the search with null. An
        /// object parameter sets addAcceptsObject and gives ComboBoxItem or ListBoxItem according
        /// to the owner control, or null when there is no matching owner.
        /// </summary>
        private Type GetItemType(object collection)
        {
            Type type = collection.GetType();
            Type result = null;
            MethodInfo[] methods = type.GetMethods();
            MethodInfo[] array = methods;
            for (int i = 0; i < array.Length; i++)
            {
                MethodInfo methodInfo = array[i];
                ParameterInfo[] array2 = null;
                if (!(methodInfo.Name == "Add"))
                {
                    continue;
                }

                array2 = methodInfo.GetParameters();
                if (array2.Length != 1)
                {
                    continue;
                }

                if (array2[0].ParameterType != typeof(object) && array2[0].ParameterType != typeof(Control))
                {
                    result = array2[0].ParameterType;
                    if (!(result == typeof(string)) && !result.IsValueType && !result.IsGenericType)
                    {
                        break;
                    }

                    result = null;
                    continue;
                }

                if (array2[0].ParameterType != typeof(object))
                {
                    break;
                }

                this.addAcceptsObject = true;

                if (this.CollectionOwner == null)
                {
                    break;
                }

                if (this.CollectionOwner is ComboBox)
                {
                    result = typeof(ComboBoxItem);
                }

                if (this.CollectionOwner is ListBox)
                {
                    result = typeof(ListBoxItem);
                }

                break;
            }

            return result;
        }

        /// <summary>
        /// Scans every assembly loaded in the current AppDomain. Assemblies whose GetTypes throws
        /// are skipped. Types in filteredTypes are excluded, abstract public subclasses are
        /// searched recursively, and concrete ones are added once if they have a parameterless
        /// constructor. Any other exception is swallowed, leaving whatever was collected so far.
        /// </summary>
        private static void CollectSubclasses(Type type, List<Type> list, Type[] filteredTypes)
        {
            try
            {
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                Assembly[] array = assemblies;
                for (int i = 0; i < array.Length; i++)
                {
                    Assembly assembly = array[i];
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch
                    {
                        continue;
                    }

                    Type[] array2 = types;
                    for (int j = 0; j < array2.Length; j++)
                    {
                        Type type2 = array2[j];

                        if (filteredTypes != null && filteredTypes.Length != 0)
                        {
                            bool flag = false;
                            Type[] array3 = filteredTypes;
                            foreach (Type o in array3)
                            {
                                if (type2 == o)
                                {
                                    flag = true;
                                    break;
                                }
                            }
                            if (flag)
                            {
                                continue;
                            }
                        }

                        if (type2.IsPublic && type2.IsSubclassOf(type))
                        {
                            if (type2.IsAbstract)
                            {
                                CollectionEditor.CollectSubclasses(type2, list, filteredTypes);
                            }
                            else if (!list.Contains(type2) && CollectionEditor.HasDefaultConstructor(type2))
                            {
                                list.Add(type2);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// GetConstructors returns public instance constructors only, so a type whose parameterless
        /// constructor is not public counts as having none.
        /// </summary>
        private static bool HasDefaultConstructor(Type type)
        {
            ConstructorInfo[] constructors = type.GetConstructors();
            for (int i = 0; i < constructors.Length; i++)
            {
                ConstructorInfo constructorInfo = constructors[i];
                if (constructorInfo.GetParameters() == null || constructorInfo.GetParameters().Length == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Index of the last selection, used to restore a selection when the list box loses it.
        /// </summary>
        private int lastSelectedIndex = -1;
        private void OnItemListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EditorCommand.OnCommandCanExecutedChanged();

            if (sender is ListBox)
            {
                // When items remain but none is selected, the remembered index is reselected if it
                // is still in range, otherwise the last item is. Example: three items with index 2
                // selected, one removed, so the count is 2 and index 1 is selected. Assigning
                // SelectedIndex raises this handler again, which is why the early return skips
                // showing the item here.
                if (this.itemList.Items.Count > 0 && this.itemList.SelectedIndex < 0)
                {
                    if (this.lastSelectedIndex > 0 && this.lastSelectedIndex < this.itemList.Items.Count)
                    {
                        this.itemList.SelectedIndex = this.lastSelectedIndex;
                        return;
                    }
                    this.itemList.SelectedIndex = this.itemList.Items.Count - 1;
                }

                this.lastSelectedIndex = this.itemList.SelectedIndex;

                object obj = null;
                if (this.itemList.SelectedItem != null)
                {
                    obj = (this.itemList.SelectedItem as ListBoxItem).Tag;
                }

                this.ShowItem(obj);
            }
        }

        #region ItemListSelectionChanged event of temporary processing
        /// <summary>
        /// Re-queries command state after wiring the handler, since selection drives what the
        /// commands can do.
        /// </summary>
        public void AttachedItemListSelectionChangedEvent()
        {
            this.itemList.SelectionChanged += this.OnItemListSelectionChanged;
            EditorCommand.OnCommandCanExecutedChanged();
        }
        public void DetachedItemListSelectionChangedEvent()
        {
            this.itemList.SelectionChanged -= this.OnItemListSelectionChanged;
            this.itemList.SelectionChanged -= this.OnItemListSelectionChanged;

        }

        #endregion

        /// <summary>
        /// Captures the displayed item's current values by name. These are the old values that
        /// OnPropertyValueChanged records.
        /// </summary>
        private void SavePropertyValues()
        {
            this.PropertyValues.Clear();
            if (this.currentDescriptor != null)
            {
                foreach (PropertyDescriptor pd in this.currentDescriptor.GetProperties())
                {
                    this.PropertyValues.Add(pd.Name, pd.GetValue(this.currentDescriptor.Content));
                }
            }
        }

        /// <summary>
        /// Records the old value only on the first change of each property for each item, so
        /// repeated edits keep the true original. Example: Width 10 changed to 20 and then 30
        /// stores 10.
        /// </summary>
        private void OnPropertyValueChanged(object sender, PropertyChangedEventArgs e)
        {
            object key = (this.propertyGrid.SelectedObject as ContentTypeDescriptor).Content;
            if (this.PendingValueChanges.ContainsKey(key))
            {
                if (!this.PendingValueChanges[key].ContainsKey(e.PropertyName))
                {
                    this.PendingValueChanges[key].Add(e.PropertyName, this.PropertyValues[e.PropertyName]);
                }
            }
            else
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                dictionary.Add(e.PropertyName, this.PropertyValues[e.PropertyName]);
                this.PendingValueChanges.Add(key, dictionary);
            }
            this.ItemValueModify = true;
        }

        /// <summary>
        /// Items that implement IDisposable are disposed when removed by a cancel.
        /// </summary>
        protected virtual void DestroyInstance(object instance)
        {
            if (instance is IDisposable)
            {
                (instance as IDisposable).Dispose();
            }
            instance = null;
        }

        private void CopyItems(IList fromList, IList toList)
        {
            toList.Clear();
            foreach (var item in fromList)
            {
                toList.Add(item);
            }
        }

        /// <summary>
        /// Membership is restored first. Items added during editing, that is items absent from the
        /// snapshot, are disposed, and then the snapshot is copied back. Recorded old values are
        /// then written to the restored items, including items that were removed and have come
        /// back.
        /// </summary>
        private void RestoreCollection(IList restoreCollection, IList collection)
        {
            if (this.CollectionLayoutModify)
            {
                foreach (var item in collection)
                {
                    if (!restoreCollection.Contains(item))
                    {
                        this.DestroyInstance(item);
                    }
                }

                this.CopyItems(restoreCollection, collection);
            }

            if (this.ItemValueModify)
            {
                foreach (var item in collection)
                {
                    if (this.PendingValueChanges.ContainsKey(item))
                    {
                        foreach (var v in this.PendingValueChanges[item])
                        {
                            // Looks the property up by name on the item's runtime type and writes
                            // it through reflection.
                            item.GetType().GetProperty(v.Key).SetValue(item, v.Value, null);
                        }

                    }
                }
            }

        }

        /// <summary>
        /// Restores the collection's membership and item values to their state when Collection was
        /// assigned.
        /// </summary>
        public void CancelChanged()
        {
            this.RestoreCollection(this.OriginalItems, this.Collection);
        }
        private void ShowItem(object content)
        {
            // Removing the handler and then adding it back at the end keeps exactly one
            // subscription, however often ShowItem runs.
            this.propertyGrid.IgnoredProperties = new List<string>() { "InputScope", "Resources", "Template" };
            this.propertyGrid.Properties.PropertyValueChanged -= this.OnPropertyValueChanged;

            var descriptor = this.propertyGrid.SelectedObject as ContentTypeDescriptor;
            // A new descriptor is created when none is shown or the content type differs.
            // Otherwise the existing descriptor is retargeted in place, which keeps the grid's
            // current layout.
            if (descriptor == null || !descriptor.Content.GetType().IsInstanceOfType(content))
            {
                this.currentDescriptor = content == null ? null : new ContentTypeDescriptor(content);

                Action action = () =>
                {
                    this.propertyGrid.SelectedObject = this.currentDescriptor;
                };
                // Deferred to ApplicationIdle. The SelectedObject change then raises
                // OnSelectedObjectChanged, which captures the values.
                this.Dispatcher.BeginInvoke(action, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
            else
            {
                Action action = () =>
                {
                    descriptor.UpdateContent(content);
                    this.propertyGrid.Properties.Refresh();

                    // Sub-property groups point at the old item's nested values, so each is
                    // retargeted to its parent's current value. The lazy Select only runs when the
                    // foreach enumerates it.
                    var subPropertyCollections = this.propertyGrid.Properties
                        .Where(p => p.ShowSubProperties == true && p.SubProperties != null)
                        .Select(p =>
                        {
                            p.SubProperties.Target = p.Value;
                            return p.SubProperties;
                        });

                    foreach (var subProperties in subPropertyCollections)
                    {
                        subProperties.Refresh();
                    }
                    // SelectedObject does not change on this path, so OnSelectedObjectChanged does
                    // not fire and the values must be captured here.
                    this.SavePropertyValues();
                };
                this.Dispatcher.BeginInvoke(action, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }

            this.propertyGrid.Properties.PropertyValueChanged += this.OnPropertyValueChanged;
        }

        private void OnSelectedObjectChanged(object sender, RoutedEventArgs e)
        {
            this.SavePropertyValues();
        }

        #region ICellTypeDesignerDialogControl
        /// <summary>
        /// Command and Value are fixed stubs: the getters return null and the setters ignore their
        /// input.
        /// </summary>
        public ICommand Command
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public object Value
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// This editor never rejects its state.
        /// </summary>
        public bool ValidateValue()
        {
            return true;
        }
        #endregion ICellTypeDesignerDialogControl
    }
}
