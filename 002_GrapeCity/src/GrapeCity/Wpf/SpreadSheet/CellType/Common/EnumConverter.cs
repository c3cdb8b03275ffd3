using System;
using System.Windows.Data;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Common
{
  internal class EnumConverter : IValueConverter
  {
    #region IValueConverter Members

    /// <summary>
    /// Gives a localized display string for an enum value, and null for any target type other than
    /// string.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value != null && targetType == typeof(string))
      {
        // With a parameter, the key is the parameter text directly followed by the value, with no
        // separator.
        if (parameter != null)
        {
          string resourceKeyString = parameter.ToString() + value.ToString();
          return SR.GetString(resourceKeyString);
        }
        else
        {
          // Without a parameter, the key is "TypeName_Value", e.g. a value Mask of enum CellType
          // gives "CellType_Mask".
          string resourceKeyString = 
            value.GetType().Name + "_" + (value == null ? null : value.ToString());
          string resourceValue = SR.GetString(resourceKeyString);
          return resourceValue;
        }
      }

      return null;
    }

    public object ConvertBack(object value, Type targetType, 
      object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    #endregion
  }
}
