using System;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

/// <summary>
/// The committed selection of a drop-down calendar. Changes made between BeginChange and EndChange
/// reach the owner once, at EndChange; CancelChange puts back the dates held at BeginChange.
/// Changes made outside a BeginChange/EndChange pair reach the owner at once.
/// </summary>
internal class CalendarDisplayModel : DateRangeCollection
{
    private readonly GcDropDownCalendar _owner;
    private DateRangeCollection _snapshot;
    private bool _isChanging;
    private bool _isDirty;

    public CalendarDisplayModel(GcDropDownCalendar owner)
    {
        _owner = owner;
    }

    public GcDropDownCalendar Owner
    {
        get { return _owner; }
    }

    public bool IsChanging
    {
        get { return _isChanging; }
    }

    /// <summary>
    /// Starts a change; a change already under way cannot be started again.
    /// </summary>
    public void BeginChange()
    {
        if (_isChanging)
        {
            throw new InvalidOperationException("A selection change is already under way.");
        }
        _isChanging = true;
        _isDirty = false;
        _snapshot = Clone();
    }

    /// <summary>
    /// Ends the change, telling the owner when the dates changed. Without a change under way it
    /// does nothing.
    /// </summary>
    public void EndChange()
    {
        if (!_isChanging)
        {
            return;
        }
        _isChanging = false;
        _snapshot = null;
        if (_isDirty)
        {
            _isDirty = false;
            Notify();
        }
    }

    /// <summary>
    /// Ends the change and puts back the dates held when it began, without telling the owner.
    /// </summary>
    public void CancelChange()
    {
        if (!_isChanging)
        {
            return;
        }
        DateRangeCollection snapshot = _snapshot;
        _isChanging = false;
        _snapshot = null;
        _isDirty = false;
        Ranges.Clear();
        Ranges.AddRange(snapshot.Ranges);
    }

    /// <summary>
    /// Makes the owner show the selection again, as when the dates change.
    /// </summary>
    public void Invalidate()
    {
        if (_isChanging)
        {
            _isDirty = true;
        }
        else
        {
            Notify();
        }
    }

    protected override void AppendRange(DateTime fromDate, DateTime toDate)
    {
        base.AppendRange(fromDate, toDate);
        Invalidate();
    }

    protected override void AddItems(DateRangeCollection collection)
    {
        base.AddItems(collection);
        Invalidate();
    }

    protected override bool RemoveSpan(DateTime fromDate, DateTime toDate)
    {
        bool removed = base.RemoveSpan(fromDate, toDate);
        if (removed)
        {
            Invalidate();
        }
        return removed;
    }

    protected override void ReplaceAt(int index, DateTime item)
    {
        base.ReplaceAt(index, item);
        Invalidate();
    }

    protected override void ClearRanges()
    {
        bool hadItems = HasItems;
        base.ClearRanges();
        if (hadItems)
        {
            Invalidate();
        }
    }

    private void Notify()
    {
        if (_owner != null)
        {
            _owner.OnDisplayModelChanged();
        }
    }
}
