using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Describes how EditingContentControl edits a value of one type: the editor style, the text
    /// conversion, mask, format and validation. Derived settings add type-specific options.
    /// </summary>
    public class EditorSettings : INotifyPropertyChanged
    {
        private static readonly PropertyToStringValueConverter _DefaultConverter = new PropertyToStringValueConverter();

        private Type _propertyType;
        private IValueConverter _toStringValueConverter;
        private string _stringFormat;
        private string _mask;
        private Style _editorStyle;
        private bool _isInCellEditingEnabled = true;
        private bool _isButtonHighlightedOnMouseOver;
        private bool _alwaysShowTextBox;
        private string _nullValueDisplayString;
        private IList _autoCompleteList;
        private readonly ObservableCollection<ValidationRule> _validationRules = new ObservableCollection<ValidationRule>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Type of the edited value; EditingContentControl fills it from the first content when unset.
        /// </summary>
        public Type PropertyType
        {
            get { return _propertyType; }
            set
            {
                if (_propertyType != value)
                {
                    _propertyType = value;
                    OnPropertyChanged("PropertyType");
                }
            }
        }

        /// <summary>
        /// Converts the value to its text and back; a shared type-converter based one when not set.
        /// </summary>
        public IValueConverter ToStringValueConverter
        {
            get { return _toStringValueConverter ?? _DefaultConverter; }
            set
            {
                _toStringValueConverter = value;
                OnPropertyChanged("ToStringValueConverter");
            }
        }

        /// <summary>
        /// Format of the displayed value, e.g. "{0:N2}".
        /// </summary>
        public string StringFormat
        {
            get { return _stringFormat; }
            set
            {
                if (_stringFormat != value)
                {
                    _stringFormat = value;
                    OnPropertyChanged("StringFormat");
                }
            }
        }

        /// <summary>
        /// MaskedTextProvider mask the typed text must complete; null or empty for none.
        /// </summary>
        public string Mask
        {
            get { return _mask; }
            set
            {
                if (_mask != value)
                {
                    _mask = value;
                    OnPropertyChanged("Mask");
                }
            }
        }

        /// <summary>
        /// Style of the editor; when set, GetEditorStyle returns it.
        /// </summary>
        public Style EditorStyle
        {
            get { return _editorStyle; }
            set
            {
                if (_editorStyle != value)
                {
                    _editorStyle = value;
                    OnPropertyChanged("EditorStyle");
                }
            }
        }

        /// <summary>
        /// Whether the value may be typed in place.
        /// </summary>
        public bool IsInCellEditingEnabled
        {
            get { return _isInCellEditingEnabled; }
            set
            {
                if (_isInCellEditingEnabled != value)
                {
                    _isInCellEditingEnabled = value;
                    OnPropertyChanged("IsInCellEditingEnabled");
                }
            }
        }

        /// <summary>
        /// Whether the editor's button is highlighted while the pointer is over the editor.
        /// </summary>
        public bool IsButtonHighlightedOnMouseOver
        {
            get { return _isButtonHighlightedOnMouseOver; }
            set
            {
                if (_isButtonHighlightedOnMouseOver != value)
                {
                    _isButtonHighlightedOnMouseOver = value;
                    OnPropertyChanged("IsButtonHighlightedOnMouseOver");
                }
            }
        }

        /// <summary>
        /// Whether the text box is shown while not editing too.
        /// </summary>
        public bool AlwaysShowTextBox
        {
            get { return _alwaysShowTextBox; }
            set
            {
                if (_alwaysShowTextBox != value)
                {
                    _alwaysShowTextBox = value;
                    OnPropertyChanged("AlwaysShowTextBox");
                }
            }
        }

        /// <summary>
        /// Text shown for a null value.
        /// </summary>
        public string NullValueDisplayString
        {
            get { return _nullValueDisplayString; }
            set
            {
                if (_nullValueDisplayString != value)
                {
                    _nullValueDisplayString = value;
                    OnPropertyChanged("NullValueDisplayString");
                }
            }
        }

        /// <summary>
        /// Values offered while typing.
        /// </summary>
        public IList AutoCompleteList
        {
            get { return _autoCompleteList; }
            set
            {
                if (_autoCompleteList != value)
                {
                    _autoCompleteList = value;
                    OnPropertyChanged("AutoCompleteList");
                }
            }
        }

        /// <summary>
        /// Extra rules the typed value must pass.
        /// </summary>
        public ObservableCollection<ValidationRule> ValidationRules
        {
            get { return _validationRules; }
        }

        /// <summary>
        /// The editor style for element: EditorStyle when set, else the default boolean or enum
        /// editor style for those property types, else null.
        /// </summary>
        public virtual Style GetEditorStyle(FrameworkElement element)
        {
            if (EditorStyle != null)
                return EditorStyle;
            Type type = PropertyType;
            if (type == null || element == null)
                return null;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(bool))
                return element.TryFindResource(EditingContentControl.DefaultBooleanEditorStyleKey) as Style;
            if (type.IsEnum)
                return element.TryFindResource(EditingContentControl.DefaultEnumEditorStyleKey) as Style;
            return null;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Converts through the TypeConverter of the settings' PropertyType (the converter parameter
        /// is the EditorSettings), falling back to ToString and IConvertible.
        /// </summary>
        protected internal class PropertyToStringValueConverter : IValueConverter
        {
            public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                {
                    EditorSettings nullSettings = parameter as EditorSettings;
                    return nullSettings != null ? nullSettings.NullValueDisplayString : null;
                }
                if (value is string)
                    return value;
                TypeConverter converter = TypeDescriptor.GetConverter(value);
                if (converter != null && converter.CanConvertTo(typeof(string)))
                    return converter.ConvertTo(null, culture, value, typeof(string));
                return value.ToString();
            }

            public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                    return null;
                EditorSettings settings = parameter as EditorSettings;
                Type type = settings != null && settings.PropertyType != null ? settings.PropertyType : targetType;
                if (type == null || type.IsInstanceOfType(value))
                    return value;
                Type underlying = Nullable.GetUnderlyingType(type);
                string text = value as string;
                if (underlying != null && string.IsNullOrEmpty(text))
                    return null;
                TypeConverter converter = TypeDescriptor.GetConverter(type);
                if (converter != null && converter.CanConvertFrom(value.GetType()))
                    return converter.ConvertFrom(null, culture, value);
                if (value is IConvertible)
                    return System.Convert.ChangeType(value, underlying ?? type, culture);
                return value;
            }
        }
    }
}
