using System;
using System.Windows;
using System.Windows.Data;

namespace DevComponents.WPF.Controls
{
	/// <summary>
	/// An editor descriptor to create an editor which allows users to edit value types (ints, doubles, Colors, etc.)
	/// </summary>
	public class ValueTypeEditorDescriptor : EditorDescriptor
	{
	    /// <summary>
	    /// This sentinel tells "never set" apart from an explicit null or empty string, so only
	    /// unset instances follow the static default.
	    /// </summary>
	    private const string _FlagNullValueNotSet = "NullValueDisplayStringNotSet";

	    private static ValueTypeToStringConverter _ValueTypeToStringConverter;
	    private string _NullValueDisplayString;

        public ValueTypeEditorDescriptor()
		{
			this._NullValueDisplayString = _FlagNullValueNotSet;
		}

		public ValueTypeEditorDescriptor(bool enableInCellEditing)
			: base(enableInCellEditing)
		{
			this._NullValueDisplayString = _FlagNullValueNotSet;
		}

		/// <summary>
		/// Gets or sets the DefaultNullValueDisplayString that will be applied to AllValueTypeEditorDescriptors
		/// </summary>
		public static string DefaultNullValueDisplayString = string.Empty;  // note this could be a more descriptive value

		/// <summary>
		/// Gets or sets the string that will be displayed in place of a null value
		/// </summary>
		/// <remarks>
		/// This value is only used for nullable value types
		/// </remarks>
		public string NullValueDisplayString
		{
			get
			{
				if (this._NullValueDisplayString == _FlagNullValueNotSet)
				{
					return DefaultNullValueDisplayString;
				}
				return this._NullValueDisplayString;
			}
			set
			{
				this._NullValueDisplayString = value;
			}
		}

		/// <summary>
		/// A ValueConverter to convert nullable values using the NullValueDisplayString property of ValueTypeEditorDescriptor
		/// </summary>
		public override IValueConverter ToStringValueConverter
		{
			get
			{
				if (_ValueConverter == null)
				{
					// One converter instance is shared by all value-type descriptors; the
					// per-property settings come from the converter parameter.
					_ValueConverter = (_ValueTypeToStringConverter ?? (_ValueTypeToStringConverter = new ValueTypeToStringConverter()));
				}
				return base.ToStringValueConverter;
			}
		}

		#region class ValueTypeToStringConverter

		/// <summary>
		/// A ValueConverter to convert nullable values using the NullValueDisplayString property of ValueTypeEditorDescriptor
		/// </summary>
		private class ValueTypeToStringConverter : EditorDescriptor.PropertyToStringValueConverter
		{
			public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				if (value == null)
				{
					var p = parameter as PropertyGridProperty;
					// The null display string applies only to nullable types; null for other types
					// is left to the base conversion.
					if (p != null && p.PropertyType.IsNullable())
					{
						return ((ValueTypeEditorDescriptor)p.EditorDescriptor).NullValueDisplayString;
					}
				}
				return base.Convert(value, targetType, parameter, culture);
			}

			public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
			{
				// convert null string to null value for nullable types, then return converted value
				var s = value as string;
				if (s != null)
				{
					var p = parameter as PropertyGridProperty;
					// Only nullable types turn the display string back into null, so non-nullable
					// types parse the text as usual.
					if (p != null && p.PropertyType.IsNullable() && (s == ((ValueTypeEditorDescriptor)p.EditorDescriptor).NullValueDisplayString))
						return null;
				}
				return base.ConvertBack(value, targetType, parameter, culture);
			}
		}

		#endregion
	}
}
