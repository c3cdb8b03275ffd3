using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Common
{
  public class ColorToSolidBrushConverter : IValueConverter
  {
    #region IValueConverter Members

    /// <summary>
    /// Anything that is not a Color, including null, becomes a black brush, so a binding never
    /// receives null.
    /// </summary>
    public object Convert(object value, Type targetType, 
      object parameter, System.Globalization.CultureInfo culture)
    {
      if (value is Color)
      {
        return new SolidColorBrush((Color)value);
      }
      else
      {
        return new SolidColorBrush(Colors.Black);
      }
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
