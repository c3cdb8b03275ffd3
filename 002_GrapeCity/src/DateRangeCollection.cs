using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

/// <summary>
/// Stores the selected dates as a list of DateRange but offers them as a flat list of single days.
/// Indexes count days across the ranges in order; for example, with ranges 1–3 and 10–11, index 3
/// is day 10.
/// </summary>
internal class DateRangeCollection : IList, ICollection, IEnumerable, IList<System.DateTime>, ICollection<System.DateTime>, IEnumerable<System.DateTime>
{
    #region  Fields

    /// <summary>
    /// The step between two consecutive days, used to split and walk ranges.
    /// </summary>
    internal static readonly TimeSpan OneDay = new TimeSpan(1, 0, 0, 0);
    private List<DateRange> _range = new List<DateRange>();
    #endregion

    #region Constructor

    internal DateRangeCollection() { }

    #endregion

    #region Internal Properties

    public List<DateRange> Ranges
    {
        get
        {
            return this._range;
        }
    }
    #endregion

    #region Public Properties

    /// <summary>
    /// Returns the zero-based index of the specified date within the selected dates,
    /// or -1 when the date is not selected.
    /// </summary>
    public int IndexOf(DateTime item)
    {
        item = item.Date;
        int offset = 0;
        for (int i = 0; i < Ranges.Count; i++)
        {
            if (Ranges[i].Contains(item))
            {
                // For a day inside a range, the index is the number of days in the earlier ranges
                // plus its distance from the range start.
                return offset + (item - Ranges[i].Start).Days;
            }
            offset += Ranges[i].DayCount;
        }
        return -1;
    }

    /// <summary>
    /// Adds the specified date; the index is ignored because the dates are kept in order.
    /// </summary>
    public void Insert(int index, DateTime item)
    {
        // Insert ignores the index, because every addition goes through Normalize, which puts the
        // ranges back into date order.
        Add(item);
    }

    /// <summary>
    /// Removes the date at the specified index.
    /// </summary>
    public void RemoveAt(int index)
    {
        Remove(this[index]);
    }

    /// <summary>
    /// Gets or sets the date at the specified index.
    /// </summary>
    public DateTime this[int index]
    {
        get
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            for (int i = 0; i < Ranges.Count; i++)
            {
                if (Ranges[i].DayCount > index)
                {
                    // Relies on the ranges being sorted and merged; otherwise a day could map to
                    // more than one index.
                    return Ranges[i].Start + TimeSpan.FromDays(index);
                }
                index -= Ranges[i].DayCount;
            }
            throw new ArgumentOutOfRangeException("index");
        }
        set
        {
            SetDateAt(index, value);
        }
    }

    /// <summary>
    /// Gets if the current set of selected dates is defined in terms of one or more 
    /// ranges, whether one of the ranges contains the specified DateTime object.
    /// </summary>
    /// <param name="date"></param>
    public bool Contains(DateTime date)
    {
        var compareDate = date.Date;

        for (int i = 0; i < Ranges.Count; i++)
        {
            if (Ranges[i].Contains(compareDate))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true when one range contains the specified range, null when a range
    /// only overlaps it, and false otherwise.
    /// </summary>
    public bool? CheckRange(DateTime start, DateTime end)
    {
        start = start.Date;
        end = end.Date;

        for (int i = 0; i < Ranges.Count; i++)
        {
            DateRange item = new DateRange(start, end);
            if (Ranges[i].Overlaps(item))
            {
                if (Ranges[i].Contains(item))
                {
                    return true;
                }
                return null;
            }
        }
        return false;
    }

    /// <summary>
    /// Gets the number of selected dates currently defined in the collection. 
    /// </summary>
    public int Count
    {
        get
        {
            int num = 0;

            for (int i = 0; i < Ranges.Count; i++)
            {
                num += Ranges[i].DayCount;
            }
            return num;
        }
    }

    /// <summary>
    /// Gets whether the collection is read-only.
    /// </summary>
    public bool IsReadOnly
    {
        get
        {
            return false;
        }
    }
    #endregion

    #region Public Method

    /// <summary>
    /// Gets whether the collection holds any range.
    /// </summary>
    public bool HasItems
    {
        get
        {
            return (Ranges.Count > 0);
        }
    }

    /// <summary>
    /// Adds the ranges of another collection to the current set of ranges 
    /// that represent dates that are currently selected.
    /// </summary>
    /// <param name="collection">Collection that represents the set of
    /// dates to add to the current set of selected dates.</param>
    public void AddRanges(DateRangeCollection collection)
    {
        if (collection == null)
        {
            throw new ArgumentNullException("collection");
        }

        this.AddItems(collection);
        // Every change that adds ranges is followed by Normalize, which keeps the ranges sorted
        // and merged.
        this.Normalize();
    }

    protected virtual void AddItems(DateRangeCollection collection)
    {
        for (int i = 0; i < collection.Ranges.Count; i++)
        {
            this.Ranges.Add(new DateRange((collection.Ranges[i]).Start, collection.Ranges[i].End));
        }
    }

    /// <summary>
    /// Adds the specified date to the current set of ranges that represent
    /// dates that are currently selected. 
    /// </summary>
    /// <param name="date">DateTime object to add to the currently selected 
    /// dates.</param>
    public void Add(DateTime date)
    {
        date = date.Date;
        this.AppendRange(date, date);
        this.Normalize();
    }

    public void AddRange(DateTime fromDate, DateTime toDate)
    {
        fromDate = fromDate.Date;
        toDate = toDate.Date;
        this.AppendRange(fromDate, toDate);
        this.Normalize();
    }

    protected virtual void AppendRange(DateTime fromDate, DateTime toDate)
    {
        Ranges.Add(new DateRange(fromDate, toDate));
    }

    /// <summary>
    /// Removes the ranges of another collection from the selected dates.
    /// </summary>
    internal void RemoveRanges(DateRangeCollection collection)
    {
        if (collection == null)
        {
            throw new ArgumentNullException("collection");
        }

        for (int i = 0; i < collection.Ranges.Count; i++)
        {
            RemoveSpan(collection.Ranges[i].Start, collection.Ranges[i].End);
        }
        this.Normalize();
    }

    /// <summary>
    /// Removes all ranges of selected dates from the collection.
    /// </summary>
    public void Clear()
    {
        ClearRanges();
    }

    protected virtual void ClearRanges()
    {
        this.Ranges.Clear();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Removes a specified range from the set of selected date ranges.
    /// </summary>
    /// <param name="fromDate">Start date to remove from the set of selected dates.</param>
    /// <param name="toDate">End date to remove from the set of selected dates.</param>
    protected virtual bool RemoveSpan(DateTime fromDate, DateTime toDate)
    {
        // Walks backwards so that RemoveAt does not shift ranges still to be checked. A partly
        // covered range is cut, for example, 1–10 minus 4–5 leaves 1–3 and 6–10.
        var dateRange = new DateRange(fromDate, toDate);

        DateRangeCollection ranges = new DateRangeCollection();
        bool removed = false;

        for (int i = Ranges.Count - 1; i >= 0; i--)
        {
            if (Ranges[i].Overlaps(dateRange))
            {
                removed = true;
                DateRange range = Ranges[i];
                Ranges.RemoveAt(i);

                if (!dateRange.Contains(range))
                {
                    if ((range.Start < dateRange.Start) && (range.End > dateRange.End))
                    {
                        ranges.AddRange(range.Start, dateRange.Start - OneDay);
                        ranges.AddRange(dateRange.End + OneDay, range.End);
                    }
                    else if (range.Start >= dateRange.Start)
                    {
                        ranges.AddRange(dateRange.End + OneDay, range.End);
                    }
                    else
                    {
                        ranges.AddRange(range.Start, dateRange.Start - OneDay);
                    }
                }

            }
        }

        for (int i = 0; i < ranges.Ranges.Count; i++)
        {
            // The leftover pieces are appended unsorted; the public callers run Normalize
            // afterwards.
            Ranges.Add(new DateRange(ranges.Ranges[i].Start, ranges.Ranges[i].End));
        }

        return removed;
    }

    /// <summary>
    /// Sets a specified element of the collection to the specified date.
    /// </summary>
    /// <param name="index">Index of the element you want to change.</param>
    /// <param name="date">DateTime object that contains the date to populate the specified
    /// element of the array.</param>
    public void SetDateAt(int index, DateTime date)
    {
        ReplaceAt(index, date);
        this.Normalize();
    }

    protected virtual void ReplaceAt(int index, DateTime item)
    {
        // The day is read before any range is removed, because after removal the index would point
        // at a different day.
        DateRange selectedRange = new DateRange(this[index], this[index]);

        DateRangeCollection ranges = new DateRangeCollection();
        for (int i = Ranges.Count - 1; i >= 0; i--)
        {
            if (Ranges[i].Overlaps(selectedRange))
            {
                DateRange range = Ranges[i];
                this.Ranges.RemoveAt(i);

                if (!selectedRange.Contains(range))
                {
                    if ((range.Start < selectedRange.Start) && (range.End > selectedRange.End))
                    {
                        ranges.AddRange(range.Start, selectedRange.Start - OneDay);
                        ranges.AddRange(selectedRange.End + OneDay, range.End);
                    }
                    else if (range.Start >= selectedRange.Start)
                    {
                        ranges.AddRange(selectedRange.End + OneDay, range.End);
                    }
                    else
                    {
                        ranges.AddRange(range.Start, selectedRange.Start - OneDay);
                    }
                }
            }
        }

        for (int i = 0; i < ranges.Ranges.Count; i++)
        {
            Ranges.Add(new DateRange(ranges.Ranges[i].Start, ranges.Ranges[i].End));
        }

        // The new day is appended unsorted; SetDateAt sorts it into place by calling Normalize.
        Ranges.Add(new DateRange(item, item));
    }

    /// <summary>
    /// Removes the specified date from the selected dates.
    /// </summary>
    /// <param name="date">Date to remove from the currently selected dates of the calendar.</param>
    public bool Remove(DateTime date)
    {
        date = date.Date;
        bool result = RemoveSpan(date, date);
        this.Normalize();
        return result;
    }
    #endregion

    #region Internal Methods

    public bool RemoveRange(DateTime fromDate, DateTime toDate)
    {
        fromDate = fromDate.Date;
        toDate = toDate.Date;

        bool b = RemoveSpan(fromDate, toDate);
        this.Normalize();
        return b;
    }

    /// <summary>
    /// Sorts the ranges in ascending order and merges the overlapping ones.
    /// </summary>
    internal void Normalize()
    {
        this.Ranges.Sort();
        // Walks backwards so that removing a merged range does not skip the next pair. Only
        // overlapping ranges merge; whether adjacent days such as 1–3 and 4–5 merge depends on
        // DateRange.Overlaps.
        for (int i = Ranges.Count - 1; i >= 1; i--)
        {
            if (Ranges[i].Overlaps(Ranges[i - 1]))  
            {
                var prev = Ranges[i];
                var curr = Ranges[i - 1];
                Ranges.RemoveAt(i);

                DateTime startDate = prev.Start < curr.Start ? prev.Start : curr.Start;
                DateTime endDate = prev.End > curr.End ? prev.End : curr.End;

                Ranges[i - 1] = new DateRange(startDate, endDate);
                // The widened range may now overlap the next one, so that pair is checked again.
                if (i < Ranges.Count)
                {
                    i++;
                }
            }
        }
    }

    /// <summary>
    /// Gets a copy of this collection.
    /// </summary>
    internal DateRangeCollection Clone()
    {
        DateRangeCollection items = new DateRangeCollection();
        // Copies the list itself, but the DateRange values in it are shared with this collection.
        items._range = new List<DateRange>(this.Ranges);
        items.Normalize();

        return items;
    }
    #endregion

    #region ICollection<DateTime> Members

    /// <summary>
    /// Copies the selected dates to an array, starting at a particular index.
    /// </summary>
    public void CopyTo(DateTime[] array, int index)
    {
        if (array == null)
        {
            throw new ArgumentNullException("array");
        }
        if (index < 0 || index > array.Length)
        {
            throw new ArgumentOutOfRangeException("index");
        }
        if ((array.Length - index) < Count)
        {
            throw new ArgumentException(SR.GetString("ICollection.InsufficientSpace"));
        }

        foreach (DateTime date in this)
        {
            array[index] = date;
            index++;
        }
    }

    /// <summary>
    /// Returns an enumerator that iterates through every selected date.
    /// </summary>
    public IEnumerator<DateTime> GetEnumerator()
    {
        for (int i = 0; i < Ranges.Count; i++)
        {
            DateTime date = Ranges[i].Start;
            while (true)
            {
                yield return date;
                // The end day is included; a one-day range yields exactly one date.
                if (date >= Ranges[i].End)
                {
                    break;
                }
                date += OneDay;
            }
        }
    }

    #endregion

    #region IList Members

    /// <summary>
    /// Adds a date to the set of selected dates.
    /// </summary>
    /// <param name="value">Date you want to add in the Calendar.</param>
    int IList.Add(object value)
    {
        if (value == null)
        {
            throw new ArgumentNullException("value");
        }
        this.Add((DateTime)value);
        return this.IndexOf((DateTime)value);
    }

    /// <summary>
    /// Removes all the selected dates from the collection.
    /// </summary>
    void IList.Clear()
    {
        this.Clear();
    }

    /// <summary>
    /// Gets the Boolean value with the indication if the collection contains the specified date.
    /// </summary>
    /// <param name="a">DateTime structure you want to check its availability.</param>
    bool IList.Contains(object a)
    {
        if (a == null)
        {
            throw new ArgumentNullException("value");
        }
        return this.Contains((DateTime)a);
    }

    /// <summary>
    /// Returns the zero-based index of the specified date in the collection.
    /// </summary>
    /// <param name="a">Date you want to locate in the current set of selected dates.
    /// </param>
    int IList.IndexOf(object a)
    {
        if (a == null)
        {
            return -1;
        }
        return this.IndexOf((DateTime)a);
    }

    /// <summary>
    /// Inserts an item to the collection at the specified index.
    /// </summary>
    /// <param name="index">Specified index of the inserting item.</param>
    /// <param name="value">Date you want to insert in the collection.</param>
    void IList.Insert(int index, object value)
    {
        if (value == null)
        {
            throw new ArgumentNullException("value");
        }
        this.Insert(index, (DateTime)value);
    }

    /// <summary>
    /// Gets the Boolean value with the indication that the collection
    /// has a fixed size. 
    /// </summary>
    bool IList.IsFixedSize
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Gets the Boolean value with the indication if the collection is read-only. 
    /// </summary>
    bool IList.IsReadOnly
    {
        get
        {
            return this.IsReadOnly;
        }
    }

    /// <summary>
    /// Removes the specified date from the selected dates in the collection.
    /// </summary>
    /// <param name="a">Date you want to remove from the currently selected dates.</param>
    void IList.Remove(object a)
    {
        if (a == null)
        {
            throw new ArgumentNullException("value");
        }
        this.Remove((DateTime)a);
    }

    /// <summary>
    /// Removes the date at the specified index from the collection.
    /// </summary>
    /// <param name="a">Index of the date to remove.</param>
    void IList.RemoveAt(int a)
    {
        this.RemoveAt(a);
    }

    /// <summary>
    /// Gets or sets the date at the specified index.
    /// </summary>
    /// <param name="index">Index of the item to get or set.</param>
    object IList.this[int index]
    {
        get
        {
            return this[index];
        }
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            this[index] = (DateTime)value;
        }
    }

    #endregion

    #region ICollection Members

    /// <summary>
    /// Gets the number of selected dates currently defined in the collection.
    /// </summary>
    int ICollection.Count
    {
        get
        {
            return this.Count;
        }
    }

    /// <summary>
    /// Returns False to indicate that the collection is not thread-safe. 
    /// </summary>
    bool ICollection.IsSynchronized
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Gets the object that can be used to synchronize access to the collection. 
    /// </summary>
    object ICollection.SyncRoot
    {
        get
        {
            return ((ICollection)this.Ranges).SyncRoot;
        }
    }

    /// <summary>
    /// Copies the elements of the collection to an instance of Array, starting at 
    /// a particular index.
    /// </summary>
    /// <param name="a">Array that is the destination of the elements copied from
    /// the collection. The Array must have zero-based indexing.</param>
    /// <param name="b">Zero-based index in array at which copying begins. </param>
    void ICollection.CopyTo(Array a, int b)
    {
        if (a == null)
        {
            throw new ArgumentNullException("array");
        }
        if (a.Rank != 1)
        {
            throw new ArgumentException();
        }
        if (a.GetLowerBound(0) != 0)
        {
            throw new ArgumentException();
        }
        if (b < 0 || b > a.Length)
        {
            throw new ArgumentOutOfRangeException("index");
        }
        if ((a.Length - b) < Count)
        {
            throw new ArgumentException(SR.GetString("ICollectio.InsufficientSpace"));
        }

        // Copies through a temporary list, so the destination array's element type must accept
        // DateTime values.
        List<DateTime> events = new List<DateTime>(this);
        (events as ICollection).CopyTo(a, b);
    }

    /// <summary>
    /// Returns an enumerator that iterates through the collection.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion
}
