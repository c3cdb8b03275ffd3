/*
 * A value is chosen from the PossibleValues list; that list also becomes the AutoCompleteList when
 * none has been set. The nested converter turns edited text back into the first possible value
 * whose ToString matches the text. The editor style comes from the base class or, failing that,
 * from the default selector style resource. Type records DropDown or InLine without raising change
 * notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Provides selection of a value from a list of possible values.
    /// </summary>
    public class SelectorEditorSettings : EditorSettings
    {
        public SelectorEditorSettings()
        {
            ToStringValueConverter = new SelectorValueConverter();
        }

        private EditorType _Type;
        public enum EditorType
        {
            DropDown,
            InLine
        }

        public EditorType Type
        {
            get { return _Type; }
            set
            {
                _Type = value;
            }
        }

        private IList _PossibleValues;
        /// <summary>
        /// Gets or sets possible values to select from. 
        /// </summary>
        public IList PossibleValues
        {
            get
            {
                // Assigns through the setter, so the new empty list also becomes AutoCompleteList
                // when that is still null.
                if (_PossibleValues == null)
                    PossibleValues = new List<object>();
                return _PossibleValues;
            }
            set
            {
                _PossibleValues = value;
                // AutoCompleteList is filled only while it is null, so a later PossibleValues
                // assignment does not replace a list already set, including one taken from an
                // earlier PossibleValues.
                if (AutoCompleteList == null)
                    AutoCompleteList = _PossibleValues;
            }
        }

        private class SelectorValueConverter : EditorSettings.PropertyToStringValueConverter
        {
            public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Without SelectorEditorSettings as the converter parameter, there is no list to
                // search, so the base conversion is used.
                SelectorEditorSettings selectorEditorSettings = parameter as SelectorEditorSettings;
                if (selectorEditorSettings == null)
                    return base.ConvertBack(value, targetType, parameter, culture);
                string s = value as string;
                // Non-string input converts back to null.
                if (s == null)
                    return null;
                foreach (object value1 in selectorEditorSettings.PossibleValues)
                {
                    // String == is an ordinal, case-sensitive match, and the first match wins; for
                    // example, with possible values 1 and 2, the text "2" returns the int 2, while
                    // text with no match goes to the base conversion.
                    if (value1.ToString() == s)
                        return value1;
                }
                return base.ConvertBack(value, targetType, parameter, culture);
            }
        }

        public override System.Windows.Style GetEditorStyle(System.Windows.FrameworkElement element)
        {
            System.Windows.Style style = base.GetEditorStyle(element);
            if (style == null)
                style = element.TryFindResource(EditingContentControl.DefaultSelectorEditorStyleKey) as System.Windows.Style;
            return style;
        }
    }

}
