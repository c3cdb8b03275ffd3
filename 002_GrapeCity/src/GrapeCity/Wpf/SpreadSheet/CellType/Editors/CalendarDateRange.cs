/*
 * Holds a start date and an end date, reports edits through two events, and tests by day whether
 * it overlaps another range. The end as read is never earlier than the start: the End getter
 * returns the later of the stored end and the start, while the stored end keeps whatever was last
 * assigned. Setting Start or End first raises the internal RangeChanged event with the new start
 * and effective end, then stores the value, then raises PropertyChanged. Both events add and
 * remove handlers without locks.
 */
using System;
using System.ComponentModel;
using System.Threading;
namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors;

/// <summary>
/// 表示的一系列日期从<see cref="P:SpreadSheet.CellType.Editors.CalendarDateRange.Start" />到<see cref="P:SpreadSheet.CellType.Editors.CalendarDateRange.End" />。
/// </summary>
public sealed class CalendarDateRange : INotifyPropertyChanged
{
    /// <summary>
    /// Raw stored end, which may be earlier than _start, so read it through End or GetEnd.
    /// </summary>
    private DateTime _end;

    private DateTime _start;

    private PropertyChangedEventHandler _propertyChanged;

    private EventHandler<DateRangeChangedEventArgs> _offDatesChanged;

    /// <summary>
    /// 初始化<see cref="T:SpreadSheet.CellType.Editors.CalendarDateRange" />类的新实例。
    /// </summary>    
    public CalendarDateRange()
        : this(DateTime.MinValue, DateTime.MaxValue)
    {
    }

    /// <summary>
    /// 类的新实例<see cref="T:SpreadSheet.CellType.Editors.CalendarDateRange" />。
    /// </summary>
    /// <param name="day">
    /// 一系列日期<see cref="P:SpreadSheet.CellType.Editors.CalendarDateRange.Start" />和<see cref="P:SpreadSheet.CellType.Editors.CalendarDateRange.End" />是由天衣无缝<see cref="T:System.DateTime" />的价值。
    /// </param>
    public CalendarDateRange(DateTime day)
        : this(day, day)
    {
    }

    /// <summary>
    /// 类的新实例<see cref="T:SpreadSheet.CellType.Editors.CalendarDateRange" />。
    /// </summary>
    /// <param name="start">
    /// 一系列日期<see cref="P:SpreadSheet.CellType.Editors.CalendarDateRange.Start" />如果<see cref="T:System.DateTime" />的价值。
    /// </param>
    /// <param name="end">
    /// 一系列日期<see cref="P:SpreadSheet.CellType.Editors.CalendarDateRange.End" />是一个<see cref="T:System.DateTime" />的价值。
    /// </param>
    public CalendarDateRange(DateTime start, DateTime end)
    {
        // No ordering check here; an end before the start is kept and read back as the start.
        this._start = start;
        this._end = end;
    }

    /// <summary>
    /// 初始化<see cref="T:wpfspreadsheet.CellType.CalendarDateRange" />类使用复制构造函数的新实例。
    /// </summary>
    /// <param name="source">
    /// <see cref="T:wpfspreadsheet.CellType.CalendarDateRange" />是一种副本。
    /// </param>
    public CalendarDateRange(CalendarDateRange source)
        : this(source.Start, source.End)
    {
    }

    /// <summary>
    /// 发生在时<see cref="P:SpreadSheet.CellType.Editors.CalendarDateRange.Start" />或<see cref="P:SpreadSheet.CellType.Editors.CalendarDateRange.End" />属性值已更改。
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
        // Compare-and-swap loop: combines into a snapshot and retries if another thread changed
        // the field meanwhile, so no concurrent add or remove is lost.
        add
        {
            PropertyChangedEventHandler propertyChangedEventHandler = _propertyChanged;
            PropertyChangedEventHandler propertyChangedEventHandler2;
            do
            {
                propertyChangedEventHandler2 = propertyChangedEventHandler;
                PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedEventHandler2, value);
                propertyChangedEventHandler = Interlocked.CompareExchange(ref _propertyChanged, value2, propertyChangedEventHandler2);
            }
            while ((object)propertyChangedEventHandler != propertyChangedEventHandler2);
        }
        // Same retry loop as add, using Delegate.Remove on the snapshot.
        remove
        {
            PropertyChangedEventHandler propertyChangedEventHandler = _propertyChanged;
            PropertyChangedEventHandler propertyChangedEventHandler2;
            do
            {
                propertyChangedEventHandler2 = propertyChangedEventHandler;
                PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedEventHandler2, value);
                propertyChangedEventHandler = Interlocked.CompareExchange(ref _propertyChanged, value2, propertyChangedEventHandler2);
            }
            while ((object)propertyChangedEventHandler != propertyChangedEventHandler2);
        }
    }

    /// <summary>
    /// 获取或设置范围结束日期集合中。
    /// </summary>
    /// <returns>
    /// <see cref="T:SpreadSheet.CellType.Editors.CalendarDateRange" />对象,集合中的范围结束日期。
    /// </returns>
    [DefaultValue(typeof(DateTime), "9999/12/31 23:59:59")]
    public DateTime End
    {
        get
        {
            // Example: a start of 10 May with a stored end of 5 May reads as 10 May.
            return GetEnd(_start, _end);
        }
        set
        {
            // Compared in effective terms. With start 10 May, any end up to 10 May reads as 10
            // May, so if End is already 10 May nothing is raised and _end keeps its old value.
            DateTime end = GetEnd(_start, value);
            if (end != End)
            {
                // Raised before the field changes; OldValue carries the start and NewValue the
                // effective new end.
                OnOffRangesChanged(new DateRangeChangedEventArgs(_start, end));
                _end = value;
                OnPropertyChanged(new PropertyChangedEventArgs("End"));
            }
        }
    }

    /// <summary>
    /// Follows the ShouldSerialize naming pattern that the component model uses to decide whether
    /// End is written out; the unbounded default is skipped.
    /// </summary>
    private bool ShouldSerializeEnd()
    {
        return End != DateTime.MaxValue;
    }

    /// <summary>
    /// 获取或设置范围开始日期集合中。
    /// </summary>
    /// <returns>
    /// <see cref="T:SpreadSheet.CellType.Editors.CalendarDateRange" />对象,集合中的范围的开始。
    /// </returns>
    public DateTime Start
    {
        get
        {
            return _start;
        }
        set
        {
            if (_start != value)
            {
                // Effective end before and after the change; both are needed to tell whether End
                // as read moves too.
                DateTime end = End;
                DateTime end2 = GetEnd(value, _end);
                OnOffRangesChanged(new DateRangeChangedEventArgs(value, end2));
                _start = value;
                OnPropertyChanged(new PropertyChangedEventArgs("Start"));
                // Example: start 1 May and stored end 5 May. Setting Start to 10 May makes End
                // read 10 May, so an End notification follows the Start one.
                if (end2 != end)
                {
                    OnPropertyChanged(new PropertyChangedEventArgs("End"));
                }
            }
        }
    }

    private bool ShouldSerializeStart()
    {
        // Likewise omits the default MinValue start.
        return Start != DateTime.MinValue;
    }

    internal event EventHandler<DateRangeChangedEventArgs> RangeChanged
    {
        add
        {
            // Same lock-free add pattern as PropertyChanged, for subscribers notified before Start
            // or End is stored.
            EventHandler<DateRangeChangedEventArgs> eventHandler = _offDatesChanged;
            EventHandler<DateRangeChangedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<DateRangeChangedEventArgs> value2 = (EventHandler<DateRangeChangedEventArgs>)(Delegate.Combine(eventHandler2, value));
                eventHandler = Interlocked.CompareExchange(ref _offDatesChanged, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
        remove
        {
            EventHandler<DateRangeChangedEventArgs> eventHandler = _offDatesChanged;
            EventHandler<DateRangeChangedEventArgs> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<DateRangeChangedEventArgs> value2 = (EventHandler<DateRangeChangedEventArgs>)(Delegate.Remove(eventHandler2, value));
                eventHandler = Interlocked.CompareExchange(ref _offDatesChanged, value2, eventHandler2);
            }
            while ((object)eventHandler != eventHandler2);
        }
    }

    internal bool Overlaps(CalendarDateRange range)
    {
        // Inclusive, day-only test: [1 May, 5 May] and [5 May, 9 May] overlap, while [1 May, 4
        // May] and [5 May, 9 May] do not. A null range throws NullReferenceException.
        if (range.End.Date >= Start.Date)
        {
            return End.Date >= range.Start.Date;
        }
        return false;
    }

    internal CalendarDateRange Clone()
    {
        // Copies only the dates; subscribers of either event stay with the original.
        return new CalendarDateRange(this);
    }

    private void OnOffRangesChanged(DateRangeChangedEventArgs e)
    {
        // Local copy, so an unsubscribe on another thread between the null check and the call
        // cannot null the delegate being invoked.
        EventHandler<DateRangeChangedEventArgs> offDatesChanged = _offDatesChanged;
        if (offDatesChanged != null)
        {
            offDatesChanged(this, e);
        }
    }

    private void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        PropertyChangedEventHandler propertyChanged = _propertyChanged;
        if (propertyChanged != null)
        {
            propertyChanged(this, e);
        }
    }

    private static DateTime GetEnd(DateTime start, DateTime end)
    {
        // Returns the later of the two dates, which is how End is clamped to the start.
        if (DateTime.Compare(start, end) > 0)
        {
            return start;
        }
        return end;
    }
}
