/*
 * Records the size a Decorator was last arranged with, so that a child, such as ResizeGrid, can
 * compare its own arrange bounds with it.
 */
using GrapeCity.Wpf.SpreadSheet;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Size = System.Windows.Size;

internal class SizeTrackingDecorator : Decorator
{
    /// <summary>化一次性（针对特定类型）的类构造函数。</summary>
    static SizeTrackingDecorator()
    {
        Type ownerType = typeof(SizeTrackingDecorator);
        FrameworkElement.SnapsToDevicePixelsProperty.OverrideMetadata(ownerType, new FrameworkPropertyMetadata(true));
    }

    /// <summary>获取或设置最近一次排列时的大小。</summary>
    /// <returns> 返回框架应用于安排属性值的元素所在父元素的大小</returns>
    public Size ArrangedSize
    {
        get
        {
            return arrangeSize;
        }
        set
        {
            arrangeSize = value;
        }
    }

    /// <summary>提供布局的 Host 元素基类实现。</summary>
    /// <param name="arrangeBounds">框架应用于安排属性值的元素所在父元素的大小。</param>
    /// <returns>元素的所需大小。</returns>
    protected override Size ArrangeOverride(Size arrangeBounds)
    {
        // The size is stored before the base call arranges the child, so the child's
        // ArrangeOverride sees the value from this same pass.
        this.arrangeSize = arrangeBounds;
        return base.ArrangeOverride(arrangeBounds);
    }

    private Size arrangeSize;
}
