using System;
using System.Windows;

/// <summary>
/// 提供事件参数。
/// </summary>
internal class DoubleValueChangedEventArgs : EventArgs
{
    double _oldValue;
    double _newValue;
    DependencyProperty _property;

    /// <summary>初始化 DoubleValueChangedEventArgs 类的实例。</summary>
    /// <param name="property">属性。</param>
    /// <param name="oldValue">老的值。</param>
    /// <param name="newValue">新的值。</param>
    public DoubleValueChangedEventArgs(DependencyProperty property, double oldValue, double newValue)
    {
        _property = property;
        _oldValue = oldValue;
        _newValue = newValue;
    }

    /// <summary>获取变化之前的依赖项属性的值 </summary>
    /// <returns> 返回<see cref="double"/>。</returns>
    public double OldValue
    {
        get
        {
            return _oldValue;
        }
    }

    /// <summary>获取变化之后的依赖项属性的值 </summary>
    /// <returns> 返回<see cref="double"/>。</returns>
    public double NewValue
    {
        get
        {
            return _newValue;
        }
    }

    /// <summary>获取更改了值的依赖项属性的标识符。 </summary>
    /// <returns> 返回<see cref="DependencyProperty"/>。</returns>
    public DependencyProperty ChangedProperty
    {
        get
        {
            return _property;
        }
    }
}
