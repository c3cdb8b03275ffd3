using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Lists the values of an enum property (or of an enum type) for the enum editors, each with the
    /// name the property's descriptor gives it.
    /// </summary>
    internal class EnumEditorValuesListConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var property = value as PropertyGridProperty;
            Type enumType = property != null ? EnumEditorDescriptor.GetEnumType(property) : value as Type;
            if (enumType != null && !enumType.IsEnum)
                enumType = Nullable.GetUnderlyingType(enumType);
            if (enumType == null || !enumType.IsEnum)
                return null;

            var descriptor = property != null ? property.EditorDescriptor as EnumEditorDescriptor : null;
            IList displayNames = descriptor != null ? descriptor.DisplayNames : null;
            Array values = enumType.GetEnumValues();
            List<EnumPickerValue> list = new List<EnumPickerValue>(values.Length);
            foreach (Enum enumValue in values)
            {
                list.Add(new EnumPickerValue
                {
                    Value = enumValue,
                    DisplayName = EnumEditorDescriptor.GetEnumDisplayName(enumType, System.Convert.ToInt32(enumValue), displayNames, values)
                });
            }
            return list;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Edits enums, optionally with custom display names matched by position to the enum's declared
    /// values.
    /// </summary>
    public class EnumEditorDescriptor : ValueTypeEditorDescriptor
    {
        private IList _Names;

        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumEditorDescriptor"/> class.
        /// </summary>
        public EnumEditorDescriptor()
            : this(false, EditorType.DropDown, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumEditorDescriptor"/> class.
        /// Enables specifying custom display names.
        /// </summary>
        /// <param name="displayNames">The custom display names for the enum values.</param>
        public EnumEditorDescriptor(params string[] displayNames)
            : this(false, EditorType.DropDown, displayNames)
        {
        }

        #endregion

        EditorType _EditorType = (EditorType)(-1);

        /// <summary>
        /// Creates new instance of the EnumEditorDescriptor object.
        /// </summary>
        /// <param name="enableInCellEditing">Specifies whether editor can be displayed in-cell.</param>
        /// <param name="type">Specifies the editor used for Enum values.</param>
        /// <param name="displayNames">Provides strings displayed for enum values.</param>
        public EnumEditorDescriptor(bool enableInCellEditing, EditorType type, params string[] displayNames)
            : base(enableInCellEditing)
        {
            // Constructors always set Type, so the -1 "unset" state never survives construction
            // and MergeFrom never copies a type.
            Type = type;
            _Names = displayNames;
            // The separator is used between names when several flag values are shown.
            SeparatorToken = ", ";
        }

        /// <summary>
        /// Gets the style used to represent the property value.
        /// </summary>
        /// <param name="property">The <see cref="PropertyGridItem"/> to get the style for.</param>
        /// <returns>The style used to represent the property value.</returns>
        public override Style GetEditorStyle(PropertyGridItem property)
        {
            if (property == null)
                return null;

            return property.TryFindResource(PropertyGridEditor.DefaultEnumEditorStyleKey) as Style;
        }

        /// <summary>
        /// Prepares the editing element.
        /// </summary>
        /// <param name="editor">The <see cref="PropertyGridEditor"/> to prepare.</param>
        protected internal override void PrepareEditor(PropertyGridEditor editor)
        {
            if (AutoComplete != AutoCompleteOptions.None)
            {
                EnableInCellEditing = true;

                if (AutoCompleteList == null)
                {
                    AutoCompleteList = GetAutocompleteList(editor);
                }
            }

            Type enumType = GetEnumType(editor.Property);
            bool isFlaggable = enumType != null && enumType.GetCustomAttributes(typeof(FlagsAttribute), true).Count() > 0;

            // Flags enums allow multiple selections, so the drop-down stays open on click.
            editor.DropDownClosesOnClick = !isFlaggable;

            base.PrepareEditor(editor);
        }

        internal override void MergeFrom(EditorDescriptor descriptor)
        {
            EnumEditorDescriptor enumDescriptor = descriptor as EnumEditorDescriptor;
            if (enumDescriptor != null && _EditorType == (EditorType)(-1))
                _EditorType = enumDescriptor.Type;
            
            base.MergeFrom(descriptor);
        }

        /// <summary>
        /// Gets or sets the editing type for the property.
        /// </summary>
        public EditorType Type
        {
            get
            {
                if (_EditorType == (EditorType)(-1))
                    _EditorType = EditorType.DropDown;
                return _EditorType;
            }
            set
            {
                _EditorType = value;
            }
        }

        /// <summary>
        /// Gets custom strings displayed for enum type.
        /// </summary>
        public IList DisplayNames
        {
            get
            {
                if (_Names == null)
                    _Names = new List<string>();
                return _Names;
            }
            set
            {
                _Names = value;
            }
        }

        /// <summary>
        /// Gets or sets the token used to seperate the enum value names.
        /// </summary>
        public string SeparatorToken { get; set; }

        private IList GetAutocompleteList(PropertyGridEditor editor)
        {
            Type enumType = GetEnumType(editor.Property);
            if (enumType == null) return DisplayNames;
            var values = (Array)enumType.GetEnumValues();
            List<string> names = new List<string>(values.Length);
            // Each value is converted to int, so enums with another underlying type (byte, long) are
            // listed too.
            foreach (Enum value in values)
            {
                names.Add(GetEnumDisplayName(enumType, System.Convert.ToInt32(value), DisplayNames, values));
            }

            return names;
        }

        internal static Type GetEnumType(PropertyGridProperty property)
        {
            Type propertyType = property != null ? property.PropertyType : null;
            if (propertyType != null && !propertyType.IsEnum)
            {
                if (propertyType.IsNullable())
                {
                    propertyType = Nullable.GetUnderlyingType(propertyType);
                    if (!propertyType.IsEnum)
                        propertyType = null;
                }
                else
                    propertyType = null;
            }
            return propertyType;
        }
        internal static string GetEnumDisplayName(Type enumType, int enumValueIndex, IList displayNames, Array enumValues)
        {
            if (displayNames != null)
            {
                // A display name is chosen by the value's position in the declared values, not by
                // its number. Names beyond the list fall back.
                int index = Array.IndexOf(enumValues, Enum.ToObject(enumType, enumValueIndex));
                if (index >= 0 && index < displayNames.Count)
                {
                    return (string)displayNames[index];
                }
            }

            // The Description attribute is preferred over the raw name. A value that is not
            // defined gives a null name, and GetField then throws.
            string name = enumType.GetEnumName(enumValueIndex);
            var field = enumType.GetField(name);
            DescriptionAttribute descriptionAttribute = field.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault() as DescriptionAttribute;
            if (descriptionAttribute != null)
                return descriptionAttribute.Description;
            return name;
        }
        /// <summary>
        /// Specifies the editing technique for enum value.
        /// </summary>
        public enum EditorType
        {
            /// <summary>
            /// Specifies that the enum value will be edited as a drop-down list.
            /// For flaggable enum multiple enum values can be selected similar to in Visual Studio.
            /// </summary>
            DropDown,

            /// <summary>
            /// Specifies that the enum value will be edited in a in-cell DropDown.
            /// </summary>
            InLine
        }
    }
}
