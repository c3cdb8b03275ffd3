/*
 * Maps an AdvTreeNodeCheckBoxType to Visibility. None collapses the check box so it takes no
 * layout space, and every other type shows it. Conversion is one-way; ConvertBack throws
 * NotImplementedException.
 */
namespace DevComponents.WPF.Controls
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public class CheckBoxTypeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AdvTreeNodeCheckBoxType type = (AdvTreeNodeCheckBoxType)value;
            return type == AdvTreeNodeCheckBoxType.None ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
