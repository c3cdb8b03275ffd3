/*
 * Converts a WPF Color, or a nullable Color, to one of its byte channels picked by the binding
 * parameter, so a single color channel can be bound to a numeric control.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevComponents.WpfEditors
{
	[ValueConversion(typeof(Color), typeof(int), ParameterType = typeof(string))]
	public class ColorComponentConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter,
			System.Globalization.CultureInfo culture)
		{
			string com = "";

			if (parameter != null)
			{
				com = parameter.ToString().ToUpper();
			}

			if (value == null)
				return 0;
			Color c;
			// A boxed Color? that holds a value boxes as a plain Color, so both branches unbox a
			// Color; a null value has already returned 0.
			if (value is Color?)
			{
				c = ((Color?)value).Value;
			}
			else
			{
				c = (Color)value;
			}

			// The parameter is upper-cased, so "g" selects green; any other or missing parameter,
			// such as "x" or null, falls back to red.
			if (com == "A")
				return c.A;
			else if (com == "G")
				return c.G;
			else if (com == "B")
				return c.B;
			else return c.R;
		}

		public object ConvertBack(object value, Type targetType, object parameter,
			System.Globalization.CultureInfo culture)
		{
			return new NotSupportedException("ConvertBack not supported by this converter.");
		}

		#endregion
	}
}
