/*
 * Tracks date selection for a GcDropDownCalendar, keeping a committed selection in a
 * CalendarDisplayModel and a working copy in an ObservedDateCollection cache. SelectDateByMode
 * edits the display model directly inside BeginChange/EndChange. Interactive selection runs in a
 * fixed order. ApplyDateSelection or ApplyDateRangeSelection snapshots the display model into the
 * cache, stores Ctrl/Shift and starts a calendar selection update. ExtendSelection or
 * ExtendDateRange then rebuilds the cache against the stored keys, and CommitSelection or
 * DiscardSelection writes or drops the cache and ends the update. AnchorDate is the fixed end of
 * Shift ranges, and FocusDate follows the latest date.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class CalendarSelectionController
{
    #region  Fields

    /// <summary>
    /// Modifier state captured when a selection sequence starts; the Extend methods reuse these
    /// values instead of reading the keyboard again.
    /// </summary>
    private bool ctrlPress;
    private bool shiftPress;
    private CalendarDisplayModel _oldCalendarSelection;
    private GcDropDownCalendar _dropDownCalendar;
    private CalendarSelectionMode _selectionMode;

    private ObservedDateCollection _selectedDates;

    private DateTime _lastSelectedDate;
    private DateTime _firstSelectedDate;

    private DateTime _oldStartDate;
    private DateTime _oldEndDate;

    /// <summary>
    /// Set when a Ctrl action hits an already selected date or range, so that extending in
    /// MultipleRange mode removes dates instead of adding them; CommitSelection and
    /// DiscardSelection reset it.
    /// </summary>
    private bool _isInternalRangeChange;

    private EventHandler _selectionChanged;
    #endregion

    #region Constructors

    /// <summary>
    /// `current` becomes FocusDate and `toDate` becomes AnchorDate, both cut to the date part;
    /// RangeStart and RangeEnd stay at DateTime.MinValue and the mode at the enum's default until a
    /// longer overload sets them.
    /// </summary>
    public CalendarSelectionController(DateTime current, DateTime toDate, CalendarDisplayModel displayModel)
    {
        _firstSelectedDate = current.Date;
        _lastSelectedDate = toDate.Date;
        _oldCalendarSelection = displayModel;
        _dropDownCalendar = displayModel.Owner;
    }

    public CalendarSelectionController(DateTime current, DateTime toDate, DateTime selectStartDate, DateTime selectEndDate,
        CalendarDisplayModel displayModel)
        : this(current, toDate, displayModel)
    {
        _oldStartDate = selectStartDate.Date;
        _oldEndDate = selectEndDate.Date;
    }

    public CalendarSelectionController(DateTime current, DateTime toDate, DateTime selectStartDate, DateTime selectEndDate,
        CalendarDisplayModel displayModel, CalendarSelectionMode selectionMode)
        : this(current, toDate, selectStartDate, selectEndDate, displayModel)
    {
        _selectionMode = selectionMode;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the selection mode.
    /// </summary>
    public CalendarSelectionMode SelectionMode
    {
        get { return _selectionMode; }
        set
        {
            // A different mode empties the committed selection; assigning the current mode leaves
            // it untouched.
            if (_selectionMode != value)
            {
                _selectionMode = value;
                ClearDisplayModel();
            }
        }
    }

    /// <summary>
    /// Gets the display model that holds the committed selection.
    /// </summary>
    public CalendarDisplayModel DisplayModel
    {
        get { return _oldCalendarSelection; }
    }

    /// <summary>
    /// Gets or sets the start date of the range.
    /// </summary>
    public DateTime RangeStart
    {
        get { return _oldStartDate; }
        set
        {
            // Only the date part is compared, so assigning 10:30 on the stored day changes nothing
            // and does not invalidate the display model.
            if (_oldStartDate.CompareTo(value.Date) != 0)
            {
                _oldStartDate = value.Date;
                InvalidateDisplayModel();
            }
        }
    }

    /// <summary>
    /// Gets or sets the end date of the range.
    /// </summary>
    public DateTime RangeEnd
    {
        get { return _oldEndDate; }
        set
        {
            if (_oldEndDate.CompareTo(value.Date) != 0)
            {
                _oldEndDate = value.Date;
                InvalidateDisplayModel();
            }
        }
    }

    public GcDropDownCalendar Calendar
    {
        get { return _dropDownCalendar; }
    }

    /// <summary>
    /// Gets or sets the anchor date, around which the selection is made.
    /// </summary>
    internal DateTime AnchorDate
    {
        get { return _lastSelectedDate; }
        // AnchorDate and FocusDate store only the date part and raise no notification.
        set { _lastSelectedDate = value.Date; }
    }

    /// <summary>
    /// Gets or sets the most recently selected date.
    /// </summary>
    public DateTime FocusDate
    {
        get { return _firstSelectedDate; }
        set { _firstSelectedDate = value.Date; }
    }

    /// <summary>
    /// Gets the range of the calendar button that holds the anchor date.
    /// </summary>
    public DateRange SelectedRange
    {
        // Computed on every read: the span of the calendar button that covers AnchorDate, or the
        // single anchor day when there is no button or button info.
        get
        {
            CalendarButton btn = _dropDownCalendar.GetCalendarButton(AnchorDate);
            if (btn != null && btn.CalendarInfo != null)
                return new DateRange(btn.CalendarInfo.StartDate, btn.CalendarInfo.EndDate);
            else
                return new DateRange(AnchorDate, AnchorDate);
        }
    }

    /// <summary>
    /// Gets the calendar selected date cache.
    /// </summary>
    public ObservedDateCollection SelectedDates
    {
        get
        {
            // Created lazily and subscribed once, so SelectionChanged forwards every change to the
            // cache.
            if (_selectedDates == null)
            {
                _selectedDates = new ObservedDateCollection();
                _selectedDates.Changed += OnSelectedDatesChanged;
            }
            return _selectedDates;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// In Day mode a single day is selected; in any other mode the span of the button under the
    /// date is selected, falling back to that one day when no button is found.
    /// </summary>
    public void SelectDateByMode(CalendarMode mode, DateTime date)
    {
        DateTime dt = date.Date;
        if (mode == CalendarMode.Day)
        {
            SelectDate(dt);
        }
        else
        {
            CalendarButton btn = _dropDownCalendar.GetCalendarButton(dt);
            DateRange dRange = new DateRange(dt, dt);
            if (btn != null && btn.CalendarInfo != null)
            {
                dRange = new DateRange(btn.CalendarInfo.StartDate, btn.CalendarInfo.EndDate);
            }
            SelectDate(dRange);
        }
    }

    /// <summary>
    /// Edits the committed display model directly, bypassing the cache; if the model is already
    /// changing the call does nothing, so reentrant selection is ignored.
    /// </summary>
    private void SelectDate(DateTime date)
    {
        DateTime toDate = AnchorDate;
        DateTime fromDate = date;
        // toDate ends as the earlier of AnchorDate and date: with the anchor on Mar 10, a click on
        // Mar 3 gives toDate Mar 3 and fromDate Mar 10, so AddRange receives them in ascending
        // order.
        if (toDate > fromDate)
        {
            fromDate = AnchorDate;
            toDate = date;
        }

        if (!DisplayModel.IsChanging)
        {
            DisplayModel.BeginChange();

            bool ctrlDown;
            bool shiftDown;
            ModifierKeyReader.ReadControlAndShiftKeys(out ctrlDown, out shiftDown);
            CalendarSelectionMode select = SelectionMode;
            switch (select)
            {
                case CalendarSelectionMode.SingleDate:
                    DisplayModel.Clear();
                    DisplayModel.Add(date);
                    AnchorDate = date;
                    FocusDate = date;
                    break;
                case CalendarSelectionMode.SingleRange:
                    // Without Shift the click starts a new selection and moves the anchor; with
                    // Shift the anchor stays and the range runs from it to the clicked date.
                    if ((!shiftDown))
                    {
                        DisplayModel.Clear();
                        DisplayModel.Add(date);
                        AnchorDate = date;
                        FocusDate = date;
                    }
                    else
                    {
                        FocusDate = date;
                        DisplayModel.Clear();
                        DisplayModel.AddRange(toDate, fromDate);
                    }
                    break;
                // MultipleRange follows the same rules as SingleRange on this path.
                case CalendarSelectionMode.MultipleRange:
                    if ((!shiftDown))
                    {
                        DisplayModel.Clear();
                        DisplayModel.Add(date);
                        AnchorDate = date;
                        FocusDate = date;
                    }
                    else
                    {
                        FocusDate = date;
                        DisplayModel.Clear();
                        DisplayModel.AddRange(toDate, fromDate);
                    }
                    break;
                // Nothing is selected; only the anchor and focus move.
                case CalendarSelectionMode.None:
                    FocusDate = AnchorDate = date;
                    break;
                default: break;
            }
            DisplayModel.EndChange();
        }
    }

    /// <summary>
    /// Range counterpart of SelectDate(DateTime): without Shift the whole span becomes the
    /// selection and its start becomes the anchor; with Shift the selection covers the anchor's
    /// button range, the given range and everything between them.
    /// </summary>
    private void SelectDate(DateRange date)
    {
        DateRange toDate;
        DateRange fromDate;

        GetSortedRange(date, out toDate, out fromDate);

        if (!DisplayModel.IsChanging)
        {

            DisplayModel.BeginChange();

            bool ctrlDown;
            bool shiftDown;
            ModifierKeyReader.ReadControlAndShiftKeys(out ctrlDown, out shiftDown);
            CalendarSelectionMode select = SelectionMode;
            switch (select)
            {
                case CalendarSelectionMode.SingleDate:
                    DisplayModel.Clear();
                    DisplayModel.Add(date.Start);
                    AnchorDate = date.Start;
                    FocusDate = date.Start;
                    break;
                case CalendarSelectionMode.SingleRange:
                    if ((!shiftDown))
                    {
                        DisplayModel.Clear();
                        DisplayModel.AddRange(date.Start, date.End);
                        AnchorDate = date.Start;
                        FocusDate = date.Start;
                    }
                    else
                    {
                        FocusDate = date.Start;
                        DisplayModel.Clear();
                        // toDate.Start to fromDate.End covers both ranges: if the anchor's range
                        // Jan 1–31 is ordered before a clicked range Mar 1–31, the selection is
                        // Jan 1 to Mar 31.
                        DisplayModel.AddRange(toDate.Start, fromDate.End);
                    }
                    break;
                case CalendarSelectionMode.MultipleRange:
                    if ((!shiftDown))
                    {
                        DisplayModel.Clear();
                        DisplayModel.AddRange(date.Start, date.End);
                        AnchorDate = date.Start;
                        FocusDate = date.Start;
                    }
                    else
                    {
                        FocusDate = date.Start;
                        DisplayModel.Clear();
                        DisplayModel.AddRange(toDate.Start, fromDate.End);
                    }
                    break;
                case CalendarSelectionMode.None:
                    FocusDate = AnchorDate = date.Start;
                    break;
                default: break;
            }
            DisplayModel.EndChange();

        }

    }

    /// <summary>
    /// Orders the anchor's SelectedRange and the given range so that toDate is the one
    /// DateRange.CompareTo places first and fromDate is the other, and callers use toDate.Start
    /// through fromDate.End. When the given range contains SelectedRange and does not compare
    /// before it, both outputs are the given range, so the span is exactly that range.
    /// </summary>
    private void GetSortedRange(DateRange date, out DateRange toDate, out DateRange fromDate)
    {
        bool isExtend = false;
        bool toYearExtend = false;
        bool isDRange = false;
        if (date.Contains(SelectedRange))
        {
            isDRange = true;
        }

        int compareInt = date.CompareTo(SelectedRange);

        if (compareInt < 0)
        {
            toYearExtend = true;
        }
        else if (compareInt > 0 && !isDRange)
        {
            isExtend = true;
        }

        toDate = SelectedRange;
        fromDate = date;

        if (isDRange)
        {
            toDate = fromDate;
        }

        if (isExtend)
        {
            return;
        }

        if (toYearExtend)
        {
            toDate = date;
            fromDate = SelectedRange;
        }
    }

    /// <summary>
    /// Moves only the focus to today; the selection and the anchor are unchanged.
    /// </summary>
    protected virtual void SetFocusToToday()
    {
        FocusDate = DateTime.Today;
    }

    /// <summary>
    /// Starts a selection change at the specified date.
    /// </summary>
    internal void ApplyDateSelection(DateTime a)
    {
        // Ctrl and Shift are kept in fields so that the Extend calls in the same sequence act on
        // the keys as they were at the start.
        ModifierKeyReader.ReadControlAndShiftKeys(out ctrlPress, out shiftPress);
        // The cache starts from the committed selection, so Ctrl additions and removals are
        // applied on top of it.
        SnapshotSelection();

        DateTime dtTemp = AnchorDate;
        DateTime dtEnd = a;
        if (dtTemp > dtEnd)
        {
            dtEnd = AnchorDate;
            dtTemp = a;
        }

        // Starts the calendar's selection update; CommitSelection or DiscardSelection must follow
        // to end it.
        _dropDownCalendar.BeginSelectionUpdate();

        switch (SelectionMode)
        {
            case CalendarSelectionMode.SingleDate:
                SelectedDates.Clear();
                // Ctrl on an unselected date selects it, while Ctrl on a selected date leaves the
                // cache empty and sets the flag, so committing deselects it.
                if (ctrlPress)
                {
                    if (!IsDateSelected(a))
                    {
                        SelectedDates.Add(a);
                    }
                    else
                    {
                        _isInternalRangeChange = true;
                    }
                }
                else
                {
                    SelectedDates.Add(a);
                }

                AnchorDate = a;
                FocusDate = a;
                break;
            case CalendarSelectionMode.SingleRange:
                if (!shiftPress)
                {
                    AnchorDate = a;
                    FocusDate = a;
                    SelectedDates.Clear();
                    SelectedDates.Add(a);
                }
                else
                {
                    FocusDate = a;
                    SelectedDates.Clear();
                    SelectedDates.AddRange(dtTemp, dtEnd);
                }
                break;
            case CalendarSelectionMode.MultipleRange:
                if (!shiftPress)
                {
                    if (!ctrlPress)
                    {
                        SelectedDates.Clear();
                        SelectedDates.Add(a);
                    }
                    else if (!IsDateSelected(a))
                    {
                        SelectedDates.Add(a);
                    }
                    else
                    {
                        // Ctrl on a committed date removes it and flags the sequence, so a
                        // following ExtendSelection also removes the span it sweeps.
                        _isInternalRangeChange = true;
                        SelectedDates.Remove(a);
                    }
                    AnchorDate = a;
                    FocusDate = a;
                }
                else
                {
                    FocusDate = a;
                    // With Shift the anchor stays; adding Ctrl keeps the existing dates and adds
                    // the anchor-to-date span, while without Ctrl the span replaces them.
                    if (!ctrlPress)
                    {
                        SelectedDates.Clear();
                    }
                    SelectedDates.AddRange(dtTemp, dtEnd);
                }
                break;
            case CalendarSelectionMode.None:
                FocusDate = a;
                break;
            default: break;
        }

    }

    /// <summary>
    /// Selected date range in calendar. 
    /// </summary>
    internal void ApplyDateRangeSelection(DateTime fromDate, DateTime toDate)
    {
        // Swaps the bounds into ascending order: (Mar 9, Mar 2) becomes the range Mar 2 to Mar 9.
        DateTime dtTemp = toDate;
        if (fromDate.CompareTo(toDate) > 0)
        {
            toDate = fromDate;
            fromDate = dtTemp;
        }
        DateRange dRange = new DateRange(fromDate, toDate);
        ApplyRangeSelection(dRange);
    }

    /// <summary>
    /// Range form of ApplyDateSelection with the same start-up steps. IsRangeSelectable is true
    /// when the committed selection fully contains or partly overlaps the range, so Ctrl on such a
    /// range sets the flag and removes the range instead of adding it.
    /// </summary>
    private void ApplyRangeSelection(DateRange date)
    {
        ModifierKeyReader.ReadControlAndShiftKeys(out ctrlPress, out shiftPress);
        SnapshotSelection();

        DateRange toDate;
        DateRange fromDate;
        GetSortedRange(date, out toDate, out fromDate);

        _dropDownCalendar.BeginSelectionUpdate();

        switch (SelectionMode)
        {
            case CalendarSelectionMode.SingleDate:
                SelectedDates.Clear();
                if (ctrlPress)
                {
                    if (!IsRangeSelectable(date.Start, date.End))
                    {
                        SelectedDates.Add(date.Start);
                    }
                    else
                    {
                        _isInternalRangeChange = true;
                    }
                }
                else
                {
                    SelectedDates.Add(date.Start);
                }

                AnchorDate = date.Start;
                FocusDate = date.Start;
                break;
            case CalendarSelectionMode.SingleRange:
                if (!shiftPress)
                {
                    AnchorDate = date.Start;
                    FocusDate = date.Start;
                    SelectedDates.Clear();
                    SelectedDates.AddRange(date.Start, date.End);
                }
                else
                {
                    FocusDate = date.Start;
                    SelectedDates.Clear();
                    SelectedDates.AddRange(toDate.Start, fromDate.End);
                }
                break;
            case CalendarSelectionMode.MultipleRange:
                if (!shiftPress)
                {
                    if (!ctrlPress)
                    {
                        SelectedDates.Clear();
                        SelectedDates.AddRange(date.Start, date.End);
                    }
                    else
                    {
                        if (!IsRangeSelectable(date.Start, date.End))
                        {
                            SelectedDates.AddRange(date.Start, date.End);
                        }
                        else
                        {
                            _isInternalRangeChange = true;

                            SelectedDates.RemoveRange(date.Start, date.End);
                        }
                    }
                    AnchorDate = date.Start;
                    FocusDate = date.Start;
                }
                else
                {
                    FocusDate = date.Start;
                    if (!ctrlPress)
                    {
                        SelectedDates.Clear();
                    }
                    SelectedDates.AddRange(toDate.Start, fromDate.End);
                }
                break;
            case CalendarSelectionMode.None:
                FocusDate = date.Start;
                break;
            default: break;
        }
    }


    /// <summary>
    /// Rebuilds the cache for a new end date without reading the keyboard, using the Ctrl state
    /// stored by the last Apply call; the span always runs between AnchorDate and the given date in
    /// ascending order.
    /// </summary>
    internal void ExtendSelection(DateTime a)
    {
        DateTime dtTemp = _lastSelectedDate;
        DateTime dtEnd = a;
        if (dtTemp > dtEnd)
        {
            dtEnd = _lastSelectedDate;
            dtTemp = a;
        }

        switch (SelectionMode)
        {
            // SingleDate ignores the span and simply moves to the new date.
            case CalendarSelectionMode.SingleDate:
                SelectedDates.Clear();
                SelectedDates.Add(a);

                AnchorDate = a;
                FocusDate = a;
                break;
            case CalendarSelectionMode.SingleRange:
                FocusDate = a;
                SelectedDates.Clear();
                SelectedDates.AddRange(dtTemp, dtEnd);
                break;
            case CalendarSelectionMode.MultipleRange:
                FocusDate = a;
                SelectedDates.Clear();
                // With Ctrl the cache is rebuilt from the committed selection, then the span is
                // added or, if the sequence began on a selected date, removed: committed Jan 1–3,
                // anchor Jan 10 and extend to Jan 12 give Jan 1–3 plus Jan 10–12.
                if (ctrlPress)
                {
                    SelectedDates.AddRanges(DisplayModel);
                    if (_isInternalRangeChange)
                    {
                        SelectedDates.RemoveRange(dtTemp, dtEnd);
                    }
                    else
                    {
                        SelectedDates.AddRange(dtTemp, dtEnd);
                    }

                }
                else
                {
                    SelectedDates.AddRange(dtTemp, dtEnd);
                }
                break;
            case CalendarSelectionMode.None:
                break;
            default: break;
        }

    }

    internal void ExtendDateRange(DateTime fromDate, DateTime toDate)
    {
        DateTime dtTemp = toDate;
        if (fromDate.CompareTo(toDate) > 0)
        {
            toDate = fromDate;
            fromDate = dtTemp;
        }
        DateRange dRange = new DateRange(fromDate, toDate);
        ExtendRange(dRange);
    }

    /// <summary>
    /// Range form of ExtendSelection; the span runs from toDate.Start to fromDate.End as ordered by
    /// GetSortedRange.
    /// </summary>
    private void ExtendRange(DateRange date)
    {
        DateRange toDate;
        DateRange fromDate;
        GetSortedRange(date, out toDate, out fromDate);

        switch (SelectionMode)
        {
            case CalendarSelectionMode.SingleDate:
                SelectedDates.Clear();
                SelectedDates.Add(date.Start);

                AnchorDate = date.Start;
                FocusDate = date.Start;
                break;
            case CalendarSelectionMode.SingleRange:
                FocusDate = date.Start;
                SelectedDates.Clear();
                SelectedDates.AddRange(toDate.Start, fromDate.End);
                break;
            case CalendarSelectionMode.MultipleRange:
                FocusDate = date.Start;
                SelectedDates.Clear();
                if (ctrlPress)
                {
                    SelectedDates.AddRanges(DisplayModel);
                    if (_isInternalRangeChange)
                    {
                        SelectedDates.RemoveRange(toDate.Start, fromDate.End);
                    }
                    else
                    {
                        SelectedDates.AddRange(toDate.Start, fromDate.End);
                    }
                }
                else
                {
                    SelectedDates.AddRange(toDate.Start, fromDate.End);
                }
                break;
            case CalendarSelectionMode.None:
                break;
            default: break;
        }
    }

    /// <summary>
    /// Same as CommitSelection, including the end of the calendar's selection update.
    /// </summary>
    internal void Refresh()
    {
        CommitSelection();
    }

    /// <summary>
    /// Copies the committed selection into the selected date cache.
    /// </summary>
    internal void SnapshotSelection()
    {
        // The cache gets its own range list, so later cache edits leave the display model
        // unchanged; both Clear and AddRanges raise SelectionChanged.
        SelectedDates.Clear();
        SelectedDates.AddRanges(DisplayModel);
    }

    /// <summary>
    /// Applies the selected date cache to the committed selection.
    /// </summary>
    internal void CommitSelection()
    {
        // If the display model is already changing, the cache is not written, but the flag, the
        // cache and the calendar update are still reset below, so the pending selection is
        // dropped.
        if (!DisplayModel.IsChanging)
        {
            DisplayModel.BeginChange();
            DisplayModel.Clear();
            DisplayModel.AddRanges(SelectedDates);
            DisplayModel.EndChange();
        }
        _isInternalRangeChange = false;
        SelectedDates.Clear();
        _dropDownCalendar.EndSelectionUpdate();
    }

    /// <summary>
    /// Empties the selected date cache. 
    /// </summary>
    internal void DiscardSelection()
    {
        SelectedDates.Clear();
        _dropDownCalendar.EndSelectionUpdate();
        _isInternalRangeChange = false;
    }

    /// <summary>
    /// On failure the change is cancelled and the exception rethrown; EndChange runs only after a
    /// successful clear.
    /// </summary>
    private void ClearDisplayModel()
    {
        try
        {
            DisplayModel.BeginChange();
            DisplayModel.Clear();
        }
        catch
        {
            DisplayModel.CancelChange();
            throw;
        }
        DisplayModel.EndChange();
    }

    private void InvalidateDisplayModel()
    {
        DisplayModel.Invalidate();
    }

    /// <summary>
    /// Forwards the event with the cache as sender and empty event args.
    /// </summary>
    private void OnSelectedDatesChanged(object sender, EventArgs e)
    {
        if (_selectionChanged != null)
        {
            _selectionChanged(sender, EventArgs.Empty);
        }
    }

    public bool ContainsRange(DateTime fromDate, DateTime toDate)
    {
        bool? result = SelectedDates.CheckRange(fromDate, toDate);
        // True when the cache fully contains the range, or partly overlaps it (CheckRange returns
        // null); false only when no cached range overlaps it.
        return (!result.HasValue) || (result.Value == true);
    }

    public bool ContainsDate(DateTime fromDate)
    {
        return SelectedDates.Contains(fromDate);
    }


    /// <summary>
    /// IsDateSelected and IsRangeSelectable test the committed display model, whereas ContainsDate
    /// and ContainsRange test the cache.
    /// </summary>
    internal bool IsDateSelected(DateTime fromDate)
    {
        return DisplayModel.Contains(fromDate);
    }

    internal bool IsRangeSelectable(DateTime fromDate, DateTime toDaate)
    {
        bool? result = DisplayModel.CheckRange(fromDate, toDaate);
        return (result == null) || (result.Value == true);
    }

    /// <summary>
    /// Occurs when the selected date cache changes.
    /// </summary>
    public event EventHandler SelectionChanged
    {
        // Lock-free subscribe: the combined delegate is stored only if the field still holds the
        // value read, and otherwise the loop retries with the newer value.
        add
        {
            EventHandler eventHandler = this._selectionChanged;
            EventHandler comparand;
            do
            {
                comparand = eventHandler;
                EventHandler value2 = (EventHandler)Delegate.Combine(comparand, value);
                eventHandler = Interlocked.CompareExchange(ref this._selectionChanged, value2, comparand);
            }
            while (eventHandler != comparand);
        }
        // The same retry loop, using Delegate.Remove.
        remove
        {
            EventHandler eventHandler = this._selectionChanged;
            EventHandler comparand;
            do
            {
                comparand = eventHandler;
                EventHandler value2 = (EventHandler)Delegate.Remove(comparand, value);
                eventHandler = Interlocked.CompareExchange(ref this._selectionChanged, value2, comparand);
            }
            while (eventHandler != comparand);
        }
    }

    #endregion
}
