/*
 * A button that cannot take focus and shows a week-number item. The info object is set through an
 * internal method into a read-only dependency property, whose change callback copies it into
 * Content. After each template is applied, the control finds its PART_Content element. It then
 * sets the foreground of the ContentText text block to either its normal value or the calendar's
 * disabled brush, once on a deferred dispatcher call and again whenever IsEnabled changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors;

/// <summary>
/// 表示当前编辑器的周次数的控件。
/// </summary>
[TemplatePart(Name = ContentName, Type = typeof(FrameworkElement))]
[DesignTimeVisible(false)]
public sealed class WeekNumber : Button
{
    /// <summary>
    /// 索引属性
    /// </summary>    
    internal static readonly DependencyProperty IndexProperty;

    /// <summary>
    /// 周次数信息属性密钥
    /// </summary>
    private static readonly DependencyPropertyKey WeekNumberInfoPropertyKey;

    /// <summary>
    /// 周次信息属性
    /// </summary>
    public static readonly DependencyProperty WeekNumberInfoProperty;

    /// <summary>
    /// 分配给 PART_Content 方法的控件。
    /// </summary>
    private FrameworkElement _content;

    /// <summary>
    /// PART_Content
    /// </summary>
    internal const string ContentName = "PART_Content";
    /// <summary>
    /// ContentText
    /// </summary>
    internal const string ContentTextName = "ContentText";

    /// <summary>
    /// 初始化 <see cref="T:SpreadSheet.CellType.Editors.WeekNumber" /> 类的新实例。
    /// </summary>    
    public WeekNumber()
    {
        // Ties the text colour to the enabled state, so it is reapplied on every change.
        base.IsEnabledChanged += new DependencyPropertyChangedEventHandler(OnIsEnabledChanged);
    }

    private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        SetForeground();
    }

    /// <summary>
    /// 获取或设置周次指数。
    /// </summary>    
    internal int Index
    {
        get { return (int)GetValue(IndexProperty); }
        set { SetValue(IndexProperty, value); }
    }

    /// <summary>
    /// 获取周次信息实例。
    /// </summary>
    public WeekNumberInfo WeekNumberInfo
    {
        get
        {
            return (WeekNumberInfo)GetValue(WeekNumberInfoProperty);
        }
    }

    internal void SetWeekNumberInfo(WeekNumberInfo weekNumberInfo)
    {
        // The key is private, so this internal method is the only way to write the value; to
        // outside callers the property stays read-only.
        SetValue(WeekNumberInfoPropertyKey, weekNumberInfo);
    }

    private static void OnWeekNumberInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        WeekNumber weekNumber = d as WeekNumber;
        if (weekNumber != null)
        {
            // A null value, or one that is not a WeekNumberInfo, clears Content.
            weekNumber.SetValue(ContentProperty, e.NewValue as WeekNumberInfo);
        }
    }

    /// <summary>
    /// 在应用控件模板时调用。
    /// </summary>
    public override void OnApplyTemplate()
    {
        // Drops the part from the previous template before the new one is searched.
        ReleaseContent();
        base.OnApplyTemplate();
        GetTemplateParts();
    }

    private void ReleaseContent()
    {
        if (_content != null)
        {
            _content = null;
        }
    }

    private void GetTemplateParts()
    {
        _content = (GetTemplateChild(ContentName) as FrameworkElement);
        // Queued at Background priority, which runs after higher-priority dispatcher work such as
        // layout and rendering, so the template's text blocks can be found in the visual tree.
        Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Action(SetForeground));
    }

    private void SetForeground()
    {
        if (_content != null)
        {
            // Searches for a TextBlock named ContentText under the part; nothing happens if the
            // template has no PART_Content or no such block.
            List<TextBlock> elements = TreeSearch.FindVisualChildren<TextBlock>(_content);
            foreach (TextBlock element in elements)
            {
                if (element != null && string.CompareOrdinal(element.Name, ContentTextName) == 0)
                {
                    if (base.IsEnabled)
                    {
                        // When enabled, only a local Foreground is cleared, letting the style or
                        // inherited value show again.
                        if (element.ReadLocalValue(TextBlock.ForegroundProperty) != DependencyProperty.UnsetValue)
                        {
                            element.ClearValue(TextBlock.ForegroundProperty);
                        }
                    }
                    else
                    {
                        element.Foreground = GcDropDownCalendar.DisabledForeground;
                    }

                    // Stops at the first match; other blocks with the same name are left alone.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 初始化<see cref="T:SpreadSheet.CellType.Editors.WeekNumber" />类的静态成员。
    /// </summary>
    static WeekNumber()
    {
        var type = typeof(WeekNumber);
        // Looks up the default style by this type; the control is also kept out of the tab order
        // and out of keyboard focus.
        DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
        IsTabStopProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(false));
        FocusableProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(false));

        IndexProperty = DependencyProperty.Register("Index", typeof(int), type, new PropertyMetadata(0));

        // Read-only registration: the key is kept private and only the public DependencyProperty
        // is exposed.
        WeekNumberInfoPropertyKey = DependencyProperty.RegisterReadOnly("WeekNumberInfo", typeof(WeekNumberInfo), type, new PropertyMetadata(null, new PropertyChangedCallback(OnWeekNumberInfoChanged)));
        WeekNumberInfoProperty = WeekNumberInfoPropertyKey.DependencyProperty;
    }
}
