/*
 * Extends DateRangeCollection so that changes to its ranges raise Changed, by overriding the
 * protected hooks AppendRange, AddItems, RemoveSpan, ReplaceAt and ClearRanges. Each override
 * calls the base method first and then OnChanged.
 */
using System;
using System.Collections.Generic;
using System.Threading;

internal class ObservedDateCollection : DateRangeCollection
{
    #region  Fields

    private EventHandler _cacheChanged;
    #endregion

    #region Constructor

    internal ObservedDateCollection()
    { }

    #endregion

    /// <summary>
    /// A compare-and-swap loop keeps concurrent add and remove calls from overwriting each other's
    /// handler list.
    /// </summary>
    public event EventHandler Changed
    {
        add
        {
            EventHandler eventHandler = this._cacheChanged;
            EventHandler comparand;
            do
            {
                comparand = eventHandler;
                EventHandler value2 = (EventHandler)Delegate.Combine(comparand, value);
                eventHandler = Interlocked.CompareExchange(ref this._cacheChanged, value2, comparand);
            }
            while (eventHandler != comparand);
        }
        remove
        {
            EventHandler eventHandler = this._cacheChanged;
            EventHandler comparand;
            do
            {
                comparand = eventHandler;
                EventHandler value2 = (EventHandler)Delegate.Remove(comparand, value);
                eventHandler = Interlocked.CompareExchange(ref this._cacheChanged, value2, comparand);
            }
            while (eventHandler != comparand);
        }
    }


    /// <summary>
    /// Raises Changed with this collection as sender.
    /// </summary>
    internal virtual void OnChanged(EventArgs e)
    {
        if (this._cacheChanged != null)
        {
            this._cacheChanged(this, e);
        }
    }

    #region Private

    /// <summary>
    /// Add and AddRange call Normalize after this hook, so handlers run while the new range is
    /// appended but not yet sorted or merged.
    /// </summary>
    protected override void AppendRange(DateTime fromDate, DateTime toDate)
    {
        base.AppendRange(fromDate, toDate);
        this.OnChanged(EventArgs.Empty);
    }

    protected override void AddItems(DateRangeCollection collection)
    {
        base.AddItems(collection);
        this.OnChanged(EventArgs.Empty);
    }

    protected override bool RemoveSpan(DateTime fromDate, DateTime toDate)
    {
        bool flag = base.RemoveSpan(fromDate, toDate);

        // Raised whether or not any range was removed; the base result is returned unchanged.
        this.OnChanged(EventArgs.Empty);
        return flag;
    }

    protected override void ReplaceAt(int index, DateTime item)
    {
        base.ReplaceAt(index, item);
    
        this.OnChanged(EventArgs.Empty);
    }

    protected override void ClearRanges()
    {
        base.ClearRanges();
        // Raised even when the collection was already empty.
        this.OnChanged(EventArgs.Empty);
    }
    #endregion
	
}
