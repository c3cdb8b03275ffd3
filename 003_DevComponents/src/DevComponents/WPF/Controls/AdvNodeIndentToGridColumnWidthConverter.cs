/*
 * Converts a node's double indent into a GridLength for a grid column width, and uses an
 * Auto-sized column when the indent is NaN or infinite.
 */
namespace DevComponents.WPF.Controls
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public class AdvNodeIndentToGridColumnWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double indent = (double) value;
            // GridLength does not accept NaN or infinite pixel sizes, so those cases fall back to
            // Auto. An indent of 19.0 gives a fixed 19-pixel column.
            if (double.IsNaN(indent) || double.IsInfinity(indent))
                return new GridLength(1, GridUnitType.Auto);

            return new GridLength(indent);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
