/*
 * Five editor-settings classes each pick an editor Style: GetEditorStyle asks the base class first
 * and, if that yields null, looks up a default resource from the element by a key on
 * EditingContentControl, except for DataFormEditorSettings, which reads EditorStyle directly.
 * NumericEditorSettings holds spin timing and range values; while EnforceMinMax is true it keeps a
 * NumericRangeValidationRule in ValidationRules whose bounds follow MinValue and MaxValue.
 * DialogWindowEditorSettings sets its display and dialog defaults in its constructor, and
 * DataFormEditorSettings overrides two of them after that constructor has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DevComponents.WPF.Controls
{
    public class NumericEditorSettings : EditorSettings
    {
        /// <summary>
        /// Derived from the Windows keyboard repeat delay setting; for example KeyboardDelay 1
        /// gives 1*250+250 = 500.
        /// </summary>
        private int _repeatDelay = (int)(SystemParameters.KeyboardDelay * 250 + 250);
        /// <summary>
        /// Derived from the Windows keyboard repeat speed; for example KeyboardSpeed 31 gives
        /// floor(1000/33.5) = 29, and KeyboardSpeed 0 gives floor(1000/2.5) = 400.
        /// </summary>
        private int _repeatInterval = (int)Math.Floor(1000.0 / (SystemParameters.KeyboardSpeed + 2.5));
        /// <summary>
        /// The infinite defaults for both bounds mean no range limit until MinValue or MaxValue is
        /// set.
        /// </summary>
        private double _minValue = double.NegativeInfinity;
        private double _maxValue = double.PositiveInfinity;
        /// <summary>
        /// NaN marks Precision and Increment as unset.
        /// </summary>
        private double _precision = double.NaN;
        private double _increment = double.NaN;
        /// <summary>
        /// False by default, so no range rule exists in ValidationRules until enforcement is turned
        /// on.
        /// </summary>
        private bool _enforceMinMax = false;

        /// <summary>
        /// Returns the base style when there is one; otherwise it returns the default numeric
        /// editor style resource, or null if that resource is missing.
        /// </summary>
        public override Style GetEditorStyle(FrameworkElement element)
        {
            Style style = base.GetEditorStyle(element);
            if (style == null)
                style = element.TryFindResource(EditingContentControl.DefaultNumericEditorStyleKey) as Style;
            return style;
        }

        /// <summary>
        /// Gets or sets whether to enforce minimum and maximum value as specified by MinValue and MaxValue properties. When true
        /// editor will automatically apply <see cref="NumericRangeValidationRule"/> to enforce range.
        /// </summary>
        public bool EnforceMinMax
        {
            get { return _enforceMinMax; }
            set
            {
                if (value != _enforceMinMax)
                {
                    _enforceMinMax = value;
                    // The rule is added or removed before PropertyChanged is raised, so listeners
                    // already see the updated ValidationRules.
                    EnforceMinMaxPropertyChanged();
                    OnPropertyChanged("EnforceMinMax");
                }
            }
        }
        /// <summary>
        /// Gets or sets the time of delay between pressing the buttons and changing the value.
        /// </summary>
        public int RepeatDelay
        {
            get { return _repeatDelay; }
            set
            {
                if (_repeatDelay != value)
                {
                    _repeatDelay = value;
                    OnPropertyChanged("RepeatDelay");
                }
            }
        }
        /// <summary>
        /// Gets or sets interval of automatically changing values.
        /// </summary>
        public int RepeatInterval
        {
            get { return _repeatInterval; }
            set
            {
                if (value != _repeatInterval)
                {
                    _repeatInterval = value;
                    OnPropertyChanged("RepeatInterval");
                }
            }
        }
        /// <summary>
        /// Gets or sets minimum value the editor will allow.
        /// </summary>
        public double MinValue
        {
            get { return _minValue; }
            set
            {
                if (_minValue != value)
                {
                    _minValue = value;
                    // The field is assigned first so that the rule refresh copies the new bound;
                    // when enforcement is off, only the field changes.
                    if (_enforceMinMax)
                        EnforceMinMaxPropertyChanged();
                    OnPropertyChanged("MinValue");
                }
            }
        }
        /// <summary>
        /// Gets or sets maximum value the editor will allow.
        /// </summary>
        public double MaxValue
        {
            get { return _maxValue; }
            set
            {
                if (value != _maxValue)
                {
                    _maxValue = value;
                    if (_enforceMinMax)
                        EnforceMinMaxPropertyChanged();
                    OnPropertyChanged("MaxValue");
                }
            }
        }
        /// <summary>
        /// Gets or sets precision value.
        /// </summary>
        public double Precision
        {
            get { return _precision; }
            set
            {
                // NaN never equals itself, so assigning NaN while the value is already NaN still
                // raises PropertyChanged.
                if (value != _precision)
                {
                    _precision = value;
                    OnPropertyChanged("Precision");
                }
            }
        }
        /// <summary>
        /// Gets or sets increment value.
        /// </summary>
        public double Increment
        {
            get { return _increment; }
            set
            {
                if (_increment != value)
                {
                    _increment = value;
                    OnPropertyChanged("Increment");
                }
            }
        }

        /// <summary>
        /// Reuses the first NumericRangeValidationRule already in ValidationRules and creates one
        /// only when none is found, so switching enforcement on repeatedly never adds duplicates.
        /// Switching it off removes only that first rule.
        /// </summary>
        private void EnforceMinMaxPropertyChanged()
        {
            NumericRangeValidationRule rule = ValidationRules.OfType<NumericRangeValidationRule>().FirstOrDefault();
            if (_enforceMinMax)
            {
                if (rule == null)
                {
                    rule = new NumericRangeValidationRule();
                    ValidationRules.Add(rule);
                }
                // Bounds are copied when enforcement is switched on and again whenever MinValue
                // or MaxValue changes while enforcement is on.
                rule.Minimum = MinValue;
                rule.Maximum = MaxValue;
            }
            else
            {
                if (rule != null)
                    ValidationRules.Remove(rule);
            }
        }
    }

    public class DateEditorSettings : EditorSettings
    {
        public override Style GetEditorStyle(FrameworkElement element)
        {
            Style style = base.GetEditorStyle(element);
            if (style == null)
                style = element.TryFindResource(EditingContentControl.DefaultDateEditorStyleKey) as Style;
            return style;
        }
    }

    public class TimeOfDayEditorSettings : EditorSettings
    {
        public override Style GetEditorStyle(FrameworkElement element)
        {
            Style style = base.GetEditorStyle(element);
            if (style == null)
                style = element.TryFindResource(EditingContentControl.DefaultTimeOfDayEditorStyleKey) as Style;
            return style;
        }
    }

    public class DialogWindowEditorSettings : EditorSettings
    {
        /// <summary>
        /// Sets defaults: in-cell editing is turned off, null values display as "(None)", the
        /// dialog window type defaults to DialogWindow, and display text comes from
        /// DialogWindowValueConverter.
        /// </summary>
        public DialogWindowEditorSettings()
        {
            IsInCellEditingEnabled = false;
            NullValueDisplayString = "(None)";
            DialogWindowTitle = "Dialog Window";
            ToStringValueConverter = new DialogWindowValueConverter();
            DialogWindowType = typeof (DialogWindow);
        }

        /// <summary>
        /// These settings are plain fields; unlike NumericEditorSettings, their setters raise no
        /// PropertyChanged.
        /// </summary>
        private bool _createNewIfNull;
        private string _displayString;
        private string _dialogWindowTitle;
        private Type _dialogWindowType;
        private DataTemplate _dialogWindowContentTemplate;
        private Style _dialogWindowStyle;

        public bool CreateNewIfNull
        {
            get { return _createNewIfNull; }
            set { _createNewIfNull = value; }
        }

        public string DisplayString
        {
            get { return _displayString; }
            set { _displayString = value; }
        }

        public string DialogWindowTitle
        {
            get { return _dialogWindowTitle; }
            set { _dialogWindowTitle = value; }
        }

        public Type DialogWindowType
        {
            get { return _dialogWindowType; }
            set { _dialogWindowType = value; }
        }

        public DataTemplate DialogWindowContentTemplate
        {
            get { return _dialogWindowContentTemplate; }
            set { _dialogWindowContentTemplate = value; }
        }

        public Style DialogWindowStyle
        {
            get { return _dialogWindowStyle; }
            set { _dialogWindowStyle = value; }
        }

        private class DialogWindowValueConverter : EditorSettings.PropertyToStringValueConverter
        {
            /// <summary>
            /// Null goes to the base converter, and a string value is returned as is. Only a
            /// DataFormEditorSettings parameter with a non-null DisplayString replaces the text;
            /// any other value falls through to the base conversion.
            /// </summary>
            public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                    return base.Convert(value, targetType, parameter, culture);
                if (value is string)
                    return (string) value;

                DataFormEditorSettings settings = parameter as DataFormEditorSettings;
                if (settings != null && settings.DisplayString != null)
                    return settings.DisplayString;

                return base.Convert(value, targetType, parameter, culture);
            }

            public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Edited text never converts back to a value; the result is always null.
                return null;
            }
        }

        public override Style GetEditorStyle(FrameworkElement element)
        {
            Style style = base.GetEditorStyle(element);
            if (style == null)
                style = element.TryFindResource(EditingContentControl.DefaultDialogWindowEditorStyleKey) as Style;
            return style;
        }
    }

    public class DataFormEditorSettings : DialogWindowEditorSettings
    {
        /// <summary>
        /// The base constructor runs first, so this replaces the "Dialog Window" title, and
        /// CreateNewIfNull is set to true here.
        /// </summary>
        public DataFormEditorSettings()
        {
            DialogWindowTitle = "Data Form";
            CreateNewIfNull = true;
        }

        private IList _fieldDescriptors;

        public IList FieldDescriptors
        {
            get
            {
                // Created lazily and exposed without a setter, so callers always get the same
                // non-null list. Because its runtime type is List<DataFormFieldDescriptor>, adding
                // an object of another type through IList throws ArgumentException.
                if (_fieldDescriptors == null)
                    _fieldDescriptors = new List<DataFormFieldDescriptor>();
                return _fieldDescriptors;
            }
        }

        public override Style GetEditorStyle(FrameworkElement element)
        {
            // Reads EditorStyle directly instead of calling the inherited GetEditorStyle, so the
            // dialog window default style is never used here, and the data form default applies
            // whenever EditorStyle is null.
            Style style = EditorStyle;
            if (style == null)
                style = element.TryFindResource(EditingContentControl.DefaultDataFormEditorStyleKey) as Style;
            return style;
        }
    }
}
