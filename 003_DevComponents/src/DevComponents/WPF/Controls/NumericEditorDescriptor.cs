using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace DevComponents.WPF.Controls
{
	/// <summary>
	/// An editor descriptor to create an editor which allows users to enter numeric values
	/// </summary>
	public class NumericEditorDescriptor : ValueTypeEditorDescriptor
   {
      #region private members

      private PropertyGridEditor _PropertyGridEditor;
      private bool _IsValueTypeNumeric;
      private static NumericToStringConverter _NumericToStringConverter;
      private int _RepeatDelay;
      private int _RepeatInterval;
      private double _MinValue;
      private double _MaxValue;
      private double _Precision;
      /// <summary>
      /// double.MinValue marks the increment as not yet chosen, so the getter can derive it lazily
      /// from the value type and range the first time it is read.
      /// </summary>
      private double _Increment = double.MinValue;
      private ICommand _IncreaseCommand;
      private ICommand _DecreaseCommand;

      #endregion

      public NumericEditorDescriptor()
      {
         // A negative precision means no fixed-point format is generated in PrepareEditor, so
         // StringFormat stays as set or null.
         Precision = -1;
         MinValue = double.MinValue;
         MaxValue = double.MaxValue;
         // calculate RepeatDelay and Repeat Interval based on Windows keyboard properties
         RepeatDelay = (int) (SystemParameters.KeyboardDelay*250) + 250;
         // KeyboardSpeed runs from 0 to 31, so the interval ranges from 400 ms down to about 29
         // ms; a setting of 31 gives floor(1000 / 33.5) = 29.
         RepeatInterval = (int) Math.Floor(1000d/(SystemParameters.KeyboardSpeed + 2.5));
         EnableInCellEditing = true;
         EnforceMinMax = true;
      }

      public override Style GetEditorStyle(PropertyGridItem property)
      {
         return property.TryFindResource(PropertyGridEditor.DefaultNumericEditorStyleKey) as Style;
      }

      protected internal override void PrepareEditor(PropertyGridEditor editor)
		{
			// The step commands read and write the value through this editor, so they depend on
			// PrepareEditor having run first.
			_PropertyGridEditor = editor;

			// convert precision to string format
			if(StringFormat == null && Precision >= 0)
         {
            StringFormat = "F" + Precision;
         }

			// create validation callback to validate editor values
			if (EnableInCellEditing && EnforceMinMax)
			{
				var property = editor.Property;
				if (property != null)
					property.ValidationCallback = ValidateRange;
			}

			// This must be computed before the Increment getter first runs, because the derived
			// increment is cached and is not recalculated when the type is known later.
			this._IsValueTypeNumeric = editor.Property != null && IsValueTypeNumeric(editor.Property.PropertyType);
			base.PrepareEditor(editor);
      }

      public override IValueConverter ToStringValueConverter
      {
         get
         {
            if (_ValueConverter == null)
            {
               // One converter instance is shared by every numeric descriptor; it reads the
               // per-property settings from the converter parameter.
               _ValueConverter = (_NumericToStringConverter ?? (_NumericToStringConverter = new NumericToStringConverter()));
            }
            return base.ToStringValueConverter;
         }
      }

      /// <summary>
      /// A Type to reject values that have already been converted from non-numeric values
      /// </summary>
      /// <remarks>
      /// Because this converter is able to convert most types of non-numeric input we need to be invalidating the input even though it converted successfully
      /// This is done by checking the type of the converted value
      /// If this value property is set the type will be compared to this property value and if equal will be invalid.
      /// </remarks>
      public Type RejectNonNumericValuesForType { get; set; }

      /// <summary>
      /// Gets or sets whether the editor automatically enforces min and max values
      /// </summary>
      /// <remarks>
      /// Should be set to false if the MinValue and MaxValue should be enforced in the source but allow
      /// other values to be entered while editing.
      /// Default value is true.
      /// </remarks>
      public bool EnforceMinMax { get; set; }

      /// <summary>
      /// Represents the number of milliseconds between the initial button press and the first repeated event.
      /// </summary>
      public int RepeatDelay
      {
         get { return _RepeatDelay; }
         set { _RepeatDelay = value; }
      }

      /// <summary>
      /// Represents the number of milliseconds between repeated events for a ButtonBase event.
      /// </summary>
      public int RepeatInterval
      {
         get { return _RepeatInterval; }
         set { _RepeatInterval = value; }
      }

      public double MinValue
      {
         get { return _MinValue; }
         set { _MinValue = value; }
      }

      public double MaxValue
      {
         get { return _MaxValue; }
         set { _MaxValue = value; }
      }

      public double Precision
      {
         get { return _Precision; }
         set { _Precision = value; }
      }

      public double Increment
      {
         get
         {
            // Integral types always step by 1. Other types step by 1/200 of a bounded range, so
            // MinValue 0 and MaxValue 100 give 0.5. An unbounded range steps by 1.
            if (_Increment == double.MinValue)
            {
               if(_IsValueTypeNumeric)
                  _Increment = 1;
               else if(MinValue > double.MinValue && MaxValue < double.MaxValue)
                  _Increment = (MaxValue - MinValue) / 200.0;
               else
                  _Increment = 1;
            }
            return _Increment;
         }
         set { _Increment = value; }
      }


      /// <summary>
      /// Gets or sets a command that will increment the underlying value
      /// </summary>
      public ICommand IncreaseCommand
      {
         get
         {
            if (_IncreaseCommand == null)
               _IncreaseCommand = new RelayCommand(IncreaseCommandExecuted, IncreaseCommandCanExecute);
            return _IncreaseCommand;
         }
         set { _IncreaseCommand = value; }
      }

      /// <summary>
      /// Gets or sets a command that will decrement the underlying value
      /// </summary>
      public ICommand DecreaseCommand
      {
         get
         {
            if (_DecreaseCommand == null)
               _DecreaseCommand = new RelayCommand(DecreaseCommandExecuted, DecreaseCommandCanExecute);
            return _DecreaseCommand;
         }
         set { _DecreaseCommand = value; }
      }

      private void IncreaseCommandExecuted(object o)
      {
         var value = Convert.ToDouble(_PropertyGridEditor.Value);
         // The result is clamped to MaxValue, so a step never overshoots the upper bound.
         var newValue = Math.Min(MaxValue, value + Increment);
         _PropertyGridEditor.Value = ConvertTo(_PropertyGridEditor.Property.PropertyType, newValue);
      }

      static private object ConvertTo(Type type, object value)
      {
         // Convert.ChangeType cannot target Nullable<T> directly, so the value is converted to the
         // underlying type instead.
         if (type.IsNullable())
            type = Nullable.GetUnderlyingType(type);
         return Convert.ChangeType(value, type);
      }

      private bool IncreaseCommandCanExecute(object o)
      {
         try
         {
            // Any value that cannot be read as a double disables the command instead of throwing.
            var value = Convert.ToDouble(_PropertyGridEditor.Value);
            return value < MaxValue;
         }
         catch
         {
            return false;
         }
      }

      private void DecreaseCommandExecuted(object o)
      {
         var value = Convert.ToDouble(_PropertyGridEditor.Value);
         // The result is clamped to MinValue, so a step never goes below the lower bound.
         var newValue = Math.Max(MinValue, value - Increment);
         _PropertyGridEditor.Value = ConvertTo(_PropertyGridEditor.Property.PropertyType, newValue);
      }

      private bool DecreaseCommandCanExecute(object o)
      {
         try
         {
            var value = Convert.ToDouble(_PropertyGridEditor.Value);
            return value > MinValue;
         }
         catch
         {
            return false;
         }
      }

      /// <summary>
      /// Determines whether the given type (or its underlying nullable type) is an integral type
      /// </summary>
      /// <param name="t"></param>
      /// <returns></returns>
      private bool IsValueTypeNumeric(Type t)
      {
         var type = t;
         if (type.IsNullable())
            type = Nullable.GetUnderlyingType(type);

         // Only these integral types count. Floating types, decimal, sbyte and ulong fall through
         // to the range-based increment.
         return type == typeof (int)
                || type == typeof(short)
                || type == typeof(long)
                || type == typeof(uint)
                || type == typeof(ushort)
                || type == typeof(byte); 
      }

      private Func<PropertyGridProperty, String> ValidateRange
      {
         get { return (property => { 
                                       double value;
                                       try
                                       {
                                          // Values that cannot be converted skip the range check
                                          // here, so the error is reported by conversion instead
                                          // of being shown twice.
                                          value = Convert.ToDouble(property.Value);
                                       }
                                       catch
                                       {
                                          // if conversion failed then do not perform range validation
                                          return null;
                                       }

                                       // check min and max values
                                       if (value < MinValue)
                                          return string.Format("Value cannot be less than {0}", MinValue);
                                       else if (value >MaxValue)
                                          return string.Format("Value cannot be greater than {0}", MaxValue);
                                       else
                                          return null;
                                    });
         }
      }

      #region class NumericToStringConverter

      /// <summary>
      /// A ValueConverter to convert numeric values using the StringFormat property of the NumericEditorDescriptor
      /// </summary>
      private class NumericToStringConverter : EditorDescriptor.PropertyToStringValueConverter
      {
         public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
         {
            var p = parameter as PropertyGridProperty;
            if (p != null)
            {
               // This cast assumes the converter is only ever attached to properties that use a
               // NumericEditorDescriptor.
               var editorDescriptor = (NumericEditorDescriptor) p.EditorDescriptor;
               if (value == null)
                  return editorDescriptor.NullValueDisplayString;
               else if (!string.IsNullOrEmpty(editorDescriptor.StringFormat))
                  return (string)((dynamic)value).ToString(editorDescriptor.StringFormat);
            }
            return base.Convert(value, targetType, parameter, culture);
         }

         public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
         {
            // allow the user to enter numeric data
            var s = value as string;
            if (s != null)
            {
               var p = parameter as PropertyGridProperty;
               // Entering the null display text maps back to null, and this check does not require
               // the type to be nullable.
               if (p != null && (s == ((ValueTypeEditorDescriptor)p.EditorDescriptor).NullValueDisplayString))
                  return null;
            }
            return base.ConvertBack(value, targetType, parameter, culture);
         }
      }

      #endregion
   }
}
