/*
 * Converts an AdvTreeNodeCheckBoxType into a bool for a check box's IsThreeState, true only for
 * ThreeState. Conversion is one-way because ConvertBack throws, and a null or non-enum value makes
 * the cast throw.
 */
namespace DevComponents.WPF.Controls
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public class CheckBoxTypeToIsThreeStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AdvTreeNodeCheckBoxType type = (AdvTreeNodeCheckBoxType)value;
            return type == AdvTreeNodeCheckBoxType.ThreeState;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
