/*
 * Converts a node's padding Thickness into a header margin by keeping left, top and bottom and
 * zeroing the right. For example, (4,2,6,2) becomes (4,2,0,2); conversion is one-way.
 */
namespace DevComponents.WPF.Controls
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;   

    internal class NodePaddingToHeaderItemMarginConverger : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Thickness padding = (Thickness) value;
            return new Thickness(padding.Left, padding.Top, 0.0, padding.Bottom);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
