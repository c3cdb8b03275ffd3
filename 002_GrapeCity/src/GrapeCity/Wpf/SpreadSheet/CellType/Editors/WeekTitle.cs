/*
 * A button that cannot take focus and shows one header title of the calendar. The title info is
 * written through an internal method into a read-only dependency property, and its change callback
 * places the object in Content for the template to display. Each time a template is applied, the
 * PART_Content element is looked up. The ContentText block inside it then gets the calendar's
 * disabled brush while the control is disabled, or loses its local brush while enabled, both after
 * a deferred dispatcher call and on every IsEnabled change.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors;

/// <summary>
/// 表示日历控件头部区域的控件。
/// </summary>
[TemplatePart(Name = ContentName, Type = typeof(FrameworkElement))]
[DesignTimeVisible(false)]
public sealed class WeekTitle : Button
{
    /// <summary>
    /// 索引属性
    /// </summary>
    internal static readonly DependencyProperty IndexProperty;

    /// <summary>
    /// 周次标题信息属性
    /// </summary>
    private static readonly DependencyPropertyKey WeekTitleInfoPropertyKey;

    /// <summary>
    /// 周次标题信息属性
    /// </summary>
    public static readonly DependencyProperty WeekTitleInfoProperty;

    /// <summary>
    /// 周次标题部件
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
    /// 初始化 <see cref="T:SpreadSheet.CellType.Editors.WeekTitle" /> 类的新实例。
    /// </summary>
    public WeekTitle()
    {
        // Reapplies the text colour whenever the enabled state flips.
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
    /// 获取周次标题信息实例。
    /// </summary>
    public WeekTitleInfo WeekTitleInfo
    {
        get
        {
            return (WeekTitleInfo)GetValue(WeekTitleInfoProperty);
        }
    }

    internal void SetWeekTitleInfo(WeekTitleInfo weekTitleInfo)
    {
        // Only code holding the private key can write this property, so this internal method is
        // the way in for the calendar.
        SetValue(WeekTitleInfoPropertyKey, weekTitleInfo);
    }

    private static void OnWeekTitleInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        WeekTitle weekTitle = d as WeekTitle;
        if (weekTitle != null)
        {
            // Content becomes null when the new value is null or not a WeekTitleInfo.
            weekTitle.SetValue(ContentProperty, e.NewValue as WeekTitleInfo);
        }
    }

    /// <summary>
    /// 在应用控件模板时调用。
    /// </summary>
    public override void OnApplyTemplate()
    {
        // Forgets the old template's part before the base call and the new lookup.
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
        // Deferred at Background priority, after layout and rendering work already queued, so the
        // visual children of the part exist when searched.
        Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Action(SetForeground));
    }

    private void SetForeground()
    {
        if (_content != null)
        {
            // Only the first TextBlock named ContentText is changed; a missing part or block
            // leaves the colour untouched.
            List<TextBlock> elements = TreeSearch.FindVisualChildren<TextBlock>(_content);
            foreach (TextBlock element in elements)
            {
                if (element != null && string.CompareOrdinal(element.Name, ContentTextName) == 0)
                {
                    if (base.IsEnabled)
                    {
                        // Clearing happens only when a local brush was set, so the styled or
                        // inherited foreground returns.
                        if (element.ReadLocalValue(TextBlock.ForegroundProperty) != DependencyProperty.UnsetValue)
                        {
                            element.ClearValue(TextBlock.ForegroundProperty);
                        }
                    }
                    else
                    {
                        // Shared disabled brush taken from the calendar class.
                        element.Foreground = GcDropDownCalendar.DisabledForeground;
                    }

                    break;
                }
            }
        }
    }

    /// <summary>
    /// 静态初始化<see cref="T:SpreadSheet.CellType.Editors.WeekTitle" />类的一个成员。
    /// </summary>
    static WeekTitle()
    {
        var type = typeof(WeekTitle);
        // Default style is keyed by this type; tab stop and focus are turned off for every
        // instance.
        DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
        IsTabStopProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(false));
        FocusableProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(false));

        IndexProperty = DependencyProperty.Register("Index", typeof(int), type, new PropertyMetadata(0));

        // Read-only property whose change callback forwards the value into Content.
        WeekTitleInfoPropertyKey = DependencyProperty.RegisterReadOnly("WeekTitleInfo", typeof(WeekTitleInfo), type, new PropertyMetadata(null, OnWeekTitleInfoChanged));
        WeekTitleInfoProperty = WeekTitleInfoPropertyKey.DependencyProperty;
    }
}
