using System;
using System.Windows;
using System.Windows.Data;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Common
{
  public class CheckToBoolConverter : IValueConverter
  {
    #region IValueConverter Members

    /// <summary>
    /// Returns the inverse of a bool; null or a non-bool gives false, not true.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      bool? check = value as bool?;

      if (!check.HasValue)
      {
        return false;
      }

      return !check.Value;
    }

    /// <summary>
    /// One-way only.
    /// </summary>
    public object ConvertBack(object value, Type targetType, 
      object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    #endregion
  }
}
