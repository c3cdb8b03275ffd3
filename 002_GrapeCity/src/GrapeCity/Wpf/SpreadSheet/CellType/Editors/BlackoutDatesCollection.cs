/*
 * Keeps the date ranges that a drop-down calendar must not offer, and answers whether a day, an
 * exact range or an overlapping range is among them. Changes to the list must come from the thread
 * that built the collection; any other thread gets NotSupportedException. Each range in the list
 * has a handler attached, and a property change on it calls the owner's Monitor method. The
 * handler is attached and detached in InsertItem, RemoveItem, SetItem and ClearItems.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors;

/// <summary>
/// 表示不可用于CalendarDropDownCellType编辑器的<see cref="T:SpreadSheet.CellType.Editors.CalendarDateRange" />对象的集合。
/// </summary>
public sealed class BlackoutDatesCollection : ObservableCollection<CalendarDateRange>
{
    /// <summary>
    /// Thread captured at construction; CheckDispatcherThread compares against it before every
    /// mutation.
    /// </summary>
    private Thread _dispatcherThread;

    private GcDropDownCalendar _owner;

    /// <summary>
    /// 初始化<see cref="T:SpreadSheet.CellType.Editors.BlackoutDatesCollection" />类的新实例。
    /// </summary>
    /// <param name="owner">
    /// <see cref="T:SpreadSheet.CellType.Editors.GcDropDownCalendar" />拥有的控制。
    /// </param>
    public BlackoutDatesCollection(GcDropDownCalendar owner)
    {
        this._owner = owner;
        _dispatcherThread = Thread.CurrentThread;
    }

    /// <summary>
    /// 初始化<see cref="T:SpreadSheet.CellType.Editors.BlackoutDatesCollection" />类的新实例。
    /// </summary>
    /// <param name="source">从源复制的日期。</param>
    public BlackoutDatesCollection(BlackoutDatesCollection source)
    {
        // The copy shares the source's owner but records the current thread, which may differ from
        // the source's thread.
        _owner = source._owner;
        _dispatcherThread = Thread.CurrentThread;

        foreach (var val in source.Items)
        {
            // Each range is cloned so that edits on the copy do not reach the source. Add goes
            // through InsertItem, which attaches the handler to every clone.
            Add(val.Clone());
        }
    }

    /// <summary>
    /// 添加日期范围的集合<see cref="P:SpreadSheet.CellType.Editors.BlackoutDatesCollection.Count" />从最小值到今天的前一天。
    /// </summary>
    public void AddDatesInPast()
    {
        // Example: if today is 10 June, the added range runs from DateTime.MinValue to 9 June, so
        // every earlier day is blacked out.
        Add(new CalendarDateRange(DateTime.MinValue, DateTime.Today.AddDays(-1)));
    }

    /// <summary>
    /// 判断指定的日期是否存在集合中。
    /// </summary>
    /// <param name="date">
    /// <see cref="T:System.DateTime" />要搜索。
    /// </param>
    /// <returns>
    /// 如果找到指定的日期是真的；否则,错误。
    /// </returns>
    public bool Contains(DateTime date)
    {
        // One range whose whole-day span includes the date is enough; an empty collection returns
        // false.
        for (int i = 0; i < Count; i++)
        {
            if (DateRangeHelper.IsInRange(date, this[i]))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 判断一个范围<see cref="T:System.DateTime" />从<see cref="T:System.DateTime" />来<see cref="T:System.DateTime" />存在。
    /// </summary>
    /// <param name="start">
    /// 第一<see cref="T:System.DateTime" />范围的。
    /// </param>
    /// <param name="end">
    /// 最后的<see cref="T:System.DateTime" />范围的。
    /// </param>
    /// <returns>
    /// 如果在集合中找到这个范围就设置真是的;否则,假。
    /// </returns>
    public bool Contains(DateTime start, DateTime end)
    {
        int count = Count;
        DateTime start2;
        DateTime end2;

        // Puts the earlier date first and drops the time, so a reversed pair such as (9 May, 2
        // May) is searched as 2 May to 9 May.
        if (DateTime.Compare(end, start) > -1)
        {
            start2 = DateRangeHelper.StripTime(start).Value;
            end2 = DateRangeHelper.StripTime(end).Value;
        }
        else
        {
            start2 = DateRangeHelper.StripTime(end).Value;
            end2 = DateRangeHelper.StripTime(start).Value;
        }

        for (int i = 0; i < count; i++)
        {
            // Tests exact equality against the stored Start and End, which keep any time of day. A
            // range whose Start is 2 May 08:00 is therefore not matched by a search for 2 May.
            if (DateTime.Compare(this[i].Start, start2) == 0 && DateTime.Compare(this[i].End, end2) == 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 判断<see cref="T:SpreadSheet.CellType.Editors.CalendarDateRange" />在集合中存在。
    /// </summary>
    /// <param name="range">要搜索的范围<see cref="T:SpreadSheet.CellType.Editors.CalendarDateRange" />对象。</param>
    /// <returns>如果找到指定的范围是真的；否则,假。</returns>
    public bool Contains(CalendarDateRange range)
    {
        // Matches by value through the two-date overload. It hides the inherited Contains with the
        // same signature, so the static type used by the caller decides which one runs.
        return Contains(range.Start, range.End);
    }

    /// <summary>
    /// 判断集合中是否存在的任何日期范围。
    /// </summary>
    /// <param name="range">
    /// 与一系列日期判断。
    /// </param>
    /// <returns>
    /// 如果指定的范围是在任何不可用的日期范围之间;否则,错误。
    /// </returns>
    public bool ContainsAny(CalendarDateRange range)
    {
        if (range == null)
        {
            throw new ArgumentNullException("range");
        }

        foreach (CalendarDateRange block in this)
        {
            // Overlap is by calendar day with inclusive ends, so ranges that share even one day
            // count.
            if (block.Overlaps(range))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 创建此集合的副本。
    /// </summary>
    /// <returns>
    /// 一个<see cref="T:SpreadSheet.CellType.BlackoutDatesCollection" />对象,这是原版的克隆。
    /// </returns>
    public BlackoutDatesCollection Clone()
    {
        // Deep copy through the copy constructor: the ranges are cloned, and handlers attached to
        // the source ranges are not copied.
        return new BlackoutDatesCollection(this);
    }

    /// <summary>
    /// 从集合中移除所有元素。
    /// </summary>
    protected override void ClearItems()
    {
        if (!CheckDispatcherThread())
        {
            throw new NotSupportedException(SR.GetString("BlackoutDatesCollection.MultiThreadedCollectionChangeNotSupported"));
        }

        // Handlers are removed before the base clear, while Items still holds the ranges.
        foreach (var item in Items)
        {
            DetachOffDatesCollectionChanged(item);
        }
        base.ClearItems();
    }

    /// <summary>
    /// 插入指定的值集合中项目
    /// </summary>
    /// <param name="index">
    /// 新项目将被插入的基于0的索引。
    /// </param>
    /// <param name="item">
    /// 要插入的项目。
    /// </param>
    protected override void InsertItem(int index, CalendarDateRange item)
    {
        if (!CheckDispatcherThread())
        {
            throw new NotSupportedException(SR.GetString("BlackoutDatesCollection.MultiThreadedCollectionChangeNotSupported"));
        }

        // Inserting the same range instance twice attaches its handler twice, so a single change
        // then calls Monitor twice.
        AttachOffDatesCollectionChanged(item);

        base.InsertItem(index, item);
    }

    /// <summary>
    /// 去除集合中指定的项目索引。
    /// </summary>
    /// <param name="index">
    /// 从零开始的索引的项目删除。
    /// </param>
    protected override void RemoveItem(int index)
    {
        if (!CheckDispatcherThread())
        {
            throw new NotSupportedException(SR.GetString("BlackoutDatesCollection.MultiThreadedCollectionChangeNotSupported"));
        }

        // The bounds check skips the detach for an invalid index and leaves base.RemoveItem to
        // reject it.
        if (index >= 0 && index < Count)
        {
            DetachOffDatesCollectionChanged(Items[index]);
        }

        base.RemoveItem(index);
    }

    /// <summary>
    /// 设置指定索引处的元素的值。
    /// </summary>
    /// <param name="index">
    /// 从零开始的索引的项目添加或更新。
    /// </param>
    /// <param name="item">
    /// 新值的项目在指定的索引。
    /// </param>
    protected override void SetItem(int index, CalendarDateRange item)
    {
        if (!CheckDispatcherThread())
        {
            throw new NotSupportedException(SR.GetString("BlackoutDatesCollection.MultiThreadedCollectionChangeNotSupported"));
        }

        CalendarDateRange oldItem = null;
        if (index >= 0 && index < Count)
        {
            oldItem = Items[index];
        }

        // The old item is detached only after the base replace succeeds. When the same instance is
        // set again at its own index, the detach followed by the attach leaves it with a single
        // handler.
        base.SetItem(index, item);

        DetachOffDatesCollectionChanged(oldItem);
        AttachOffDatesCollectionChanged(Items[index]);
    }

    private void AttachOffDatesCollectionChanged(CalendarDateRange range)
    {
        if (range != null)
        {
            range.PropertyChanged += OnRangePropertyChanged;
        }
    }

    private void DetachOffDatesCollectionChanged(CalendarDateRange range)
    {
        if (range != null)
        {
            range.PropertyChanged -= OnRangePropertyChanged;
        }
    }

    private void OnRangePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (sender is CalendarDateRange && _owner != null)
        {
            _owner.Monitor();
        }
    }

    private bool CheckDispatcherThread()
    {
        // True only on the thread that ran this instance's constructor.
        return Thread.CurrentThread == _dispatcherThread;
    }
}
