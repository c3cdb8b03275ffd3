using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Base class for property editor settings for standard type editors.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class, Inherited = true)]
    public class EditorDescriptor : Attribute
    {
        /// <summary>
        /// Each bit records that the matching setting was assigned explicitly. This lets
        /// PrepareEditor and MergeFrom skip defaults that were never set.
        /// </summary>
        private byte _PropertyFlags;
        bool _EnableInCellEditing, _CommitOnValueChanged, _AlwaysShowInCellTextBox;
        #region Protected Fields

        /// <summary>
        /// Provides default implementation of IValueConverter.
        /// </summary>
        private static PropertyToStringValueConverter _NullableConverter = new PropertyToStringValueConverter();

        /// <summary>
        /// Holds custom property value converter.
        /// </summary>
        protected IValueConverter _ValueConverter = null;
        #endregion
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the EditorDescriptor class.
        /// </summary>
        public EditorDescriptor()
        {
        }

        /// <summary>
        /// Initializes a new instance of the EditorDescriptor class.
        /// </summary>
        /// <param name="enableInCellEditing">Specifies whether in-cell editing is enabled.</param>
        public EditorDescriptor(bool enableInCellEditing)
        {
            EnableInCellEditing = enableInCellEditing;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Gets the style used to represent the property value.
        /// </summary>
        /// <param name="property">The <see cref="PropertyGridItem"/> to get the style for.</param>
        /// <returns>The style used to represent the property value.</returns>
        public virtual Style GetEditorStyle(PropertyGridItem property)
        {
            return null;
        }

        /// <summary>
        /// Prepares the editing element.
        /// </summary>
        /// <param name="editor">The <see cref="PropertyGridEditor"/> to prepare.</param>
        protected internal virtual void PrepareEditor(PropertyGridEditor editor)
        {
            // Only settings that were assigned are pushed to the editor; the editor's own defaults
            // are left alone otherwise.
            if ((_PropertyFlags & (byte)EditorDescriptorFlags.EnableInCellEditing) == (byte)EditorDescriptorFlags.EnableInCellEditing)
                editor.IsInCellEditingEnabled = EnableInCellEditing;
            if ((_PropertyFlags & (byte)EditorDescriptorFlags.CommitOnValueChanged) == (byte)EditorDescriptorFlags.CommitOnValueChanged)
                editor.CommitOnValueChanged = CommitOnValueChanged;
            if ((_PropertyFlags & (byte) EditorDescriptorFlags.ShowInCellTextBox) == (byte) EditorDescriptorFlags.ShowInCellTextBox)
                editor.AlwaysShowInCellTemplate = AlwaysShowInCellTextBox;
        }

        internal virtual void MergeFrom(EditorDescriptor descriptor)
        {
            // A setting is copied only when this descriptor never assigned it and the other one
            // did. Assigning it here also marks it as set.
            if ((_PropertyFlags & (byte) EditorDescriptorFlags.EnableInCellEditing) != (byte) EditorDescriptorFlags.EnableInCellEditing &&
                (descriptor._PropertyFlags & (byte) EditorDescriptorFlags.EnableInCellEditing) ==
                (byte) EditorDescriptorFlags.EnableInCellEditing)
            {
                EnableInCellEditing = descriptor._EnableInCellEditing;
            }
            if ((_PropertyFlags & (byte)EditorDescriptorFlags.CommitOnValueChanged) != (byte)EditorDescriptorFlags.CommitOnValueChanged &&
                (descriptor._PropertyFlags & (byte) EditorDescriptorFlags.CommitOnValueChanged) == (byte) EditorDescriptorFlags.CommitOnValueChanged)
            {
                CommitOnValueChanged = descriptor.CommitOnValueChanged;
            }
            if ((_PropertyFlags & (byte) EditorDescriptorFlags.ShowInCellTextBox) != (byte) EditorDescriptorFlags.ShowInCellTextBox &&
                (descriptor._PropertyFlags & (byte) EditorDescriptorFlags.ShowInCellTextBox) == (byte) EditorDescriptorFlags.ShowInCellTextBox)
            {
                AlwaysShowInCellTextBox = descriptor.AlwaysShowInCellTextBox;
            }
        }
        #endregion
        #region Properties
        
        /// <summary>
        /// Gets the <see cref="IValueConverter"/> to use to convert the property value to a string.
        /// </summary>
        public virtual IValueConverter ToStringValueConverter
        {
            get
            {
                // Falls back to one shared default converter; assigning null restores that
                // fallback on the next read.
                if (_ValueConverter == null)
                {
                    _ValueConverter = _NullableConverter;
                }
                return _ValueConverter;
            }
            set
            {
                _ValueConverter = value;
            }
        }

        /// <summary>
        /// Gets or sets whether in-cell editing is enabled.
        /// </summary>
        public bool EnableInCellEditing
        {
            get { return _EnableInCellEditing; }
            // Any assignment marks the setting as explicit, even when the value equals the default
            // false.
            set { _PropertyFlags |= (byte)EditorDescriptorFlags.EnableInCellEditing; _EnableInCellEditing = value; }
        }

        /// <summary>
        /// Gets or sets whether editors for this property commit the value as soon as it changes.
        /// </summary>
        public bool CommitOnValueChanged
        {
            get { return _CommitOnValueChanged; }
            set { _PropertyFlags |= (byte)EditorDescriptorFlags.CommitOnValueChanged; _CommitOnValueChanged = value; }
        }

        /// <summary>
        /// Gets or sets whether property editor is always displayed in-cell as TextBox.
        /// </summary>
        public bool AlwaysShowInCellTextBox
        {
            get { return _AlwaysShowInCellTextBox; }
            set { _PropertyFlags |= (byte)EditorDescriptorFlags.ShowInCellTextBox; _AlwaysShowInCellTextBox = value; }
        }

        /// <summary>
        /// Gets or sets the string displayed by editor. After the string has
        /// been reduced the string is inserted into the format specification
        /// placeholder.
        /// </summary>
        public string StringFormat { get; set; }

        /// <summary>
        /// Gets or sets editing value auto-complete mode. If set to other value except AutoCompleteOptions.None AutoCompleteList needs to be provided.
        /// </summary>
        public virtual AutoCompleteOptions AutoComplete { get; set; }

        /// <summary>
        /// Gets or sets list of values to use if auto-complete editing. 
        /// </summary>
        public IList AutoCompleteList { get; set; }
        #endregion
        #region EditorDescriptorFlags

        /// <summary>
        /// The bits must stay distinct powers of two that fit in a byte.
        /// </summary>
        [Flags]
        private enum EditorDescriptorFlags : byte
        {
            EnableInCellEditing = 1,
            CommitOnValueChanged = 2,
            ShowInCellTextBox = 4
        }
        #endregion
        protected class PropertyToStringValueConverter : IValueConverter
        {
            #region IValueConverter Members

            public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // A null value passes through and strings are returned unchanged.
                if (value == null)
                    return null;

                if (value is string)
                    return value;

                ITypeDescriptorContext context = null;
                // A direct cast, so a parameter that is not a PropertyGridProperty throws instead
                // of skipping the converter.
                PropertyGridProperty gridProperty = (PropertyGridProperty)parameter;
                if (gridProperty != null)
                {
                    TypeConverter converter = gridProperty.TypeConverter;
                    // A property-specific converter gets a context; the fallback converter for the
                    // value's type gets none.
                    if (converter != null)
                    {
                        context = new PropertyGridContext(gridProperty);
                    }
                    else
                    {
                        converter = TypeDescriptor.GetConverter(value);
                    }

                    if (converter != null)
                    {
                        // Conversion failures are swallowed so that later attempts, and finally
                        // ToString, still run.
                        if (converter.CanConvertTo(context, typeof (string)))
                        {
                            try
                            {
                                return converter.ConvertTo(context, culture, value, typeof(string));
                            }
                            catch
                            {
                            }
                        }

                        if (converter.CanConvertTo(typeof(string)))
                        {
                            try
                            {
                                return converter.ConvertTo(value, typeof(string));
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                return value.ToString();
            }

            public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                    return null;

                object returnValue = null;
                ITypeDescriptorContext context = null;
                PropertyGridProperty gridProperty = (PropertyGridProperty)parameter;
                // Unlike Convert, this dereferences the parameter without a null check.
                TypeConverter converter = gridProperty.TypeConverter;

                if (converter != null)
                {
                    context = new PropertyGridContext(gridProperty);
                }
                else
                {
                    converter = TypeDescriptor.GetConverter(gridProperty.PropertyType);
                }

                try
                {
                    if (converter != null)
                    {
                        bool converted = false;
                        if (converter.CanConvertFrom(context, value.GetType()))
                        {
                            try
                            {
                                // The culture is passed as null, and the culture parameter is not
                                // used.
                                returnValue = converter.ConvertFrom(context, null, value);
                                converted = true;
                            }
                            catch
                            {
                            }
                        }
                        // This runs only when the context conversion above did not succeed, and its
                        // exception is not caught.
                        if (!converted)
                            returnValue = converter.ConvertFrom(value);
                    }
                    else if (value.GetType().GetInterface("IConvertible") != null)
                    {
                        // Used only when no converter is found at all.
                        returnValue = System.Convert.ChangeType(value, targetType);
                    }
                }
                catch
                {
                    throw;
                }

                return returnValue;
            }
            #endregion
            #region TypeConverterContext

            /// <summary>
            /// A minimal context that exposes the property's descriptor and value. Only
            /// PropertyGridProperty is offered as a service.
            /// </summary>
            private class PropertyGridContext : ITypeDescriptorContext
            {
                public PropertyGridContext(PropertyGridProperty gridProperty)
                {
                    _gridProperty = gridProperty;
                    if (gridProperty != null)
                    {
                        Instance = gridProperty.Value;
                        PropertyDescriptor = gridProperty.Property;
                    }
                }

                private PropertyGridProperty _gridProperty;

                public object GetService(Type serviceType)
                {
                    if (serviceType == typeof (PropertyGridProperty))
                        return _gridProperty;
                    return null;
                }

                public IContainer Container
                {
                    get { return null; }
                }

                public void OnComponentChanged()
                {
                }

                public bool OnComponentChanging()
                {
                    // Returning false vetoes any change notification made through this context.
                    return false;
                }

                /// <summary>
                /// Gets the value of the instance on which the custom attribute is declared.
                /// </summary>
                public object Instance { get; private set; }

                /// <summary>
                /// Gets the property descriptor that describes the property.
                /// </summary>
                public PropertyDescriptor PropertyDescriptor { get; private set; }
            }

            #endregion
        }
    }
}
