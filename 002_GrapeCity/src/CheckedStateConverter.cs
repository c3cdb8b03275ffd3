using System;
using System.Globalization;
using System.Windows.Data;
using GrapeCity.Wpf.SpreadSheet.CellType;

/// <summary>
/// Shows a list value as a check state: what a check box cell reads as checked, unchecked or
/// indeterminate (see CheckBoxCellType.IsCheckedValue).
/// </summary>
internal class CheckedStateConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return CheckBoxCellType.IsCheckedValue(value);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value;
    }
}
