using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Builds the choice list for the boolean drop-down. The null entry comes first, and only for
    /// nullable properties.
    /// </summary>
    internal class BooleanEditorValuesListConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null return leaves the list empty when the bound item is not a boolean property.
            var descriptor = value as PropertyGridProperty;
            if (descriptor == null)
                return null;

            var booleanDescriptor = descriptor.EditorDescriptor as BooleanEditorDescriptor;
            if (booleanDescriptor == null)
                return null;

            List<Tuple<bool?, string>> list = new List<Tuple<bool?, string>>();
            if (descriptor.IsNullable)
                list.Add(new Tuple<bool?, string>(null, booleanDescriptor.NullValueDisplayString));
            list.Add(new Tuple<bool?, string>(true, booleanDescriptor.DisplayNameTrue));
            list.Add(new Tuple<bool?, string>(false, booleanDescriptor.DisplayNameFalse));

            return list;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Represents a descriptor that can be used to describe boolean editing.
    /// </summary>
    public class BooleanEditorDescriptor : ValueTypeEditorDescriptor
    {
        #region Private Fields

        /// <summary>
        /// One converter instance is shared by every boolean descriptor; it reads the labels from
        /// the descriptor of the property it is passed.
        /// </summary>
        private static BooleanDisplayConverter _FalseTrueConverter;

        /// <summary>
        /// -1 marks the type as not yet chosen. This lets MergeFrom and the label setters tell it
        /// apart from an explicit InLineCheckBox.
        /// </summary>
        EditorType _EditorType = (EditorType)(-1);

        private string _DisplayNameFalse  = Boolean.FalseString;
        private string _DisplayNameTrue = Boolean.TrueString;
        #endregion
        #region Overrides

        /// <summary>
        /// Gets the style used to represent the property value.
        /// </summary>
        /// <param name="property">The <see cref="PropertyGridItem"/> to get the style for.</param>
        /// <returns>The style used to represent the property value.</returns>
        public override Style GetEditorStyle(PropertyGridItem property)
        {
            if (property == null)
                return null;

            return property.TryFindResource(PropertyGridEditor.DefaultBooleanEditorStyleKey) as Style;
        }

        /// <summary>
        /// Prepares the editing element.
        /// </summary>
        /// <param name="editor">The <see cref="PropertyGridEditor"/> to prepare.</param>
        protected internal override void PrepareEditor(PropertyGridEditor editor)
        {
            // Auto-complete needs in-cell text entry. The list is built only once, from whatever
            // labels exist at that moment.
            if (AutoComplete != AutoCompleteOptions.None)
            {
                EnableInCellEditing = true;

                if (AutoCompleteList == null)
                {
                    AutoCompleteList = GetAutoCompleteList();
                }
            }

            base.PrepareEditor(editor);
        }
        internal override void MergeFrom(EditorDescriptor descriptor)
        {
            BooleanEditorDescriptor boolDescriptor = descriptor as BooleanEditorDescriptor;
            if (boolDescriptor == null)
                return;

            // Merging fills only what this instance left unset; values set here take precedence
            // over the merged descriptor.
            if (_EditorType == (EditorType) (-1))
                _EditorType = boolDescriptor.Type;

            // The label fields start as the Boolean strings, so they become null only if null is
            // assigned; only then are they taken from the merged descriptor.
            if (_DisplayNameTrue == null)
                _DisplayNameTrue = boolDescriptor.DisplayNameTrue;

            if (_DisplayNameFalse == null)
                _DisplayNameFalse = boolDescriptor.DisplayNameFalse;
        }

        /// <summary>
        /// Gets the <see cref="IValueConverter"/> to use to convert the property value to a string.
        /// </summary>
        public override IValueConverter ToStringValueConverter
        {
            get
            {
                // Only the drop-down shows custom labels. A converter assigned explicitly is never
                // replaced.
                if (Type == EditorType.DropDown && _ValueConverter == null)
                {
                    if (_FalseTrueConverter == null)
                        _FalseTrueConverter = new BooleanDisplayConverter();
                    _ValueConverter = _FalseTrueConverter;
                }
                // The base getter falls back to the default converter when none was set here.
                return base.ToStringValueConverter;
            }
        }
        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the editing type for the property.
        /// </summary>
        public EditorType Type
        {
            get
            {
                // Reading Type locks in InLineCheckBox. From then on, setting a label no longer
                // switches the editor to DropDown, and MergeFrom no longer copies a type.
                if (_EditorType == (EditorType)(-1))
                    _EditorType = EditorType.InLineCheckBox;
                return _EditorType;
            }
            set
            {
                _EditorType = value;
            }
        }

        /// <summary>
        /// Gets or sets the displayed name for the "true" boolean value.
        /// </summary>
        public string DisplayNameTrue
        {
            get
            {
                return _DisplayNameTrue;
            }
            set
            {
                _DisplayNameTrue = value;
                // Setting a non-empty label before any type is chosen implies a drop-down, since
                // the check box cannot show labels.
                if (!string.IsNullOrEmpty(value) && _EditorType == (EditorType) (-1))
                    _EditorType = EditorType.DropDown;
            }
        }

        /// <summary>
        /// Gets or sets the displayed name for the "false" boolean value.
        /// </summary>
        public string DisplayNameFalse
        {
            get
            {
                return _DisplayNameFalse;
            }
            set
            {
                _DisplayNameFalse = value;
                if (!string.IsNullOrEmpty(value) && _EditorType == (EditorType) (-1))
                    _EditorType = EditorType.DropDown;
            }
        }

        #endregion
        #region Methods

        private IList GetAutoCompleteList()
        {
            return new List<string>() {DisplayNameTrue, DisplayNameFalse};
        }
        #endregion
        #region BooleanDisplayConverter

        /// <summary>
        /// Converts boolean values to and from their displayed names.
        /// </summary>
        private class BooleanDisplayConverter : PropertyToStringValueConverter
        {
            /// <summary>
            /// A null value shows the null display string; any other value must be a bool.
            /// </summary>
            public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                PropertyGridProperty gridProperty = parameter as PropertyGridProperty;
                if (gridProperty != null)
                {
                    BooleanEditorDescriptor desc = gridProperty.EditorDescriptor as BooleanEditorDescriptor;
                    if (desc != null)
                    {
                        if (value == null)
                            return desc.NullValueDisplayString;
                        if ((bool)value)
                            return desc.DisplayNameTrue;
                        return desc.DisplayNameFalse;
                    }
                }

                return base.Convert(value, targetType, parameter, culture);
            }

            public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                PropertyGridProperty gridProperty = parameter as PropertyGridProperty;
                if (gridProperty != null)
                {
                    BooleanEditorDescriptor desc = gridProperty.EditorDescriptor as BooleanEditorDescriptor;
                    if (desc != null)
                    {
                        // Text matching is exact and case-sensitive. The true label is checked
                        // first, so if the labels are equal, true wins.
                        string text = (string)value;
                        if (text == desc.DisplayNameTrue)
                            return true;
                        if (text == desc.DisplayNameFalse)
                            return false;
                        if (text == desc.NullValueDisplayString)
                            return null;
                    }
                }

                // Text matching no label falls back to type-converter parsing.
                return base.ConvertBack(value, targetType, parameter, culture);
            }
        }
        #endregion
        #region EditorType enum

            /// <summary>
            /// Specifies the editing technique for a boolean value.
            /// </summary>
            public enum EditorType
            {
                /// <summary>
                /// Specifies that the boolean value will be edited as a CheckBox in-line in the grid.
                /// </summary>
                InLineCheckBox,

                /// <summary>
                /// Specifies that the boolean value will be edited as a drop-down list.
                /// </summary>
                DropDown,
            }
            #endregion
    }
}
