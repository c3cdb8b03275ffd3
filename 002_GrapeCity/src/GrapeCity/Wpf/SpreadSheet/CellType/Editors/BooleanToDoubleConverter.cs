using System;
using System.Globalization;
using System.Windows.Data;
namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors;

/// <summary>
/// 提供了一种方法将一个布尔值转换为一个双<see cref="T:System.Double" />值，反之亦然。
/// </summary>
public class BooleanToDoubleConverter : IValueConverter
{
    /// <summary>初始化<see cref="T:SpreadSheet.CellType.Editors.BooleanToDoubleConverter" />类的新实例。</summary>
    public BooleanToDoubleConverter()
    {
    }

    /// <summary>
    /// 修改的数据从一个类型传递给另一个绑定信息的来源和用户界面之前将对早。
    /// </summary>
    /// <returns>
    /// <see cref="T:System.Double" />。
    /// </returns>
    /// <param name="value">任何值<see cref="P:SpreadSheet.CellType.Editors.BooleanToDoubleConverter.true" />和<see cref="P:SpreadSheet.CellType.Editors.BooleanToDoubleConverter.false" />。
    ///                 </param><param name="targetType">The type of the target property, as a type reference (<see cref="T:System.Type" /> in Microsoft Visual Basic).
    ///                 </param><param name="parameter">Optional parameter. Not used.
    ///                 </param><param name="culture">The culture <see cref="T:System.Globalization.CultureInfo" /> to use in the converter.
    ///                 </param>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        bool flag = false;
        // Both bool and bool? map to 1.0 or 0.0; null, false and any other type all give 0.0.
        if (value is bool)
        {
            flag = (bool)value;
        }
        else if (value is bool?)
        {
            bool? flag2 = (bool?)value;
            flag = ((flag2.HasValue) ? flag2.Value : false);
        }
        return (flag ? 1.0 : 0.0);
    }

    /// <summary>
    /// 修改的数据从目标传递到源是往回传递。
    /// </summary>
    /// <returns>
    /// <see cref="T:System.Boolean" />值<see cref="P:SpreadSheet.CellType.Editors.BooleanToDoubleConverter.true" />和<see cref="P:SpreadSheet.CellType.Editors.BooleanToDoubleConverter.false" />。
    /// </returns>
    /// <param name="value">任何值,0和1。
    ///                 </param><param name="targetType">The type of the target property, as a type reference (<see cref="T:System.Type" /> in Microsoft Visual Basic).
    ///                 </param><param name="parameter">Optional parameter. Not used.
    ///                 </param><param name="culture">The culture <see cref="T:System.Globalization.CultureInfo" /> to use in the converter.
    ///                 </param>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is double?)
        {
            // A null double is read as 0, so it converts to false; any non-zero value, including
            // 0.5, becomes true.
            double num = ((double?)value) ?? 0.0;
            return ((IConvertible)num).ToBoolean(culture);
        }
        // Other values go through Convert.ToBoolean, which can throw for strings other than True
        // or False and for types it cannot convert.
        return System.Convert.ToBoolean(value, culture);
    }
}
