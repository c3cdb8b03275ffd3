/*
 * Builds the rows a property grid shows for its selected object, for several selected objects at
 * once, or for the child values of a parent property. A reload picks Target or Targets from the
 * owner grid, gets descriptors from ICustomTypeDescriptor, a type converter or TypeDescriptor,
 * filters them through the grid's definitions and CanShowProperty, then appends custom grid
 * properties. InsertItem moves items whose Show is false into a separate hidden list, which the
 * name indexer still searches. Selection events from the grid queue a reload on the dispatcher,
 * and PropertyChanged from the target refreshes the matching row. Value change notices climb
 * through parent properties to the top-level collection, which raises PropertyValueChanged.
 */
using System;
using Fluent;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Windows;
using System.Windows.Shell;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;

namespace DevComponents.WPF.Controls
{
    public class PropertyGridPropertyCollection : ObservableCollection<PropertyGridProperty>
    {
        /// <summary>
        /// Chains to the grid constructor so the selection events are hooked, and sets Target
        /// before loading so its PropertyChanged is already subscribed. Unlike Load, this loads
        /// even when the grid is not yet loaded; a null target loads nothing.
        /// </summary>
        public PropertyGridPropertyCollection(PropertyGrid grid, object target)
            : this(grid)
        {
            this.Target = target;
            this.LoadProperties(target, grid.PropertyDefinitions, grid.IgnoredCategories, grid.IgnoredProperties, grid.BrowsableAttributes);
        }

        /// <summary>
        /// Only top-level collections subscribe to the grid's selection events; nested collections
        /// built by the other constructor do not, and are refilled through Load instead.
        /// </summary>
        public PropertyGridPropertyCollection(PropertyGrid grid)
        {
            OwnerGrid = grid;
            OwnerGrid.SelectedObjectChanged += new RoutedEventHandler(OnPropertyGridSelectedObjectChanged);
            OwnerGrid.SelectedObjectsChanged += OnPropertyGridSelectedObjectsChanged;
        }

        /// <summary>
        /// ParentProperty and OwnerGrid must be set before LoadSubProperties, which reads the
        /// parent's value and the grid's definitions and filters.
        /// </summary>
        public PropertyGridPropertyCollection(PropertyGridProperty parentProperty, PropertyGrid parentGrid)
        {
            ParentProperty = parentProperty;
            OwnerGrid = parentGrid;
            LoadSubProperties();
        }

        #region TargetChanged Event
        /// <summary>
        /// Occurs when the underlying object or collections target changes.
        /// </summary>
        public event EventHandler TargetChanged;
        #endregion

        #region PropertyValueChanged Event
        /// <summary>
        /// Occurs when a property value is changed in the property grid.
        /// </summary>
        public event PropertyChangedEventHandler PropertyValueChanged;
        #endregion

        #region Internal Implementation
        /// <summary>
        /// Created lazily by AddHiddenProperty. Items here are not in the observable list, so
        /// bindings do not see them, but lookups by name still find them.
        /// </summary>
        private List<PropertyGridProperty> _hiddenProperties;

        /// <summary>
        /// Gets the default property descriptor based on the supplied object or object collection.
        /// </summary>
        private PropertyGridProperty GetDefaultProperty(object target)
        {
            // Lookup order: the object's own ICustomTypeDescriptor, then TypeDescriptor's default
            // property, then the WPF ContentProperty attribute.
            PropertyDescriptor property = null;
            // Check for custom type descriptor first
            if (target is ICustomTypeDescriptor)
                property = (target as ICustomTypeDescriptor).GetDefaultProperty();

            if (property == null)
                property = TypeDescriptor.GetDefaultProperty(this.Target);

            // The name lookup returns null when CanShowProperty filtered that property out, so
            // DefaultProperty can be null even when the type declares a default.
            if (property != null)
                return this[property.Name];

            // Check for WPF's ContentProperty attribute
            ContentPropertyAttribute contentAttr = TypeDescriptor.GetAttributes(target)[typeof(ContentPropertyAttribute)] as ContentPropertyAttribute;
            if (contentAttr != null)
                return this[contentAttr.Name];

            return null;
        }

        /// <summary>
        /// Gets the editable property by type. This lookup does not return hidden properties.
        /// </summary>
        public IEnumerable<PropertyGridProperty> this[Type propertyType, bool includeDerived = true]
        {
            get
            {
                // Only visible rows are searched. The result is produced lazily, so the filter
                // runs each time the sequence is enumerated.
                foreach (var dp in this)
                {
                    if (includeDerived)
                    {
                        // With includeDerived, a base type matches every row whose type derives
                        // from it, so typeof(object) matches all rows; without it, the types must
                        // be equal.
                        if (propertyType.IsAssignableFrom(dp.PropertyType))
                        {
                            yield return dp;
                        }
                    }
                    else if (propertyType == dp.PropertyType)
                    {
                        yield return dp;
                    }
                }
            }
        }

        /// <summary>
        /// Searches visible rows first, then hidden ones; the first row whose name matches exactly,
        /// with case counted, wins, and null means no match.
        /// </summary>
        public PropertyGridProperty this[string propertyName]
        {
            get
            {
                foreach (PropertyGridProperty property in this)
                {
                    if (property.Name == propertyName)
                        return property;
                }
                if (_hiddenProperties != null)
                {
                    foreach (PropertyGridProperty property in _hiddenProperties)
                    {
                        if (property.Name == propertyName)
                            return property;
                    }
                }
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Loads the properties using the current target.
        /// </summary>
        public void Load()
        {
            // Does nothing until the grid is loaded; nested collections merge child values,
            // top-level ones rebuild from the grid's selection.
            if (!this.OwnerGrid.IsLoaded)
                return;
            if (ParentProperty != null)
                this.LoadSubProperties();
            else
                this.LoadProperties();
        }

        /// <summary>
        /// Refreshes property values.
        /// </summary>
        public void Refresh()
        {
            // Only visible rows are refreshed; hidden rows keep their old values.
            foreach (PropertyGridProperty pgp in this)
            {
                pgp.Refresh();
            }
        }

        #region Internal Implemetation
        /// <summary>
        /// Called when the underlying <see cref="Target"/> changes.
        /// </summary>
        protected virtual void OnTargetChanged()
        {
            // TargetType is computed from Target and Targets, so its change is raised here by hand
            // before TargetChanged.
            this.OnPropertyChanged(new PropertyChangedEventArgs("TargetType"));
            if (this.TargetChanged != null)
                this.TargetChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when property value is changed in the property grid.
        /// </summary>
        protected virtual void OnPropertyValueChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyValueChanged != null)
                this.PropertyValueChanged(this, e);
        }

        /// <summary>
        /// Add and Insert both end here. Parent links are set even for hidden items, so they can
        /// report value changes and be found again later.
        /// </summary>
        protected override void InsertItem(int index, PropertyGridProperty item)
        {
            item.ParentProperty = this.ParentProperty;
            item.ParentCollection = this;

            // An item whose Show is false never enters the visible list.
            if (!item.Show)
            {
                AddHiddenProperty(item);
                return;
            }

            base.InsertItem(index, item);
        }

        /// <summary>
        /// Null for a top-level collection. It decides which path Load takes and where
        /// NotifyValueChanged sends its notice, and it is copied onto every inserted item.
        /// </summary>
        internal PropertyGridProperty ParentProperty;
        private PropertyGrid _ownerGrid;
        internal PropertyGrid OwnerGrid
        {
            get
            {
                return this._ownerGrid;
            }
            private set
            {
                this._ownerGrid = value;
            }
        }

        /// <summary>
        /// Only a visible row can be hidden; Remove raises CollectionChanged so bound views drop
        /// the row.
        /// </summary>
        internal void Hide(PropertyGridProperty property)
        {
            if (this.Contains(property))
            {
                this.Remove(property);
                this.AddHiddenProperty(property);
            }
        }

        /// <summary>
        /// Because Add goes back through InsertItem, a row whose Show is still false lands in the
        /// hidden list again instead of becoming visible.
        /// </summary>
        internal void Unhide(PropertyGridProperty property)
        {
            if (this.Contains(property))
                return;
            if (_hiddenProperties != null && _hiddenProperties.Contains(property))
            {
                _hiddenProperties.Remove(property);
            }
            this.Add(property);
        }

        /// <summary>
        /// Keeps each row in the hidden list at most once.
        /// </summary>
        private void AddHiddenProperty(PropertyGridProperty property)
        {
            if (_hiddenProperties == null)
                _hiddenProperties = new List<PropertyGridProperty>();
            if (!_hiddenProperties.Contains(property))
                _hiddenProperties.Add(property);
        }

        /// <summary>
        /// A nested collection reports its parent's name, not the child's name, and this repeats up
        /// the chain. For example, editing Size under a row named Font raises PropertyValueChanged
        /// at the top with "Font".
        /// </summary>
        internal void NotifyValueChanged(string propertyName)
        {
            if (this.ParentProperty == null)
            {
                this.OnPropertyValueChanged(new PropertyChangedEventArgs(propertyName));
            }
            else
            {
                this.ParentProperty.ParentCollection.NotifyValueChanged(this.ParentProperty.Name);
            }
        }

        private void OnTargetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Hidden rows are found too, so they are refreshed even though Refresh skips them.
            PropertyGridProperty property = this[e.PropertyName];
            if (property != null)
                property.Refresh();
        }

        /// <summary>
        /// Picks the data source in this order: a single selected object becomes Target, two or
        /// more become Targets, and an empty or null SelectedObjects list falls back to
        /// SelectedObject.
        /// </summary>
        private void LoadProperties()
        {
            PropertyGrid grid = this.OwnerGrid;
            // Setting Target to null unhooks the old target's PropertyChanged handler before a new
            // one is chosen.
            this.Target = this.Targets = null;
            if (grid.SelectedObjects != null)
            {
                if (grid.SelectedObjects.Count == 1)
                    this.Target = grid.SelectedObjects[0];
                else if (grid.SelectedObjects.Count > 1)
                {
                    this.Targets = grid.SelectedObjects;
                }
            }
            if (this.Targets == null && this.Target == null)
            {
                this.Target = this.OwnerGrid.SelectedObject;
            }
            if (this.Targets != null)
            {
                LoadProperties(this.Targets, grid.PropertyDefinitions, grid.IgnoredCategories, grid.IgnoredProperties, grid.BrowsableAttributes);
            }
            else if (this.Target != null)
            {
                LoadProperties(this.Target, grid.PropertyDefinitions, grid.IgnoredCategories, grid.IgnoredProperties, grid.BrowsableAttributes);
            }
            else
            {
                // Nothing is selected, so the rows are dropped.
                this.Clear();
            }
        }

        /// <summary>
        /// Rows for several objects: only properties shared by all of them appear, and
        /// DefaultProperty stays null. Definitions get a null target type, and custom properties
        /// bound to a selected object type are skipped.
        /// </summary>
        private void LoadProperties(IList target, PropertyDefinitionCollection propertyDefinitions, IEnumerable<string> ignoredCategories, IEnumerable<string> ignoredProperties, AttributeCollection browsableAttributes)
        {
            this.DefaultProperty = null;
            if (this.Count > 0)
                this.Clear();

            // Filled by GetProperties with descriptors whose value differs between the objects.
            List<PropertyDescriptor> differentValues = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor descriptor in GetProperties(target, GetPropertyFilterAttributes(browsableAttributes), differentValues))
            {
                PropertyDefinition definition = propertyDefinitions.CreateFromDescriptor(descriptor, null);
                if (this.CanShowProperty(descriptor, definition, ignoredCategories, ignoredProperties))
                {
                    PropertyGridProperty property = new PropertyGridProperty(descriptor, definition);
                    if (differentValues.Contains(descriptor))
                    {
                        // Such a row shows the placeholder text in place of a value and is marked
                        // read-only.
                        property.SetValueNoVerify("(multiple values)");
                        property.IsReadOnly = true;
                    }
                    this.Add(property);
                }
            }
            AddCustomProperties(null, propertyDefinitions);
        }

        /// <summary>
        /// A null target returns before Clear, so any existing rows stay as they are.
        /// </summary>
        private void LoadProperties(object target, PropertyDefinitionCollection propertyDefinitions, IEnumerable<string> ignoredCategories, IEnumerable<string> ignoredProperties, AttributeCollection browsableAttributes)
        {
            this.DefaultProperty = null;
            if (target == null)
                return;
            if (this.Count > 0)
                this.Clear();

            Type targetType = target.GetType();
            foreach (PropertyDescriptor descriptor in GetProperties(target, GetPropertyFilterAttributes(browsableAttributes)))
            {
                PropertyDefinition definition = propertyDefinitions.CreateFromDescriptor(descriptor, targetType);
                if (this.CanShowProperty(descriptor, definition, ignoredCategories, ignoredProperties))
                {
                    PropertyGridProperty property = new PropertyGridProperty(descriptor, definition);
                    this.Add(property);
                }
            }
            AddCustomProperties(target, propertyDefinitions);
            // Computed after the custom properties are added, so the name lookup can also match
            // them.
            this.DefaultProperty = GetDefaultProperty(target);
        }

        private void AddCustomProperties(object target, PropertyDefinitionCollection propertyDefinitions)
        {
            // A definition with a SelectedObjectType is used only when the single target is of
            // that type, so for several objects (target null) only untyped definitions add rows.
            foreach (PropertyDefinition definition in propertyDefinitions.Where(d => d.PropertyGridPropertyType != null))
            {
                if (definition.SelectedObjectType != null)
                {
                    if (target == null || !definition.SelectedObjectType.IsAssignableFrom(target.GetType()))
                        continue;
                }

                // Ensure GridProperty is correct type
                PropertyGridProperty property = Activator.CreateInstance(definition.PropertyGridPropertyType) as PropertyGridProperty;
                // Activator throws if the type lacks a public parameterless constructor; a type
                // that is not a PropertyGridProperty gives null and is skipped.
                if (property != null)
                {
                    property.PropertyDefinition = propertyDefinitions.CreateForGridProperty(definition, property);
                    // Unlike InsertItem, a row with Show false is dropped here, not kept in the
                    // hidden list.
                    if (property.Show)
                        this.Add(property);
                }
            }
        }

        /// <summary>
        /// Merges rather than rebuilds: existing rows with a matching name get fresh values, new
        /// child descriptors add rows, and rows whose descriptors are gone stay in place.
        /// </summary>
        private void LoadSubProperties(PropertyGridProperty property, PropertyDefinitionCollection propertyDefinitions, IEnumerable<string> ignoredCategories, IEnumerable<string> ignoredProperties, AttributeCollection browsableAttributes)
        {
            // Parent rows without a descriptor have no child properties to list.
            if (property.Property == null)
                return;

            object value = property.Value;
            Type propertyType = property.PropertyType;
            Attribute[] filter = GetPropertyFilterAttributes(browsableAttributes);
            foreach (PropertyDescriptor descriptor in property.Property.GetChildProperties(value, filter))
            {
                PropertyGridProperty gridProperty = this[descriptor.Name];
                if (gridProperty == null)
                {
                    PropertyDefinition definition = propertyDefinitions.CreateFromDescriptor(descriptor, propertyType);
                    if (this.CanShowProperty(descriptor, definition, ignoredCategories, ignoredProperties))
                    {
                        this.Add(new PropertyGridProperty(descriptor, definition));
                    }
                }
                else if (value != null)
                {
                    // When the parent value is null, existing rows keep their old values.
                    gridProperty.SetValueNoVerify(descriptor.GetValue(value));
                }
            }
        }

        /// <summary>
        /// Gets the Target object.
        /// </summary>
        public object Target
        {
            get { return _target; }
            set
            {
                // The handler is removed and re-added only when a different object is assigned, so
                // assigning the current target again keeps live refresh.
                if (_target != null && value != _target)
                {
                    INotifyPropertyChanged npc = _target as INotifyPropertyChanged;
                    if (npc != null)
                        npc.PropertyChanged -= OnTargetPropertyChanged;
                }
                if (value != _target)
                {
                    // The != test compares references, so an equal but distinct object counts as a
                    // new target and is hooked again.
                    _target = value;
                    INotifyPropertyChanged npc = _target as INotifyPropertyChanged;
                    if (npc != null)
                        npc.PropertyChanged += OnTargetPropertyChanged;
                }
            }
        }
        private object _target;

        /// <summary>
        /// Gets the Target objects collection.
        /// </summary>
        public IList Targets
        {
            // Set only by a reload that found two or more selected objects; otherwise null.
            get;
            private set;
        }

        /// <summary>
        /// Gets the Target's type.
        /// </summary>
        public Type TargetType
        {
            // For several objects this gives the first one's type, even when the others are of
            // other types.
            get
            {
                if (Target != null)
                    return Target.GetType();
                else if (Targets != null && Targets.Count > 0)
                    return Targets[0].GetType();
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the default property.
        /// </summary>
        public PropertyGridProperty DefaultProperty
        {
            // Reset to null at the start of each load; only single-object loads set it again.
            get { return _defaultProperty; }
            set { _defaultProperty = value; }
        }
        private PropertyGridProperty _defaultProperty;

        #endregion

        #region Property Filtering
        private bool CanShowProperty(PropertyDescriptor descriptor, PropertyDefinition definition, IEnumerable<string> ignoredCategories, IEnumerable<string> ignoredPropertyNames)
        {
            if (definition != null)
            {
                // The definition's override decides alone, ahead of every other check, so a row in
                // an ignored category is still shown when the override is true.
                if (definition.ShowPropertyOverride != null) return definition.ShowPropertyOverride.Value;
            }

            // Check for read only properties
            if (descriptor.IsReadOnly && !OwnerGrid.ShowReadOnlyProperties)
                return false;

            // Ignore attached dependency properties if needed
            if (!OwnerGrid.ShowAttachedDependencyProperties)
            {
                // FromProperty gives null for descriptors that are not dependency properties, and
                // those pass this check.
                DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(descriptor);
                if (dpd != null && dpd.IsAttached)
                    return false;
            }

            // Names and categories are matched exactly, with case counted.
            if ((ignoredPropertyNames != null && ignoredPropertyNames.Contains(descriptor.Name)))
                return false;

            if ((ignoredCategories != null && ignoredCategories.Contains(descriptor.Category)))
                return false;

            return true;
        }

        private PropertyDescriptorCollection GetProperties(object target, Attribute[] filter)
        {
            // Precedence: ICustomTypeDescriptor, then a converter that reports
            // GetPropertiesSupported, then TypeDescriptor.
            if (target is ICustomTypeDescriptor)
                return (target as ICustomTypeDescriptor).GetProperties(filter);

            TypeConverter typeConverter = TypeDescriptor.GetConverter(target);
            if (typeConverter != null)
            {
                // Check that converter can return consistent list of properties
                if (typeConverter.GetPropertiesSupported())
                {
                    return typeConverter.GetProperties(null, target, filter);
                }
            }
            return TypeDescriptor.GetProperties(target, filter);
        }

        /// <summary>
        /// Intersects the property lists of all objects, starting from the first object's list.
        /// </summary>
        private IEnumerable<PropertyDescriptor> GetProperties(IList target, Attribute[] piropertyFilter, List<PropertyDescriptor> differentValues)
        {
            if (target == null || target.Count == 0)
                return null;

            List<PropertyDescriptor> propertyDescriptors = new List<PropertyDescriptor>();
            propertyDescriptors.AddRange(GetProperties(target[0], piropertyFilter).Cast<PropertyDescriptor>());

            for (int i = 1; i < target.Count; i++)
            {
                var nextDescriptors = GetProperties(target[i], piropertyFilter);
                // Walking backward keeps RemoveAt from skipping the next descriptor.
                for (int j = propertyDescriptors.Count - 1; j >= 0; j--)
                {
                    PropertyDescriptor descriptor = propertyDescriptors[j];
                    if (!nextDescriptors.Contains(descriptor))
                    {
                        propertyDescriptors.RemoveAt(j);
                    }
                    else
                    {
                        // Each object is compared with the first one, not with the previous one.
                        // For Width values of 10, 10 and 20, the third object differs from the
                        // first, so Width is marked; a descriptor can be added more than once, and
                        // callers only test Contains.
                        object firstValue = descriptor.GetValue(target[0]);
                        var nextValue = descriptor.GetValue(target[i]);
                        // Two nulls count as equal; otherwise Equals of the first value decides.
                        if ((firstValue != null && !firstValue.Equals(nextValue)) || (firstValue == null && nextValue != null))
                        {
                            differentValues.Add(descriptor);
                        }
                    }
                }
            }
            return propertyDescriptors;
        }

        private static Attribute[] GetPropertyFilterAttributes(AttributeCollection attributes)
        {
            Attribute[] filter;
            // The grid's attributes are copied into an array; with none given, only properties
            // that are not marked Browsable(false) are returned.
            if (attributes != null && attributes.Count > 0)
            {
                filter = new Attribute[attributes.Count];
                attributes.CopyTo(filter, 0);
            }
            else
                filter = new Attribute[] { BrowsableAttribute.Yes };
            return filter;
        }
        #endregion

        private void OnPropertyGridSelectedObjectChanged(object sender, RoutedEventArgs e)
        {
            object selectedObject = this.OwnerGrid.SelectedObject;
            // Compares references. The reload is queued with BeginInvoke, so it runs after this
            // event handler has returned.
            if (Target != selectedObject)
            {
                this.OwnerGrid.Dispatcher.BeginInvoke(new Action(UpdateProperties));
            }
        }

        /// <summary>
        /// Unlike Load, this does not check whether the grid is loaded. TargetChanged is raised
        /// after the rows are rebuilt, so listeners see the new rows.
        /// </summary>
        private void UpdateProperties()
        {
            LoadProperties();
            OnTargetChanged();
        }

        private void OnPropertyGridSelectedObjectsChanged(object sender, RoutedEventArgs e)
        {
            // Reloads unless the selection is exactly the current single Target; any selection of
            // two or more objects always reloads.
            if (this.OwnerGrid.SelectedObjects == null || this.OwnerGrid.SelectedObjects.Count != 1 || OwnerGrid.SelectedObjects[0] != Target)
            {
                this.OwnerGrid.Dispatcher.BeginInvoke(new Action(UpdateProperties));
            }
        }

        private void LoadSubProperties()
        {
            // Setting Target to the parent's current value hooks its PropertyChanged, so changes
            // to its members refresh the child rows.
            this.Target = this.ParentProperty.Value;
            LoadSubProperties(this.ParentProperty, this.OwnerGrid.PropertyDefinitions, OwnerGrid.IgnoredCategories, OwnerGrid.IgnoredProperties, this.OwnerGrid.BrowsableAttributes);
        }
    }
}
