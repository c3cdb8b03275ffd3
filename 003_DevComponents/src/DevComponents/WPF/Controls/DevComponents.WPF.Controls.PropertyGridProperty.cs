/*
 * Models one editable row of a property grid: it wraps a PropertyDescriptor, applies overrides
 * from an optional PropertyDefinition, and caches the current value in _value. The value is read
 * from the parent collection's single Target or its Targets list. Writes go through the Value
 * setter, which coerces, validates and writes back either to the source or, for a sub-property, to
 * the parent property through UpdateFromSubProperty, which climbs to the root. Sub-properties, the
 * hierarchy level and the editor descriptor are resolved lazily and cached on first read.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace DevComponents.WPF.Controls
{
	public class PropertyGridProperty : INotifyPropertyChanged
	{
		private bool _show = true;

		private PropertyGridPropertyCollection _parentCollection;

		private PropertyDescriptor _property;

		private PropertyDefinition _propertyDefinition;

		private PropertyGridProperty _parentProperty;

		private object _value;

		private Type _propertyType;

		private bool? _isReadOnly;

		private string _description;

		private string _category;

		private string _displayName;

		private string _name;

		private string _sortString;

		private string _categorySortString;

		private PropertyChangedEventHandler _propertyChanged;

		private EventHandler _valueChanged;

		private bool _allowResetOnlyIfPropertyDescriptorCan;

		private bool? _showSubProperties;

		private EditorDescriptor _editorDescriptor;

		private IPropertyGridPropertyValidator _validator;

		private Func<PropertyGridProperty, string> _validationCallback;

		private bool _isSelected;

		private bool _subPropertiesLoaded;

		private PropertyGridPropertyCollection _subProperties;

		private TypeConverter _typeConverter;

		private bool? _allowReset;

		private ICommand _resetCommand;

		/// <summary>
		/// -1 means not yet computed; HierarchyLevel fills it on first read.
		/// </summary>
		private int _hierarchyLevel = -1;

		public bool AllowResetOnlyIfPropertyDescriptorCan
		{
			get
			{
				return _allowResetOnlyIfPropertyDescriptorCan;
			}
			set
			{
				_allowResetOnlyIfPropertyDescriptorCan = value;
			}
		}

		public bool? ShowSubProperties
		{
			get
			{
				if (!_showSubProperties.HasValue && ParentCollection != null)
				{
					int num = ParentCollection.OwnerGrid.MaxSubPropertyLevel;
					if (PropertyDefinition != null && PropertyDefinition.MaxSubPropertyLevelOverride > 0)
					{
						num = PropertyDefinition.MaxSubPropertyLevelOverride;
					}
					// Caches the result on first read. For example, a grid MaxSubPropertyLevel of
					// 2 hides sub-properties of a level 3 property, and a definition override
					// above 0 replaces that limit.
					bool value = HierarchyLevel <= num;
					if (value)
					{
						value = ((PropertyDefinition == null || !PropertyDefinition.ShowSubPropertiesOverride.HasValue) ? ParentCollection.OwnerGrid.ShowSubProperties : PropertyDefinition.ShowSubPropertiesOverride.Value);
					}
					_showSubProperties = value;
				}
				return _showSubProperties;
			}
			set
			{
				_showSubProperties = value;
			}
		}

		public PropertyGridProperty RootProperty
		{
			get
			{
				PropertyGridProperty propertyGridProperty = this;
				// Level 0 marks the root, so the walk follows _parentProperty until it reaches it.
				while (propertyGridProperty.HierarchyLevel > 0)
				{
					propertyGridProperty = propertyGridProperty._parentProperty;
				}
				return propertyGridProperty;
			}
		}

		public PropertyGridPropertyCollection ParentCollection
		{
			get
			{
				return _parentCollection;
			}
			internal set
			{
				if ((object)_parentCollection != value)
				{
					_parentCollection = value;
					// Re-reads the value from the new collection's targets before listeners are
					// told about the change.
					RefreshValueFromSource();
					OnPropertyChanged("ParentCollection");
					OnParentCollectionChanged();
				}
			}
		}

		public PropertyGridProperty ParentProperty
		{
			get
			{
				return _parentProperty;
			}
			internal set
			{
				_parentProperty = value;
			}
		}

		public PropertyDescriptor Property
		{
			get
			{
				return _property;
			}
		}

		public EditorDescriptor EditorDescriptor
		{
			get
			{
				// Resolved in order: the definition's override, an EditorDescriptor attribute on
				// the descriptor, then the grid's default for PropertyType; the first non-null
				// result is cached.
				if (_editorDescriptor == null)
				{
					if (PropertyDefinition != null)
					{
						_editorDescriptor = PropertyDefinition.EditorDescriptorOverride;
					}
					if (_editorDescriptor == null && Property != null)
					{
						_editorDescriptor = ReflectionExtensions.GetAttribute<EditorDescriptor>(Property);
					}
					if (_editorDescriptor == null && ParentCollection != null && ParentCollection.OwnerGrid != null)
					{
						_editorDescriptor = ParentCollection.OwnerGrid.DefaultEditorDescriptors.GetDescriptorForType(PropertyType);
					}
				}
				return _editorDescriptor;
			}
			set
			{
				if (value != null && (object)value != _editorDescriptor && ParentCollection != null && ParentCollection.OwnerGrid != null)
				{
					EditorDescriptor descriptorForType = ParentCollection.OwnerGrid.DefaultEditorDescriptors.GetDescriptorForType(PropertyType);
					// Fills the assigned descriptor with the grid's type default before storing
					// it.
					value.MergeFrom(descriptorForType);
				}
				_editorDescriptor = value;
			}
		}

		public IPropertyGridPropertyValidator Validator
		{
			get
			{
				return _validator;
			}
			set
			{
				_validator = value;
			}
		}

		public Func<PropertyGridProperty, string> ValidationCallback
		{
			get
			{
				return _validationCallback;
			}
			set
			{
				_validationCallback = value;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		public PropertyDefinition PropertyDefinition
		{
			get
			{
				return _propertyDefinition;
			}
			set
			{
				if ((object)value != _propertyDefinition)
				{
					// Moves the change subscription to the new definition so that later edits to
					// it re-run ApplyPropertyDefinition.
					if (_propertyDefinition != null)
					{
						_propertyDefinition.PropertyChanged -= OnPropertyDefinitionChanged;
					}
					_propertyDefinition = value;
					if (_propertyDefinition != null)
					{
						_propertyDefinition.PropertyChanged += OnPropertyDefinitionChanged;
					}
					ApplyPropertyDefinition();
				}
			}
		}

		public bool Show
		{
			get
			{
				return _show;
			}
			set
			{
				if (_show != value)
				{
					_show = value;
					if (ParentCollection != null)
					{
						if (!_show)
						{
							ParentCollection.Hide(this);
						}
						else
						{
							ParentCollection.Unhide(this);
						}
					}
					OnPropertyChanged("Show");
				}
			}
		}

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				if (value != _isSelected)
				{
					_isSelected = value;
					OnPropertyChanged("IsSelected");
				}
			}
		}

		public object Target
		{
			get
			{
				// Target and Targets exclude each other: each returns null when the collection
				// uses the other form.
				if (_parentCollection == null || _parentCollection.Targets != null)
				{
					return null;
				}
				return _parentCollection.Target;
			}
		}

		public IList Targets
		{
			get
			{
				if (_parentCollection == null || _parentCollection.Target != null)
				{
					return null;
				}
				return _parentCollection.Targets;
			}
		}

		public int HierarchyLevel
		{
			get
			{
				if (_hierarchyLevel < 0)
				{
					// Computed once from the parent chain, so ParentProperty must be set before
					// the first read; it is not recomputed if the parent changes later.
					_hierarchyLevel = ((ParentProperty == null) ? 0 : (ParentProperty.HierarchyLevel + 1));
				}
				return _hierarchyLevel;
			}
		}

		public bool IsSubProperty
		{
			get
			{
				return HierarchyLevel > 0;
			}
		}

		public string DisplayName
		{
			get
			{
				return _displayName;
			}
			set
			{
				if (value != _displayName)
				{
					_displayName = value;
					OnPropertyChanged("DisplayName");
				}
			}
		}

		public string Category
		{
			get
			{
				return _category;
			}
			set
			{
				if (value != _category)
				{
					_category = value;
					OnPropertyChanged("Category");
				}
			}
		}

		public string CategorySortString
		{
			get
			{
				if (_categorySortString == null)
				{
					return Category;
				}
				return _categorySortString;
			}
			set
			{
				if (_categorySortString != value)
				{
					_categorySortString = value;
				}
			}
		}

		public string SortString
		{
			get
			{
				if (_sortString == null)
				{
					return DisplayName;
				}
				return _sortString;
			}
			set
			{
				_sortString = value;
				OnPropertyChanged("SortString");
			}
		}

		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				if (value != _description)
				{
					_description = value;
					OnPropertyChanged("Description");
				}
			}
		}

		public bool IsReadOnly
		{
			get
			{
				// An explicit setting wins over the descriptor; with neither, the property is
				// editable.
				if (_isReadOnly.HasValue)
				{
					return _isReadOnly.Value;
				}
				if (_property != null)
				{
					return _property.IsReadOnly;
				}
				return false;
			}
			set
			{
				bool? flag = value;
				bool? flag2 = _isReadOnly;
				// Compares both value and HasValue, so the first explicit assignment is always
				// treated as a change even if it matches the descriptor.
				if (!(flag.GetValueOrDefault() == flag2.GetValueOrDefault() & flag.HasValue == flag2.HasValue))
				{
					_isReadOnly = value;
					if (SubProperties != null)
					{
						foreach (PropertyGridProperty subProperty in SubProperties)
						{
							// Children are forced read-only, or cleared back to null so they fall
							// back to their own descriptors; reading SubProperties here may build
							// them.
							if (value)
							{
								subProperty._isReadOnly = true;
							}
							else
							{
								subProperty._isReadOnly = null;
							}
						}
					}
					OnPropertyChanged("IsReadOnly");
				}
			}
		}

		public bool IsNullable
		{
			get
			{
				Type propertyType = PropertyType;
				if (propertyType != null)
				{
					return TypeExtensions.IsNullable(propertyType);
				}
				return false;
			}
		}

		public Type PropertyType
		{
			get
			{
				// When no type was supplied, it is inferred from the runtime type of the first
				// non-null value and kept.
				if (_propertyType == null && _value != null)
				{
					_propertyType = _value.GetType();
				}
				return _propertyType;
			}
			set
			{
				if (value != _propertyType)
				{
					_propertyType = value;
					OnPropertyChanged("PropertyType");
				}
			}
		}

		public object Value
		{
			get
			{
				return _value;
			}
			set
			{
				// Writes to a read-only property are dropped silently.
				if (IsReadOnly)
				{
					return;
				}
				object obj = CoerceValue(value);
				if ((obj != null && !obj.Equals(_value)) || (obj == null && _value != null))
				{
					object previousValue = _value;
					// Assigned before validation because validators read this object's Value; any
					// exception restores the previous value and is rethrown.
					_value = obj;
					try
					{
						Validate();
						if (IsSubProperty)
						{
							// Sub-properties do not write to a source of their own; the parent
							// folds the change into its value and passes it upward.
							ParentCollection.ParentProperty.UpdateFromSubProperty(this);
						}
						else
						{
							UpdatePropertySourceFromValue();
						}
					}
					catch (Exception)
					{
						_value = previousValue;
						throw;
					}
					if (SubProperties != null)
					{
						// Rebuilds child rows so they show the fields of the new value.
						SubProperties.Load();
					}
					OnValueChanged();
					OnPropertyChanged("Value");
					if (ParentCollection != null)
					{
						ParentCollection.NotifyValueChanged(Name);
					}
				}
			}
		}

		private object CoerceValue(object value)
		{
			Type type = ((value != null) ? value.GetType() : null);
			// IsAssignableFrom returns false for a null type, so null falls through to the next
			// check.
			if (PropertyType != null && PropertyType.IsAssignableFrom(type))
			{
				return value;
			}
			if (value == null || (type == typeof(string) && string.IsNullOrWhiteSpace((string)value)))
			{
				// Null or blank text becomes the type's default, for example 0 for int, or null
				// for reference types.
				if (PropertyType != null && PropertyType.IsValueType)
				{
					return Activator.CreateInstance(PropertyType);
				}
				return null;
			}
			object obj = null;
			TypeConverter typeConverter = TypeConverter;
			if (typeConverter != null && typeConverter.CanConvertFrom(type))
			{
				try
				{
					// Example: PropertyType int and input "42" convert through the descriptor's
					// converter to 42; a converter failure is swallowed so the IConvertible path
					// can try.
					obj = typeConverter.ConvertFrom(null, CultureInfo.CurrentUICulture, value);
				}
				catch
				{
				}
			}
			if (obj == null && PropertyType != null && !PropertyType.IsAssignableFrom(type) && type.GetInterface("IConvertible") != null)
			{
				obj = Convert.ChangeType(value, PropertyType);
			}
			// If nothing converted, the original value is returned, and later validation or the
			// descriptor decides whether it is accepted.
			return obj ?? value;
		}

		public PropertyGridPropertyCollection SubProperties
		{
			get
			{
				if (ShowSubProperties.GetValueOrDefault() && !_subPropertiesLoaded)
				{
					// Set before building, so an empty result is not rebuilt on every read; an
					// empty collection is discarded, so null means there are no sub-properties.
					_subPropertiesLoaded = true;
					PropertyGridPropertyCollection propertyGridPropertyCollection = new PropertyGridPropertyCollection(this, _parentCollection.OwnerGrid);
					if (propertyGridPropertyCollection.Count > 0)
					{
						_subProperties = propertyGridPropertyCollection;
					}
				}
				return _subProperties;
			}
			set
			{
				_subProperties = value;
			}
		}

		public TypeConverter TypeConverter
		{
			get
			{
				// Falls back to the descriptor's converter on each read without caching it.
				if (_typeConverter == null && Property != null)
				{
					return Property.Converter;
				}
				return _typeConverter;
			}
			set
			{
				_typeConverter = value;
			}
		}

		public bool AllowReset
		{
			get
			{
				// The getter ignores the stored flag directly; CanReset reads it as an override.
				return CanReset();
			}
			set
			{
				_allowReset = value;
			}
		}

		public ICommand ResetCommand
		{
			get
			{
				if (_resetCommand == null)
				{
					_resetCommand = new RelayCommand(ExecuteReset, CanExecuteReset, null);
				}
				return _resetCommand;
			}
			set
			{
				_resetCommand = value;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				PropertyChangedEventHandler propertyChangedEventHandler = _propertyChanged;
				PropertyChangedEventHandler propertyChangedEventHandler2;
				do
				{
					propertyChangedEventHandler2 = propertyChangedEventHandler;
					// Lock-free subscribe: it retries the combine until no other thread replaced
					// the delegate in between.
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
					propertyChangedEventHandler = Interlocked.CompareExchange(ref _propertyChanged, value2, propertyChangedEventHandler2);
				}
				while (propertyChangedEventHandler != propertyChangedEventHandler2);
			}
			remove
			{
				PropertyChangedEventHandler propertyChangedEventHandler = _propertyChanged;
				PropertyChangedEventHandler propertyChangedEventHandler2;
				do
				{
					propertyChangedEventHandler2 = propertyChangedEventHandler;
					PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
					propertyChangedEventHandler = Interlocked.CompareExchange(ref _propertyChanged, value2, propertyChangedEventHandler2);
				}
				while (propertyChangedEventHandler != propertyChangedEventHandler2);
			}
		}

		public event EventHandler ValueChanged
		{
			add
			{
				EventHandler eventHandler = _valueChanged;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref _valueChanged, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = _valueChanged;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref _valueChanged, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		public PropertyGridProperty(PropertyDescriptor property = null, PropertyDefinition propertyDefinition = null)
		{
			_property = property;
			if (_property != null)
			{
				_name = _property.Name;
				_propertyType = _property.PropertyType;
				_displayName = _property.DisplayName;
				_category = _property.Category;
				_description = _property.Description;
				// Blank descriptions become null, so the UI shows no empty description.
				if (string.IsNullOrWhiteSpace(_description))
				{
					_description = null;
				}
			}
			// Assigned through the setter after the descriptor metadata is copied, so definition
			// overrides take precedence over it.
			PropertyDefinition = propertyDefinition;
		}

		public void Refresh()
		{
			// Raises notifications only when the re-read value differs from the cached one.
			if (RefreshValueFromSource())
			{
				OnPropertyChanged("Value");
				OnValueChanged();
			}
		}

		public virtual void Reset(bool force = false)
		{
			if (!force && !CanReset())
			{
				return;
			}
			if (Property != null && Target != null)
			{
				DependencyPropertyDescriptor dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(Property);
				if (dependencyPropertyDescriptor != null)
				{
					// A dependency property is reset by clearing its local value and re-reading
					// it, without the Value setter, so no validation or coercion runs.
					dependencyPropertyDescriptor.ResetValue(Target);
					_value = Property.GetValue(Target);
					if (SubProperties != null)
					{
						SubProperties.Load();
					}
					OnPropertyChanged("Value");
					OnValueChanged();
				}
				else if (Property.CanResetValue(Target))
				{
					try
					{
						object value = Property.GetValue(Target);
						Property.ResetValue(Target);
						// Goes through the setter so validation and notifications run on the
						// post-reset value.
						Value = Property.GetValue(Target);
						OnPropertyChanged("Value");
						OnValueChanged();
					}
					catch (ArgumentException)
					{
						try
						{
							Value = GetDefaultValue();
						}
						catch (ArgumentException)
						{
							// If neither reset nor the default value is accepted, reset is turned
							// off for this property.
							AllowReset = false;
						}
					}
				}
				else
				{
					try
					{
						Value = GetDefaultValue();
					}
					catch (ArgumentException)
					{
						AllowReset = false;
					}
				}
				return;
			}
			if (PropertyType != null && !IsReadOnly)
			{
				// Without a source object, reset means the type's default: 0-like for value types,
				// null otherwise.
				if (PropertyType.IsValueType)
				{
					Value = Activator.CreateInstance(PropertyType);
				}
				else
				{
					Value = null;
				}
				OnPropertyChanged("Value");
				OnValueChanged();
			}
		}

		private object GetDefaultValue()
		{
			TypeConverter typeConverter = TypeConverter;
			if (typeConverter != null)
			{
				// A DefaultValueAttribute wins when the converter can read its type; otherwise the
				// value of this property on a freshly constructed target is used.
				DefaultValueAttribute attribute = ReflectionExtensions.GetAttribute<DefaultValueAttribute>(Property);
				if (attribute != null && attribute.Value != null && typeConverter.CanConvertFrom(attribute.Value.GetType()))
				{
					return typeConverter.ConvertFrom(attribute.Value);
				}
			}
			if (Target != null)
			{
				Type type = Target.GetType();
				ConstructorInfo constructor = type.GetConstructor(Type.EmptyTypes);
				if (constructor != null)
				{
					object target = constructor.Invoke(null);
					return Property.GetValue(target);
				}
			}
			return null;
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChangedEventHandler = _propertyChanged;
			if (propertyChangedEventHandler != null)
			{
				propertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		protected virtual void OnValueChanged()
		{
			EventHandler eventHandler = _valueChanged;
			if (eventHandler != null)
			{
				eventHandler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnParentCollectionChanged()
		{
		}

		/// <summary>
		/// Bypasses coercion, validation, the read-only check and the write-back; it only stores
		/// the value and raises Value.
		/// </summary>
		protected internal void SetValueNoVerify(object value)
		{
			_value = value;
			OnPropertyChanged("Value");
		}

		protected virtual void UpdatePropertySourceFromValue()
		{
			if (Property == null)
			{
				return;
			}
			if (Target != null)
			{
				Property.SetValue(Target, _value);
				return;
			}
			IList targets = Targets;
			if (targets == null)
			{
				return;
			}
			// With several targets, the same value is written to each of them.
			foreach (object item in targets)
			{
				Property.SetValue(item, _value);
			}
		}

		private bool CanReset()
		{
			if (_allowReset.HasValue)
			{
				return _allowReset.Value;
			}
			bool flag = !IsReadOnly;
			// When AllowResetOnlyIfPropertyDescriptorCan is set, a writable property can be reset
			// only if the descriptor agrees for the current single target.
			if (flag && AllowResetOnlyIfPropertyDescriptorCan && Target != null && Property != null)
			{
				flag = Property.CanResetValue(Target);
			}
			return flag;
		}

		private void Validate()
		{
			IPropertyGridPropertyValidator propertyGridPropertyValidator = Validator;
			if (propertyGridPropertyValidator == null && ParentCollection != null && ParentCollection.OwnerGrid != null)
			{
				propertyGridPropertyValidator = ParentCollection.OwnerGrid.PropertyValidator;
			}
			string text = null;
			if (propertyGridPropertyValidator != null)
			{
				text = propertyGridPropertyValidator.Validate(this);
			}
			// The callback is consulted only when the validator produced no message; any non-empty
			// message becomes an exception that the Value setter uses to roll back.
			if (string.IsNullOrEmpty(text) && ValidationCallback != null)
			{
				text = ValidationCallback(this);
			}
			if (!string.IsNullOrEmpty(text))
			{
				throw new InvalidOperationException(text);
			}
		}

		private bool RefreshValueFromSource()
		{
			bool result = false;
			if (Property != null)
			{
				object obj = null;
				if (Target != null)
				{
					obj = Property.GetValue(Target);
				}
				else if (Targets != null && Targets.Count > 0)
				{
					// In multi-target mode, the value shown comes from the first target.
					obj = Property.GetValue(Targets[0]);
				}
				if (obj != null)
				{
					result = !obj.Equals(_value);
				}
				else
				{
					result = _value != null;
				}
				_value = obj;
			}
			return result;
		}

		private void UpdateFromSubProperty(PropertyGridProperty subProperty)
		{
			// Value types are copies, so the child field is set on a boxed copy and the whole
			// struct is then written back to the target.
			if (PropertyType.IsValueType)
			{
				DependencyPropertyDescriptor dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(Property);
				if (dependencyPropertyDescriptor != null)
				{
					DependencyObject dependencyObject = (DependencyObject)Target;
					if (DependencyExtensions.IsUnsetValue(dependencyPropertyDescriptor.DependencyProperty, dependencyObject, true))
					{
						// When the dependency property has no value set, a default struct is built
						// and gets only the edited field.
						object obj = Activator.CreateInstance(PropertyType);
						subProperty.Property.SetValue(obj, subProperty.Value);
						dependencyObject.SetValue(dependencyPropertyDescriptor.DependencyProperty, obj);
						_value = obj;
					}
					else
					{
						subProperty.Property.SetValue(Value, subProperty.Value);
						// Clearing first means the following SetValue is not treated as storing an
						// unchanged value.
						dependencyObject.ClearValue(dependencyPropertyDescriptor.DependencyProperty);
						dependencyObject.SetValue(dependencyPropertyDescriptor.DependencyProperty, Value);
					}
				}
				else
				{
					object obj2 = Value;
					subProperty.Property.SetValue(obj2, subProperty.Value);
					Property.SetValue(Target, obj2);
					_value = obj2;
				}
			}
			else
			{
				if (Value == null)
				{
					// A null reference-type parent gets a default instance first; if it has no
					// parameterless constructor, the edit is dropped.
					CreateDefaultInstance();
				}
				if (Value != null)
				{
					subProperty.Property.SetValue(Value, subProperty.Value);
				}
			}
			OnPropertyChanged("Value");
			if (IsSubProperty && _parentProperty != null)
			{
				// Repeats up the chain; only the root notifies the collection, using its own name.
				_parentProperty.UpdateFromSubProperty(this);
			}
			else if (_parentCollection != null)
			{
				_parentCollection.NotifyValueChanged(Property.Name);
			}
		}

		private void CreateDefaultInstance()
		{
			ConstructorInfo constructor = PropertyType.GetConstructor(Type.EmptyTypes);
			if (constructor != null)
			{
				Value = constructor.Invoke(null);
			}
		}

		private void ApplyPropertyDefinition()
		{
			PropertyDefinition propertyDefinition = PropertyDefinition;
			if (propertyDefinition == null)
			{
				return;
			}
			if (propertyDefinition.DisplayNameOverride != null)
			{
				DisplayName = PropertyDefinition.DisplayNameOverride;
			}
			if (propertyDefinition.CategoryOverride != null)
			{
				Category = PropertyDefinition.CategoryOverride;
			}
			if (propertyDefinition.SortStringOverride != null)
			{
				// Unlike the display name and category, sort strings are reset to null when the
				// override is absent, so SortString falls back to DisplayName.
				_sortString = PropertyDefinition.SortStringOverride;
			}
			else
			{
				_sortString = null;
			}
			if (propertyDefinition.CategorySortStringOverride != null)
			{
				_categorySortString = PropertyDefinition.CategorySortStringOverride;
			}
			else
			{
				_categorySortString = null;
			}
			if (propertyDefinition.DescriptionOverride != null)
			{
				Description = PropertyDefinition.DescriptionOverride;
			}
			if (propertyDefinition.TypeConverterOverride != null)
			{
				TypeConverter = PropertyDefinition.TypeConverterOverride;
			}
			if (propertyDefinition.EditorDescriptorOverride != null)
			{
				EditorDescriptor = PropertyDefinition.EditorDescriptorOverride;
			}
			// Show changes only when the override is explicitly set and non-null; an unset
			// override leaves visibility as it is.
			if (!DependencyExtensions.IsUnsetValue(PropertyDefinition.ShowPropertyOverrideProperty, propertyDefinition, true))
			{
				bool? showPropertyOverride = PropertyDefinition.ShowPropertyOverride;
				if (showPropertyOverride.HasValue)
				{
					Show = PropertyDefinition.ShowPropertyOverride.Value;
				}
			}
			if (PropertyDefinition.AllowResetOverride.HasValue)
			{
				AllowReset = PropertyDefinition.AllowResetOverride.Value;
			}
		}

		private void OnPropertyDefinitionChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ApplyPropertyDefinition();
		}

		private void ExecuteReset(object parameter)
		{
			Reset();
		}

		private bool CanExecuteReset(object parameter)
		{
			return CanReset();
		}
	}
}
