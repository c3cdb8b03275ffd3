/*
 * Builds one page of a drop-down calendar: a 7×6 grid of day buttons with week titles and week
 * numbers for month mode, and a 4×3 grid of calendar buttons for year and decade modes. Both grids
 * come from the control template. Their contents are rebuilt on every template apply and filled
 * from generators that belong to the owning GcDropDownCalendar. The owner's notification handlers
 * then push changes back into the buttons: selection, highlight, holidays, blackout, styles,
 * display date and mode. Mouse input on the buttons goes straight back to the owner. Which period
 * the page shows comes from the owner's displayed date, offset by this item's Index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet;
namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Represents a Calendar item.
    /// </summary>
    [TemplateVisualState(Name = "Month", GroupName = "DisplayModeStates")]
    [TemplateVisualState(Name = "Year", GroupName = "DisplayModeStates")]
    [TemplateVisualState(Name = "Decade", GroupName = "DisplayModeStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplatePart(Name = DayViewPartName, Type = typeof(Grid))]
    [TemplatePart(Name = CalendarViewPartName, Type = typeof(Grid))]
    [DesignTimeVisible(false)]
    public class CalendarItem : Control
    {
        #region constant
        /// <summary>
        /// Names of the visual states declared on the class. ChangeVisualState picks one of Month,
        /// Year or Decade, then separately either Disabled or Normal.
        /// </summary>
        private const string DisplayModeState = "DisplayModeStates";
        private const string MonthDisplayState = "Month";
        private const string YearDisplayState = "Year";
        private const string DecadeDisplayState = "Decade";
        /// <summary>
        /// Template part names looked up in GetTemplateChildren. If a part is missing, its grid
        /// field stays null and every method that checks MonthViewGrid or YearViewGrid does
        /// nothing.
        /// </summary>
        private const string DayViewPartName = "PART_MonthView";
        private const string CalendarViewPartName = "PART_YearView";
        private const int MonthDayViewColumn = 1;
        private const int MonthDayViewRow = 1;
        /// <summary>
        /// The day view has 7 columns and 6 rows of day buttons, so MonthTotalDayView is 7 × 6 =
        /// 42. That is the number of positions PickDateFromDayButtons scans.
        /// </summary>
        private const int MonthDayViewColumnCount = 7;
        private const int MonthDayViewRowCount = 6;
        private const int MonthWeekTitleCount = 7;
        private const int MonthTotalDayView = 42;
        private const int YearMonthViewCount = 12;
        private const int YearMonthViewColumn = 1;
        private const int YearMonthViewRow = 1;
        /// <summary>
        /// The year view has 4 columns and 3 rows, giving YearMonthViewCount = 12 calendar buttons,
        /// numbered in row-major order.
        /// </summary>
        private const int YearMonthViewColumnCount = 4;
        private const int YearMonthViewRowCount = 3;
        internal const int DayCellCapacity = 56;
        #endregion
        #region fields
        /// <summary>
        /// Offset of this page from the owner's displayed date, counted in units of the current
        /// mode. DisplayedDate adds it, so 0 is the first page.
        /// </summary>
        internal static readonly DependencyProperty IndexProperty = DependencyProperty.Register("Index", typeof(int), typeof(CalendarItem), new PropertyMetadata((int)0));

        /// <summary>
        /// Read-only property: outside code can read HeaderInfo, but only SetHeaderInfo can write
        /// it, through this key.
        /// </summary>
        private static readonly DependencyPropertyKey HeaderInfoPropertyKey = DependencyProperty.RegisterReadOnly("HeaderInfo", typeof(HeaderInfo), typeof(CalendarItem), new PropertyMetadata((PropertyChangedCallback)null));

		public static readonly DependencyProperty HeaderInfoProperty = HeaderInfoPropertyKey.DependencyProperty;

        /// <summary>
        /// Extra margin for the template to bind to; nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty InnerMarginProperty = DependencyProperty.Register("InnerMargin", typeof(Thickness), typeof(CalendarItem), new PropertyMetadata(new Thickness(0)));

		/// <summary>
		/// The owning calendar, set through Owner. Most updates need it, and methods that run
		/// without it fall back to Today and Month mode.
		/// </summary>
		private GcDropDownCalendar _calendar;
		private Grid _dayView;
        private Grid _yearView;
        /// <summary>
        /// Each map is keyed by grid position, from 0 to 41 for day buttons, 0 to 6 for titles, 0
        /// to 5 for week numbers and 0 to 11 for calendar buttons. Each key holds a list, though
        /// the creation code here adds only one element per key. Most updates read only element 0.
        /// </summary>
        private MultiValueMap<WeekNumber> _weekNumbers;
        private MultiValueMap<WeekTitle> _weekTitles;
        private MultiValueMap<CalendarDayButton> _calendarDayButtons;
        private MultiValueMap<CalendarButton> _calendarButtons;
        /// <summary>
        /// Header buttons found anywhere in this item's visual tree after the template is applied.
        /// They get the owner's CalendarHeaderButtonStyle.
        /// </summary>
        private List<CalendarHeaderButton> _calendarHeaderButtons;
        #endregion
        #region peoperties
        /// <summary>Gets or sets the inner margin around the CalendarItem</summary>
        public Thickness InnerMargin
        {
            get => (Thickness)GetValue(InnerMarginProperty);
            set => SetValue(InnerMarginProperty, value);
        }
        /// <summary>
        /// Set by whoever lays out several pages. It is stored in a dependency property, so it can
        /// also be bound.
        /// </summary>
        internal int Index
        {
            get => (int)GetValue(IndexProperty);
            set => SetValue(IndexProperty, value);
        }

		/// <summary>
		/// Gets the header information.
		/// </summary>
		public HeaderInfo HeaderInfo => (HeaderInfo)GetValue(HeaderInfoProperty);
        #endregion
        #region internal properties
        /// <summary>
        /// Plain field accessor. Assigning an owner does not subscribe to its events or refresh the
        /// view; the view is refreshed later, by OnApplyTemplate or an owner notification.
        /// </summary>
        internal GcDropDownCalendar Owner
        {
            get => _calendar;
            set => _calendar = value;
        }
        #endregion
        #region  events
        /// <summary>
        /// Asks the owner, for the date shown in the first button at each position, whether it is
        /// blacked out. The flag is written onto the shared DayInfo, so the button reflects it
        /// through its data.
        /// </summary>
        internal void UpdateBlackedOutDays(object sender, System.EventArgs e)
        {
            if (_calendar != null && MonthViewGrid != null)
            {
                foreach (var btns in DayButtons)
                {
                    var btn = btns.Value;
                    if (btn != null && btn.Count > 0)
                    {
                        var dayInfo = btn[0].DayInfo;
                        if (dayInfo != null)
                        {
                            dayInfo.IsBlackedOut = _calendar.IsBlackedOutDate(dayInfo.Date);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Acts only when the sender is this item's own owner, so a handler attached to some other
        /// calendar has no effect.
        /// </summary>
        internal void OnOwnerSelectedDatesChanged(object sender, EventArgs e)
        {
            if (_calendar != null && _calendar == sender as GcDropDownCalendar)
            {
                UpdateDaySelections();
            }
        }
        /// <summary>
        /// Same owner check as the selection handler. It then refreshes day highlights or
        /// calendar-button highlights, depending on the mode.
        /// </summary>
        internal void OnOwnerHighlightChanged(object sender, EventArgs e)
        {
            if (_calendar != null && _calendar == sender as GcDropDownCalendar)
            {
                UpdateDayHighlighted();
            }
        }
        /// <summary>
        /// Year and Decade both go to the calendar-button path, because any mode other than Month
        /// uses the year grid.
        /// </summary>
        private void UpdateDayHighlighted()
        {
            switch (CurrentMode)
            {
                case CalendarMode.Month:
                    UpdateDayViewHighlighted();
                    break;
                default:
                    UpdateCalendarViewHighlighted();
                    break;
            }
        }
        /// <summary>
        /// Each calendar button covers a range of dates. It is marked as having highlighted days
        /// when the owner reports a highlighted date between the range's StartDate and EndDate.
        /// </summary>
        private void UpdateCalendarViewHighlighted()
        {
            if (YearViewGrid != null)
            {
                foreach (var btns in CalendarButtons)
                {
                    var btn = btns.Value;
                    if (btn != null && btn.Count > 0)
                    {
                        var calendarInfo = btn[0].CalendarInfo;
                        if (calendarInfo != null)
                        {
                            calendarInfo.HasHighlightedDays = _calendar.IsHighlightedDate(calendarInfo.StartDate, calendarInfo.EndDate);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Recomputes IsHighlighted from the owner for each day position. The owner then reapplies
        /// its highlight to the button itself.
        /// </summary>
        private void UpdateDayViewHighlighted()
        {
            if (MonthViewGrid != null)
            {
                foreach (var btns in DayButtons)
                {
                    var btn = btns.Value;
                    if (btn != null && btn.Count > 0)
                    {
                        var dayInfo = btn[0].DayInfo;
                        if (dayInfo != null)
                        {
                            dayInfo.IsHighlighted = _calendar.IsHighlightedDate(dayInfo.Date);
                        }
                        // Runs even when DayInfo is null, so every non-empty position gets the
                        // owner's highlight treatment.
                        _calendar.SetButtonHighlighted(btn[0]);
                    }
                }
            }
        }
        /// <summary>
        /// Mode dispatch as in UpdateDayHighlighted: month mode marks single days, and the other
        /// modes mark ranges.
        /// </summary>
        private void UpdateDaySelections()
        {
            switch (CurrentMode)
            {
                case CalendarMode.Month:
                    UpdateDayViewSelected();
                    break;
                default:
                    UpdateYearViewSelected();
                    break;
            }
        }
        /// <summary>
        /// A calendar button counts as selected when the owner has any selected day inside its
        /// StartDate–EndDate range. For example, in Year mode a month's button lights up if one day
        /// of that month is selected.
        /// </summary>
        private void UpdateYearViewSelected()
        {
            if (YearViewGrid != null)
            {
                foreach (var btns in CalendarButtons)
                {
                    var btn = btns.Value;
                    if (btn != null && btn.Count > 0)
                    {
                        var info = btn[0].CalendarInfo;
                        if (info != null)
                        {
                            info.HasSelectedDays = _calendar.IsSelectedDayInRange(info.StartDate, info.EndDate);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sets IsSelected for each shown day from the owner's selection, then has the owner
        /// restyle the button. That way selection and highlight stay in step.
        /// </summary>
        private void UpdateDayViewSelected()
        {
            if (MonthViewGrid != null)
            {
                foreach (var btns in DayButtons)
                {
                    var btn = btns.Value;
                    if (btn != null && btn.Count > 0)
                    {
                        var dayInfo = btn[0].DayInfo;
                        if (dayInfo != null)
                        {
                            dayInfo.IsSelected = _calendar.QueryIsSelected(dayInfo.Date);
                        }
                        _calendar.SetButtonHighlighted(btn[0]);
                    }
                }
            }
        }
        /// <summary>
        /// Routes an owner style change by the property that changed. The item's own style is set
        /// or cleared directly. Header buttons are restyled whether or not a grid exists. Calendar
        /// buttons are restyled only when the year grid exists, and day, week-title and week-number
        /// styles only when the month grid exists.
        /// </summary>
        internal void OnOwnerStyleChanged(object sender, ValueChangedArgs<Style> args)
        {
            if (args.Property == GcDropDownCalendar.CalendarItemStyleProperty)
            {
                // A null new style clears the local Style, so the item falls back to its default
                // style key instead of being left with no style.
                if (args.NewValue != null)
                {
                    SetValue(StyleProperty, args.NewValue);
                }
                else
                {
                    this.ClearValue(StyleProperty);
                }
            }
            else if (args.Property == GcDropDownCalendar.CalendarHeaderButtonStyleProperty)
            {
                // Goes to the overload that picks between clearing and setting, based on whether
                // the new value is null.
                ApplyCalendarHeaderButtonStyle(args);
            }
            else if (args.Property == GcDropDownCalendar.CalendarButtonStyleProperty)
            {
                // Without the year grid, no calendar buttons exist to restyle.
                if (YearViewGrid != null)
                {
                    ApplyCalendarButtonStyle(args);
                }
            }
            else if (args.Property == GcDropDownCalendar.CalendarDayButtonStyleProperty || args.Property == GcDropDownCalendar.WeekTitleStyleProperty || args.Property == GcDropDownCalendar.WeekNumberStyleProperty)
            {
                // All three month-grid styles share one handler, which tells them apart again by
                // args.Property.
                if (MonthViewGrid != null)
                {
                    ApplyStyleChange(args);
                }
            }
        }
        /// <summary>
        /// A null style means the owner's value was removed, so header buttons fall back to their
        /// own default style rather than being given null.
        /// </summary>
        private void ApplyCalendarHeaderButtonStyle(ValueChangedArgs<Style> args)
        {
            if (args.NewValue == null)
            {
                ClearCalendarHeaderButtonStyle();
            }
            else
            {
                ApplyCalendarHeaderButtonStyle(args.NewValue);
            }
        }

        /// <summary>
        /// Writes the same Style instance onto every header button found in the template.
        /// </summary>
        private void ApplyCalendarHeaderButtonStyle(Style style)
        {
            if (_calendarHeaderButtons != null)
            {
                foreach (var button in _calendarHeaderButtons)
                {
                    button.SetValue(FrameworkElement.StyleProperty, style);
                }
            }
        }

        private void ClearCalendarHeaderButtonStyle()
        {
            if (_calendarHeaderButtons != null)
            {
                foreach (var button in _calendarHeaderButtons)
                {
                    button.ClearValue(FrameworkElement.StyleProperty);
                }
            }
        }
        /// <summary>
        /// Same null-versus-value split as for header buttons, applied to all calendar buttons.
        /// </summary>
        private void ApplyCalendarButtonStyle(ValueChangedArgs<Style> args)
        {
            if (args.NewValue == null)
            {
                ClearCalendarButtonStyle();
            }
            else
            {
                ApplyCalendarButtonStyle(args.NewValue);
            }
        }
        internal void OnOwnerHolidaysChanged(object sender, EventArgs e)
        {
            UpdateDayHolidays();
        }
        /// <summary>
        /// For each day shown, asks the owner for its DayType and the matching holiday data, then
        /// sets the flags from it. IsHoliday covers ForcedHoliday, Holiday and OverriddenHoliday.
        /// WeeklyHoliday sets only IsWeeklyHoliday, and ForcedWorkday sets only IsForceWorkday.
        /// </summary>
        private void UpdateDayHolidays()
        {
            if (MonthViewGrid != null)
            {
                foreach (var btns in DayButtons)
                {
                    var btn = btns.Value;
                    if (btn != null && btn.Count > 0)
                    {
                        var dayInfo = btn[0].DayInfo;
                        if (dayInfo != null)
                        {
                            // Starts as null and is passed by ref, so QueryDayType can fill it in.
                            // Whatever it holds afterwards is stored on the DayInfo.
                            HolidaySetting holidaySetting = null;
                            IHoliday holiday = null;
                            DayType dayType = _calendar.QueryDayType(dayInfo.Date, ref holidaySetting, out holiday);
                            dayInfo.Holiday = holiday;
                            dayInfo.HolidaySettings = holidaySetting;
                            dayInfo.IsForceWorkday = dayType == DayType.ForcedWorkday;
                            dayInfo.IsOverrideHoliday = dayType == DayType.OverriddenHoliday;
                            dayInfo.IsWeeklyHoliday = dayType == DayType.WeeklyHoliday;
                            // OverriddenHoliday sets both IsOverrideHoliday and IsHoliday, so an
                            // overridden holiday still shows as a holiday.
                            dayInfo.IsHoliday = dayType == DayType.ForcedHoliday || dayType == DayType.Holiday || dayType == DayType.OverriddenHoliday;
                        }
                        _calendar.SetButtonHighlighted(btn[0]);
                    }
                }
            }
        }
        /// <summary>
        /// Has no sender check, unlike the display handlers. Any data change rebuilds the header
        /// and the buttons for the current mode.
        /// </summary>
        internal void OnOwnerDataChanged(object sender, EventArgs args)
        {
            UpdateCalendarView();
        }
        /// <summary>
        /// Moves keyboard focus only while focus is already inside the owner. This keeps a
        /// programmatic FocusedDate change from stealing focus from elsewhere.
        /// </summary>
        internal void OnOwnerFocusChanged(object sender, EventArgs args)
        {
            if (_calendar != null && _calendar == sender && _calendar.IsKeyboardFocusWithin)
            {
                TrySetCalendarButtonFocus(_calendar.FocusedDate);
            }
        }
        /// <summary>
        /// Returns false for any mode other than Month, Year and Decade. In those three modes it
        /// returns whatever the mode-specific helper returns.
        /// </summary>
        private bool TrySetCalendarButtonFocus(DateTime date)
        {
            switch (CurrentMode)
            {
                case CalendarMode.Month:
                    return TrySetDayButtonFocus(date);
                case CalendarMode.Year:
                case CalendarMode.Decade:
                    return TrySetCalendarButtonFocused(date);
                default:
                    return false;
            }
        }
        /// <summary>
        /// Returns false when no button shows the date, when the button already holds keyboard
        /// focus, or when Focus() refuses. Focus is never requested twice.
        /// </summary>
        private bool TrySetDayButtonFocus(DateTime date)
        {
            CalendarDayButton calendarDayButton = FindDayButton(date, 0);
            return calendarDayButton != null && !calendarDayButton.IsKeyboardFocusWithin && calendarDayButton.Focus();
        }
        private bool TrySetCalendarButtonFocused(DateTime date)
        {
            CalendarButton calendarButton = FindCalendarButton(date, 0);
            return calendarButton != null && !calendarButton.IsKeyboardFocusWithin && calendarButton.Focus();
        }
        /// <summary>
        /// Compares only the date part, so the time in the argument is ignored. Position picks an
        /// element from each key's list rather than a grid cell; callers in this file pass 0.
        /// Returns the first match in map order, or null.
        /// </summary>
        internal CalendarDayButton FindDayButton(DateTime date, int position)
        {
            if (MonthViewGrid != null)
            {
                DateTime date1 = date.Date;
                foreach (var btns in DayButtons)
                {
                    var btn = btns.Value;
                    if (btn != null && btn.Count > 0)
                    {
                        var dayInfo = btn[position].DayInfo;
                        if (dayInfo != null && dayInfo.Date == date1)
                        {
                            return btn[position];
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Finds the calendar button whose date range contains the date, ignoring its time. For
        /// example, in Year mode any date in March matches the March button.
        /// </summary>
        internal CalendarButton FindCalendarButton(DateTime date, int position)
        {
            if (YearViewGrid != null)
            {
                DateTime date1 = date.Date;
                foreach (var btns in CalendarButtons)
                {
                    var btn = btns.Value;
                    if (btn != null && btn.Count > 0)
                    {
                        var calendarInfo = btn[position].CalendarInfo;
                        if (calendarInfo != null && calendarInfo.StartDate <= date1 && calendarInfo.EndDate >= date1)
                        {
                            return btn[position];
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// The only way to write HeaderInfo, since the public property is read-only.
        /// </summary>
        internal void SetHeaderInfo(HeaderInfo info)
        {
            SetValue(HeaderInfoPropertyKey, info);
        }
        /// <summary>
        /// Display mode, display date and view changes all lead to a full UpdateCalendarView. Only
        /// a view change also refreshes the visual state.
        /// </summary>
        internal void OnOwnerDisplayModeChanged(object sender, EventArgs e)
        {
            if (_calendar != null && _calendar == sender as GcDropDownCalendar)
            {
                UpdateCalendarView();
            }
        }
        internal void OnOwnerDisplayDateChanged(object sender, ChangeArgs args)
        {
            if (_calendar != null && _calendar == sender as GcDropDownCalendar)
            {
                UpdateCalendarView();
            }
        }
        internal void OnOwnerViewChanged(object sender, EventArgs e)
        {
            if (_calendar != null && _calendar == sender as GcDropDownCalendar)
            {
                UpdateCalendarView();
                RefreshVisualState();
            }
        }
        /// <summary>
        /// These return null until GetTemplateChildren finds the parts, and again if the new
        /// template lacks them. Most update methods are guarded on this.
        /// </summary>
        internal Grid MonthViewGrid => _dayView;

        internal Grid YearViewGrid => _yearView;

        /// <summary>
        /// The date this page represents. It is the owner's displayed date moved by Index units at
        /// the level that matches the current mode, so Index 0 is the owner's date itself. Without
        /// an owner it is today.
        /// </summary>
        internal DateTime DisplayedDate => _calendar == null ? DateTime.Today : CalendarHelper.AddUnits(_calendar.DisplayedDate, CalendarHelper.ToCalendarLevel(CurrentMode), Index);

        /// <summary>
        /// Without an owner this falls back to Month, so the item is treated as a day view.
        /// </summary>
        internal CalendarMode CurrentMode => _calendar == null ? CalendarMode.Month : _calendar.DisplayMode;
        #endregion
        #region public methods

        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. 
        /// In simplest terms, this means the method is called just before a UI element displays in an application. 
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Template rebuilding sits between BeginTemplateApply and EndTemplateApply on the
            // shared helper. The visual state is updated only after the bracket closes.
            TemplateHelperAccess.BeginTemplateApply();
            // Must run before GetTemplateChildren overwrites _dayView and _yearView. It detaches
            // handlers and clears children on the grids from the previous template.
            ResetTemplate();
            base.OnApplyTemplate();
            GetTemplateChildren();
            UpdateHeaderInfo();
            TemplateHelperAccess.EndTemplateApply();
            // Passes false, so the control jumps straight to its state when a template is applied,
            // with no transitions.
            UpdateVisualState(false);
        }

        /// <summary>
        /// Undoes everything GetTemplateChildren set up: header button styles, mouse handlers,
        /// generated children, the position maps and the GridLayout offsets. A second template
        /// apply then starts from empty maps instead of adding duplicate buttons under the same
        /// keys.
        /// </summary>
        private void ResetTemplate()
        {
            if (_calendarHeaderButtons != null)
            {
                foreach (var btn in _calendarHeaderButtons)
                {
                    btn.ClearValue(FrameworkElement.StyleProperty);
                }
                _calendarHeaderButtons.Clear();
            }
            if (_dayView != null)
            {
                // Handlers are removed while DayButtons still lists the buttons. Clearing the map
                // first would leave no way to reach them.
                RemoveDayButtonHandler();
                _dayView.Children.Clear();
                WeekTitles.Clear();
                WeekNumbers.Clear();
                DayButtons.Clear();
                _dayView.ClearValue(GridLayout.UpOffsetProperty);
                _dayView.ClearValue(GridLayout.DownOffsetProperty);
                _dayView.ClearValue(GridLayout.LeftOffsetProperty);
                _dayView.ClearValue(GridLayout.RightOffsetProperty);
            }
            if (_yearView != null)
            {
                RemoveCalendarButtonHandler();
                _yearView.Children.Clear();
                CalendarButtons.Clear();
                _yearView.ClearValue(GridLayout.UpOffsetProperty);
                _yearView.ClearValue(GridLayout.DownOffsetProperty);
                _yearView.ClearValue(GridLayout.LeftOffsetProperty);
                _yearView.ClearValue(GridLayout.RightOffsetProperty);
            }
        }
        #endregion
        #region private & protected methods

        /// <summary>
        /// Finds the two grids, fills each with its buttons, attaches mouse handlers and pushes the
        /// first data into them. Header buttons are collected last, because they are searched for
        /// in the finished visual tree.
        /// </summary>
        private void GetTemplateChildren()
        {
            _dayView = GetTemplateChild(DayViewPartName) as Grid;
            if (_dayView != null)
            {
                // These offsets equal the index strides of the row-major numbering. With 7
                // columns, one row up is position − 7, one row down is + 7, and one column left or
                // right is ∓ 1. For example, position 10 is directly below 3.
                GridLayout.SetUpOffset(_dayView, -MonthDayViewColumnCount);
                GridLayout.SetDownOffset(_dayView, MonthDayViewColumnCount);
                GridLayout.SetLeftOffset(_dayView, -1);
                GridLayout.SetRightOffset(_dayView, 1);
                CreateDayButtons();
                AddDayButtonHandler();
            }
            // The year grid uses a row stride of 4, its column count. Position 6 is directly below
            // 2.
            _yearView = GetTemplateChild(CalendarViewPartName) as Grid;
            if (_yearView != null)
            {
                GridLayout.SetUpOffset(_yearView, -YearMonthViewColumnCount);
                GridLayout.SetDownOffset(_yearView, YearMonthViewColumnCount);
                GridLayout.SetLeftOffset(_yearView, -1);
                GridLayout.SetRightOffset(_yearView, 1);
                CreateCalendarButtons();
                AddCalendarButtonHandler();
            }
            _calendarHeaderButtons = TreeSearch.FindVisualChildren<CalendarHeaderButton>(this);
            if (_calendarHeaderButtons != null)
            {
                foreach (var button in _calendarHeaderButtons)
                {
                    ApplyCalendarHeaderButtonStyle(button);
                }
            }
        }

        /// <summary>
        /// Copies the owner's effective header-button Style, whatever its source. If the owner has
        /// a local value that is not a Style, for example an explicit null, the button's local
        /// style is cleared. If the owner has neither, the button is left untouched. The
        /// element-level Apply*Style methods below follow the same rule.
        /// </summary>
        private void ApplyCalendarHeaderButtonStyle(CalendarHeaderButton btn)
        {
            if (_calendar != null)
            {
                var localValue = _calendar.ReadLocalValue(GcDropDownCalendar.CalendarHeaderButtonStyleProperty);
                if (_calendar.GetValue(GcDropDownCalendar.CalendarHeaderButtonStyleProperty) is Style style)
                {
                    btn.SetValue(FrameworkElement.StyleProperty, style);
                }
                else if (localValue != DependencyProperty.UnsetValue)
                {
                    btn.ClearValue(FrameworkElement.StyleProperty);
                }
            }
        }
        private void ApplyCalendarButtonStyle(CalendarButton btn)
        {
            if (_calendar != null)
            {
                var localValue = _calendar.ReadLocalValue(GcDropDownCalendar.CalendarButtonStyleProperty);
                if (_calendar.GetValue(GcDropDownCalendar.CalendarButtonStyleProperty) is Style style)
                {
                    btn.SetValue(FrameworkElement.StyleProperty, style);
                }
                else if (localValue != DependencyProperty.UnsetValue)
                {
                    btn.ClearValue(FrameworkElement.StyleProperty);
                }
            }
        }
        private void ApplyCalendarButtonStyle(Style style)
        {
            foreach (var btns in CalendarButtons)
            {
                var btn = btns.Value;
                if (btn != null)
                {
                    foreach (var button in btn)
                    {
                        button.SetValue(FrameworkElement.StyleProperty, style);
                    }
                }
            }
        }
        private void ClearCalendarButtonStyle()
        {
            foreach (var btns in CalendarButtons)
            {
                var btn = btns.Value;
                if (btn != null)
                {
                    foreach (var button in btn)
                    {
                        button.ClearValue(FrameworkElement.StyleProperty);
                    }
                }
            }
        }
        /// <summary>
        /// Creates 12 calendar buttons in row-major order, with position = row × 4 + column. Row 2,
        /// column 3 gives 2 × 4 + 3 = 11, the last button. Each button is styled before it enters
        /// the grid.
        /// </summary>
        private void CreateCalendarButtons()
        {
            for (int rowPosition = 0; rowPosition < YearMonthViewRowCount; rowPosition++)
            {
                for (int columnPosition = 0; columnPosition < YearMonthViewColumnCount; columnPosition++)
                {
                    CalendarButton calendarButton = new CalendarButton();
                    ApplyCalendarButtonStyle(calendarButton);
                    calendarButton.SetValue(Grid.RowProperty, rowPosition);
                    calendarButton.SetValue(Grid.ColumnProperty, columnPosition);
                    int position = rowPosition * YearMonthViewColumnCount + columnPosition;
                    calendarButton.Index = position;
                    CalendarButtons.AddItem(position, calendarButton);
                    _yearView.Children.Add(calendarButton);
                }
            }
        }
        /// <summary>
        /// Row 0 holds 7 week titles in grid columns 1–7, and column 0 holds 6 week numbers in grid
        /// rows 1–6. Their other coordinate is never set, so it stays at the Grid default of 0. The
        /// 42 day buttons fill rows 1–6 and columns 1–7.
        /// </summary>
        private void CreateDayButtons()
        {
            for (int columnPosition = 0; columnPosition < MonthDayViewColumnCount; columnPosition++)
            {
                WeekTitle weekTitle = new WeekTitle();
                ApplyWeekTitleStyle(weekTitle);
                weekTitle.Index = columnPosition;
                // Shifted by one column to leave column 0 free for the week numbers. The title's
                // map key stays the unshifted 0–6.
                Grid.SetColumn(weekTitle, columnPosition + 1);
                WeekTitles.AddItem(columnPosition, weekTitle);
                _dayView.Children.Add(weekTitle);
            }
            for (int rowPosition = 0; rowPosition < MonthDayViewRowCount; rowPosition++)
            {
                WeekNumber weekNumber = new WeekNumber();
                ApplyWeekNumberStyle(weekNumber);
                weekNumber.Index = rowPosition;
                // Shifted by one row to leave row 0 free for the week titles.
                Grid.SetRow(weekNumber, rowPosition + 1);
                WeekNumbers.AddItem(rowPosition, weekNumber);
                _dayView.Children.Add(weekNumber);
            }
            // Loops start at 1 because row 0 and column 0 hold titles and week numbers. Position
            // subtracts that offset again: grid row 1, column 1 gives 0, and row 6, column 7 gives
            // 5 × 7 + 6 = 41.
            for (int rowPosition = 1; rowPosition < (MonthDayViewRowCount + 1); rowPosition++)
            {
                for (int columnPosition = 1; columnPosition < (MonthDayViewColumnCount + 1); columnPosition++)
                {
                    CalendarDayButton calendarDayButton = new CalendarDayButton();
                    ApplyCalendarDayButtonStyle(calendarDayButton);
                    calendarDayButton.SetValue(Grid.RowProperty, rowPosition);
                    calendarDayButton.SetValue(Grid.ColumnProperty, columnPosition);
                    int position = (rowPosition - 1) * MonthDayViewColumnCount + (columnPosition - 1);
                    calendarDayButton.Index = position;
                    DayButtons.AddItem(position, calendarDayButton);
                    _dayView.Children.Add(calendarDayButton);
                }
            }
        }
        private void ApplyWeekTitleStyle(WeekTitle weekTitle)
        {
            if (_calendar != null)
            {
                var localValue = _calendar.ReadLocalValue(GcDropDownCalendar.WeekTitleStyleProperty);
                if (_calendar.GetValue(GcDropDownCalendar.WeekTitleStyleProperty) is Style style)
                {
                    weekTitle.SetValue(FrameworkElement.StyleProperty, style);
                }
                else if (localValue != DependencyProperty.UnsetValue)
                {
                    weekTitle.ClearValue(FrameworkElement.StyleProperty);
                }
            }
        }
        private void ApplyWeekNumberStyle(WeekNumber weekNumber)
        {
            if (_calendar != null)
            {
                var localValue = _calendar.ReadLocalValue(GcDropDownCalendar.WeekNumberStyleProperty);
                if (_calendar.GetValue(GcDropDownCalendar.WeekNumberStyleProperty) is Style style)
                {
                    weekNumber.SetValue(FrameworkElement.StyleProperty, style);
                }
                else if (localValue != DependencyProperty.UnsetValue)
                {
                    weekNumber.ClearValue(FrameworkElement.StyleProperty);
                }
            }
        }

        private void ApplyCalendarDayButtonStyle(CalendarDayButton monthCalendarDayButton)
        {
            if (_calendar != null)
            {
                var localValue = _calendar.ReadLocalValue(GcDropDownCalendar.CalendarDayButtonStyleProperty);
                if (_calendar.GetValue(GcDropDownCalendar.CalendarDayButtonStyleProperty) is Style style)
                {
                    monthCalendarDayButton.SetValue(FrameworkElement.StyleProperty, style);
                }
                else if (localValue != DependencyProperty.UnsetValue)
                {
                    monthCalendarDayButton.ClearValue(FrameworkElement.StyleProperty);
                }
            }
        }
        /// <summary>
        /// Picks the element kind from args.Property, then clears or sets the style on every
        /// element of that kind. A property other than the three listed does nothing.
        /// </summary>
        internal void ApplyStyleChange(ValueChangedArgs<Style> args)
        {
            if (args.NewValue == null)
            {
                if (args.Property == GcDropDownCalendar.CalendarDayButtonStyleProperty)
                {
                    ClearCalendarDayButtonStyle();
                }
                else if (args.Property == GcDropDownCalendar.WeekTitleStyleProperty)
                {
                    ClearWeekTitleStyle();
                }
                else if (args.Property == GcDropDownCalendar.WeekNumberStyleProperty)
                {
                    ClearWeekNumberStyle();
                }
            }
            else
            {
                if (args.Property == GcDropDownCalendar.CalendarDayButtonStyleProperty)
                {
                    ApplyCalendarDayButtonStyle(args.NewValue);
                }
                else if (args.Property == GcDropDownCalendar.WeekTitleStyleProperty)
                {
                    ApplyWeekTitleStyle(args.NewValue);
                }
                else if (args.Property == GcDropDownCalendar.WeekNumberStyleProperty)
                {
                    ApplyWeekNumberStyle(args.NewValue);
                }
            }
        }

        /// <summary>
        /// Clears the local Style of every day button, including any extra elements stored under a
        /// key.
        /// </summary>
        private void ClearCalendarDayButtonStyle()
        {
            foreach (var btns in DayButtons)
            {
                var btn = btns.Value;
                if (btn != null)
                {
                    foreach (var button in btn)
                    {
                        button.ClearValue(FrameworkElement.StyleProperty);
                    }
                }
            }
        }

        private void ClearWeekNumberStyle()
        {
            foreach (var btns in WeekNumbers)
            {
                var btn = btns.Value;
                if (btn != null)
                {
                    foreach (var button in btn)
                    {
                        button.ClearValue(FrameworkElement.StyleProperty);
                    }
                }
            }
        }

        private void ClearWeekTitleStyle()
        {
            foreach (var btns in WeekTitles)
            {
                var btn = btns.Value;
                if (btn != null)
                {
                    foreach (var button in btn)
                    {
                        button.ClearValue(FrameworkElement.StyleProperty);
                    }
                }
            }
        }

        /// <summary>
        /// Assigns one shared Style instance to every day button.
        /// </summary>
        private void ApplyCalendarDayButtonStyle(Style style)
        {
            foreach (var btns in DayButtons)
            {
                var btn = btns.Value;
                if (btn != null)
                {
                    foreach (var button in btn)
                    {
                        button.SetValue(FrameworkElement.StyleProperty, style);
                    }
                }
            }
        }

        private void ApplyWeekNumberStyle(Style style)
        {
            foreach (var btns in WeekNumbers)
            {
                var btn = btns.Value;
                if (btn != null)
                {
                    foreach (var button in btn)
                    {
                        button.SetValue(FrameworkElement.StyleProperty, style);
                    }
                }
            }
        }

        private void ApplyWeekTitleStyle(Style style)
        {
            foreach (var btns in WeekTitles)
            {
                var btn = btns.Value;
                if (btn != null)
                {
                    foreach (var button in btn)
                    {
                        button.SetValue(FrameworkElement.StyleProperty, style);
                    }
                }
            }
        }

        /// <summary>
        /// These maps are created on first access, so loops and Clear calls are safe before the
        /// template exists; they see an empty map.
        /// </summary>
        internal MultiValueMap<CalendarButton> CalendarButtons
        {
            get
            {
                if (_calendarButtons == null)
                {
                    _calendarButtons = new MultiValueMap<CalendarButton>();
                }
                return _calendarButtons;
            }
        }

        internal MultiValueMap<WeekNumber> WeekNumbers
        {
            get
            {
                if (_weekNumbers == null)
                {
                    _weekNumbers = new MultiValueMap<WeekNumber>();
                }
                return _weekNumbers;
            }
        }

        internal MultiValueMap<WeekTitle> WeekTitles
        {
            get
            {
                if (_weekTitles == null)
                {
                    _weekTitles = new MultiValueMap<WeekTitle>();
                }
                return _weekTitles;
            }
        }

        internal MultiValueMap<CalendarDayButton> DayButtons
        {
            get
            {
                if (_calendarDayButtons == null)
                {
                    _calendarDayButtons = new MultiValueMap<CalendarDayButton>();
                }
                return _calendarDayButtons;
            }
        }

        #endregion
        /// <summary>
        /// Removal uses new delegate instances for the same instance methods. Delegates compare by
        /// target and method, so this detaches the handlers that AddDayButtonHandler attached.
        /// </summary>
        private void RemoveDayButtonHandler()
        {
            if (MonthViewGrid != null)
            {
                foreach (var btns in DayButtons)
                {
                    foreach (var btn in btns.Value)
                    {
                        btn.RemoveHandler(Mouse.MouseDownEvent, new MouseButtonEventHandler(OnCalendarDayButtonMouseDown));
                        btn.RemoveHandler(Mouse.MouseUpEvent, new MouseButtonEventHandler(OnCalendarDayButtonMouseUp));
                        btn.RemoveHandler(Mouse.MouseEnterEvent, new MouseEventHandler(OnCalendarDayButtonMouseEnter));
                    }
                }
            }
        }

        /// <summary>
        /// Handlers are attached with handledEventsToo set to true, so they still run when the
        /// button has already marked the mouse event handled. Afterwards the buttons are filled
        /// with data for the current page.
        /// </summary>
        private void AddDayButtonHandler()
        {
            if (MonthViewGrid != null)
            {
                foreach (var btns in DayButtons)
                {
                    foreach (var btn in btns.Value)
                    {
                        btn.AddHandler(Mouse.MouseDownEvent, new MouseButtonEventHandler(OnCalendarDayButtonMouseDown), true);
                        btn.AddHandler(Mouse.MouseUpEvent, new MouseButtonEventHandler(OnCalendarDayButtonMouseUp), true);
                        btn.AddHandler(Mouse.MouseEnterEvent, new MouseEventHandler(OnCalendarDayButtonMouseEnter), true);
                    }
                }
                // Day buttons are filled with data in every mode, so a later switch to Month mode
                // finds them populated.
                OnDayButtonCreated();
            }
        }

        private void RemoveCalendarButtonHandler()
        {
            if (YearViewGrid != null)
            {
                foreach (var btns in CalendarButtons)
                {
                    foreach (var btn in btns.Value)
                    {
                        btn.RemoveHandler(Mouse.MouseDownEvent, new MouseButtonEventHandler(OnCalendarButtonMouseDown));
                        btn.RemoveHandler(Mouse.MouseUpEvent, new MouseButtonEventHandler(OnCalendarButtonMouseUp));
                        btn.RemoveHandler(Mouse.MouseEnterEvent, new MouseEventHandler(OnCalendarButtonMouseEnter));
                    }
                }
            }
        }

        private void AddCalendarButtonHandler()
        {
            if (YearViewGrid != null)
            {
                foreach (var btns in CalendarButtons)
                {
                    foreach (var btn in btns.Value)
                    {
                        btn.AddHandler(Mouse.MouseDownEvent, new MouseButtonEventHandler(OnCalendarButtonMouseDown), true);
                        btn.AddHandler(Mouse.MouseUpEvent, new MouseButtonEventHandler(OnCalendarButtonMouseUp), true);
                        btn.AddHandler(Mouse.MouseEnterEvent, new MouseEventHandler(OnCalendarButtonMouseEnter), true);
                    }
                }
                // Relies on the enum order, Month < Year < Decade. Calendar buttons are filled
                // right away only when the item is in Year or Decade mode.
                if (CurrentMode > CalendarMode.Month)
                {
                    OnCalendarButtonCreated();
                }
            }
        }
        /// <summary>
        /// Without an owner there are no generators, so the buttons keep their previous state.
        /// </summary>
        private void OnCalendarButtonCreated()
        {
            if (this._calendar != null)
            {
                UpdateCalendarButtonHighlighted();
            }
        }
        /// <summary>
        /// Generates one CalendarInfo per position for this page. It may move keyboard focus to the
        /// button that holds the owner's active date, then pushes each info into the button at the
        /// same position.
        /// </summary>
        private void UpdateCalendarButtonHighlighted()
        {
            CalendarInfo[] calendarInfos = this._calendar.CalendarButtonGenerator.GenerateCalendarInfos(DisplayedDate);
            int step = this._calendar.GetDisplayStep();
            // Works out how far the active date is from this page's date at the current level,
            // then moves the active date back by that amount. The target date therefore lands on
            // this page.
            int value = CalendarHelper.GetDifference(_calendar.ActiveDate, DisplayedDate, CurrentMode, step);
            DateTime date = CalendarHelper.AddUnits(_calendar.ActiveDate, CurrentMode, 0 - value);
            for (int position = 0; position < calendarInfos.Length; position++)
            {
                // Only the first matching position is considered. If the map has no button there,
                // the loop stops without focusing anything.
                if (calendarInfos[position] != null && IsRequiredHitTestDateItem(calendarInfos[position], date))
                {
                    if (!CalendarButtons.TryGetValue(position, out var btn))
                    {
                        break;
                    }
                    btn[0].UpdateFocusVisual();
                    btn[0].Focus();
                    break;
                }
            }
            // Runs for all positions whether or not focus moved, so every button shows the infos
            // for the current page.
            for (int position = 0; position < calendarInfos.Length; position++)
            {
                if (CalendarButtons.TryGetValue(position, out var btn))
                {
                    foreach (var button in btn)
                    {
                        button.UpdateHighlightedDayState(calendarInfos[position]);
                    }
                }
            }
        }

        /// <summary>
        /// Clamps the date through the owner, then checks whether it falls in the info's range.
        /// This counts only while the owner holds keyboard focus and is in Year or Decade mode, so
        /// mouse-only use never moves focus.
        /// </summary>
        private bool IsRequiredHitTestDateItem(CalendarInfo info, DateTime date)
        {
            CalendarHelper.ClampDate(this._calendar, ref date);
            DateRange dateRange = new DateRange(info.StartDate, info.EndDate);
            if (_calendar.IsKeyboardFocusWithin && _calendar.DisplayMode > CalendarMode.Month && dateRange.Contains(date))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Refreshes the header for both grids. Only the grid for the current mode is repopulated.
        /// </summary>
        private void UpdateCalendarView()
        {
            UpdateHeaderInfo();
            switch (CurrentMode)
            {
                case CalendarMode.Month:
                    OnMonthCalendarDisplayDateChanged();
                    break;
                case CalendarMode.Year:
                case CalendarMode.Decade:
                    OnYearAndDecadeCalendarDisplayDateChanged();
                    break;
                default:
                    return;
            }

        }

        /// <summary>
        /// Month mode takes its header from the day-button generator, and Year and Decade take
        /// theirs from the calendar-button generator. Both use this page's DisplayedDate.
        /// </summary>
        private void UpdateHeaderInfo()
        {
            if (_calendar != null)
            {
                if (CurrentMode == CalendarMode.Month)
                {
                    SetHeaderInfo(_calendar.DayButtonGenerator.GenerateHeaderInfo(DisplayedDate));
                    return;
                }
                SetHeaderInfo(_calendar.CalendarButtonGenerator.GenerateHeaderInfo(DisplayedDate));
            }
        }

        private void OnYearAndDecadeCalendarDisplayDateChanged()
        {
            if (_yearView != null)
            {
                OnCalendarButtonCreated();
            }
        }
        private void OnMonthCalendarDisplayDateChanged()
        {
            if (_dayView != null)
            {
                OnDayButtonCreated();
            }
        }
        /// <summary>
        /// Week numbers and titles are filled before the day buttons. Without an owner nothing is
        /// generated.
        /// </summary>
        private void OnDayButtonCreated()
        {
            if (this._calendar != null)
            {
                UpdateWeekNumbers();
                UpdateWeekTitles();
                UpdateDayButtonsHighlighted();
            }
        }
        /// <summary>
        /// Titles are generated without a date, so they depend only on the owner's settings. Each
        /// title is also given the owner's highlight.
        /// </summary>
        private void UpdateWeekTitles()
        {
            WeekTitleInfo[] weektitles = this._calendar.DayButtonGenerator.GenerateTitles();
            for (int position = 0; position < weektitles.Length; position++)
            {
                if (WeekTitles.TryGetValue(position, out var btn))
                {
                    foreach (var button in btn)
                    {
                        button.SetWeekTitleInfo(weektitles[position]);
                        _calendar.SetWeekTitleHighlighted(button);
                    }
                }
            }
        }
        /// <summary>
        /// Week numbers depend on the page date, one info per row position from 0 to 5.
        /// </summary>
        private void UpdateWeekNumbers()
        {
            WeekNumberInfo[] weekNumberInfos = this._calendar.DayButtonGenerator.GenerateNumbers(DisplayedDate);
            for (int position = 0; position < weekNumberInfos.Length; position++)
            {
                if (WeekNumbers.TryGetValue(position, out var btn))
                {
                    foreach (var button in btn)
                    {
                        button.SetWeekNumberInfo(weekNumberInfos[position]);
                    }
                }
            }
        }
        /// <summary>
        /// Month-mode version of UpdateCalendarButtonHighlighted. It focuses at most the one day
        /// button holding the owner's active date, then writes each DayInfo into its button and has
        /// the owner apply its highlight.
        /// </summary>
        private void UpdateDayButtonsHighlighted()
        {
            DayInfo[] dayInfos = this._calendar.DayButtonGenerator.GenerateDayInfos(DisplayedDate);
            int step = this._calendar.GetDisplayStep();
            int value = CalendarHelper.GetDifference(_calendar.ActiveDate, DisplayedDate, CurrentMode, step);
            DateTime date = CalendarHelper.AddUnits(_calendar.ActiveDate, CurrentMode, 0 - value);
            for (int position = 0; position < dayInfos.Length; position++)
            {
                if (dayInfos[position] != null && IsRequiredHitTestDateItem(dayInfos[position], date))
                {
                    if (!DayButtons.TryGetValue(position, out var btn))
                    {
                        break;
                    }
                    btn[0].UpdateFocusVisual();
                    btn[0].Focus();
                    break;
                }
            }
            for (int position = 0; position < dayInfos.Length; position++)
            {
                if (DayButtons.TryGetValue(position, out var btns))
                {
                    foreach (var btn in btns)
                    {
                        btn.UpdateHighlightedDayState(dayInfos[position]);
                        _calendar.SetButtonHighlighted(btn);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the range version, this needs exact equality between the info's date and the
        /// clamped date, and the owner must be in Month mode.
        /// </summary>
        private bool IsRequiredHitTestDateItem(DayInfo info, DateTime date)
        {
            CalendarHelper.ClampDate(this._calendar, ref date);
            if (_calendar.IsKeyboardFocusWithin && _calendar.DisplayMode == CalendarMode.Month && info.Date == date)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles only the left button. The event is marked handled only when an owner received
        /// it.
        /// </summary>
        private void OnCalendarDayButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && sender is CalendarDayButton button)
            {
                if (_calendar != null)
                {
                    _calendar.OnDayButtonMouseLeftButtonDown(button, e.LeftButton, e.ClickCount);
                    e.Handled = true;
                }
            }
        }
        private void OnCalendarDayButtonMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && sender is CalendarDayButton button)
            {
                if (_calendar != null)
                {
                    _calendar.OnDayButtonMouseLeftButtonUp(button, e.LeftButton);
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Reacts to any mouse entering the button, whatever button is pressed. The left-button
        /// state is passed on so the owner can tell a drag from a hover.
        /// </summary>
        private void OnCalendarDayButtonMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is CalendarDayButton button)
            {
                if (this._calendar != null)
                {
                    CalendarDayButtonMouseEnter(e, button);
                }
            }
        }
        /// <summary>
        /// Calendar-button version of the day-button handlers, with the same left-button and owner
        /// checks.
        /// </summary>
        private void OnCalendarButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && sender is CalendarButton button)
            {
                if (this._calendar != null)
                {
                    _calendar.OnCalendarButtonMouseLeftButtonDown(button, e.LeftButton, e.ClickCount);
                    e.Handled = true;
                }
            }
        }
        private void OnCalendarButtonMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && sender is CalendarButton button)
            {
                if (this._calendar != null)
                {
                    _calendar.OnCalendarButtonMouseLeftButtonUp(button, e.LeftButton);
                    e.Handled = true;
                }
            }
        }
        private void OnCalendarButtonMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is CalendarButton button)
            {
                if (this._calendar != null)
                {
                    CalendarButtonMouseEnter(e, button);
                }
            }
        }
        /// <summary>
        /// Month mode gives one date per day button. The other modes expand each calendar button's
        /// range into dates.
        /// </summary>
        internal DateTime[] GetPickedDates(PickDayType type)
        {
            if (CurrentMode == CalendarMode.Month)
            {
                return PickDateFromDayButtons(type);
            }
            return PickDateFromCalendarButtons(type);
        }
        /// <summary>
        /// Scans positions 0–41 in order, so the dates come back in grid order. NormalDay skips
        /// trailing days and TrailingDay keeps all of them. Any other PickDayType adds nothing,
        /// which returns an empty array. Without the month grid the result is null.
        /// </summary>
        private DateTime[] PickDateFromDayButtons(PickDayType type)
        {
            if (MonthViewGrid != null)
            {
                List<DateTime> dates = new List<DateTime>();
                for (int position = 0; position < MonthTotalDayView; position++)
                {
                    List<CalendarDayButton> btns = null;
                    if (DayButtons.TryGetValue(position, out btns) && btns.Count > 0)
                    {
                        var daybtn = btns[0].DayInfo;
                        if (daybtn != null)
                        {
                            switch (type)
                            {
                                case PickDayType.NormalDay:
                                    {
                                        if (!daybtn.IsTrailing)
                                        {
                                            dates.Add(daybtn.Date);
                                        }
                                        break;
                                    }
                                case PickDayType.TrailingDay:
                                    {
                                        dates.Add(daybtn.Date);
                                        break;
                                    }
                                default:
                                    break;
                            }

                        }
                    }
                }
                return dates.ToArray();
            }
            return null;
        }
        /// <summary>
        /// Collects each calendar button's StartDate–EndDate range into a DateRangeCollection and
        /// copies the result into an array sized by the collection's Count. It returns null both
        /// when the grid is missing and when no range was added, never an empty array.
        /// </summary>
        private DateTime[] PickDateFromCalendarButtons(PickDayType type)
        {
            if (YearViewGrid != null)
            {
                DateRangeCollection dates = new DateRangeCollection();
                for (int position = 0; position < YearMonthViewCount; position++)
                {
                    List<CalendarButton> btns = null;
                    if (CalendarButtons.TryGetValue(position, out btns) && btns.Count > 0)
                    {
                        var btn = btns[0].CalendarInfo;
                        if (btn != null)
                        {
                            switch (type)
                            {
                                case PickDayType.NormalDay:
                                    {
                                        if (!btn.IsTrailing)
                                        {
                                            dates.AddRange(btn.StartDate, btn.EndDate);
                                        }
                                        break;
                                    }
                                case PickDayType.TrailingDay:
                                    {
                                        dates.AddRange(btn.StartDate, btn.EndDate);
                                        break;
                                    }
                                default:
                                    break;
                            }

                        }
                    }
                }
                if (dates.HasItems)
                {
                    DateTime[] days = new DateTime[dates.Count];
                    dates.CopyTo(days, 0);
                    return days;
                }
            }
            return null;
        }

        /// <summary>
        /// Shared helper that brackets template application. UpdateVisualState asks it whether
        /// states may change.
        /// </summary>
        internal TemplateHelper TemplateHelperAccess => mTemplateHelper;

        /// <summary>
        /// Change to the correct visual state for the <see cref="CalendarItem" />.
        /// </summary>
        /// <param name="useTransitions">
        /// true to use transitions when updating the visual state, false to
        /// snap directly to the new visual state.
        /// </param>
        internal virtual void ChangeVisualState(bool useTransitions)
        {
            // Each state group is set independently. The display-mode state comes first, then
            // Disabled or Normal from IsEnabled.
            switch (CurrentMode)
            {
                case CalendarMode.Month:
                    VisualStateManager.GoToState(this, MonthDisplayState, useTransitions);
                    break;
                case CalendarMode.Year:
                    VisualStateManager.GoToState(this, YearDisplayState, useTransitions);
                    break;
                case CalendarMode.Decade:
                    VisualStateManager.GoToState(this, DecadeDisplayState, useTransitions);
                    break;
            }
            // The early return keeps Normal from overriding Disabled.
            if (!IsEnabled)
            {
                VisualStateManager.GoToState(this, "Disabled", useTransitions);
                return;
            }
            VisualStateManager.GoToState(this, "Normal", useTransitions);
        }

        /// <summary>
        /// State changes are skipped whenever the helper reports that visual states cannot change
        /// yet.
        /// </summary>
        internal void UpdateVisualState(bool useTransitions)
        {
            if (TemplateHelperAccess.CanChangeVisualState)
            {
                ChangeVisualState(useTransitions);
            }
        }

        /// <summary>
        /// Uses transitions, unlike the snap done in OnApplyTemplate.
        /// </summary>
        internal void RefreshVisualState() => this.UpdateVisualState(true);

        /// <summary>
        /// Hooked up in the static constructor, so enabling or disabling the item swaps its common
        /// visual state.
        /// </summary>
        internal static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var calendarItem = d as CalendarItem;
            calendarItem?.RefreshVisualState();
        }
        /// <summary>
        /// Points DefaultStyleKey at this type so its own theme style is found. It also makes the
        /// item neither a tab stop nor focusable, so focus goes to the buttons inside it rather
        /// than the panel.
        /// </summary>
        static CalendarItem()
        {
            var type = typeof(CalendarItem);
            DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
            IsTabStopProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(false));
            FocusableProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(false));
            UIElement.IsEnabledProperty.OverrideMetadata(typeof(CalendarItem), new UIPropertyMetadata(OnIsEnabledChanged));
        }
        /// <summary>
        /// Called only after the handler has checked that _calendar is not null.
        /// </summary>
        private void CalendarDayButtonMouseEnter(MouseEventArgs e, CalendarDayButton b)
        {
            this._calendar.OnDayButtonMouseEnter(b, e.LeftButton);
            e.Handled = true;
        }
        private void CalendarButtonMouseEnter(MouseEventArgs e, CalendarButton b)
        {
            this._calendar.OnCalendarButtonMouseEnter(b, e.LeftButton);
            e.Handled = true;
        }
        /// <summary>
        /// Created with each instance, so TemplateHelperAccess is never null, even before the first
        /// template apply.
        /// </summary>
        private TemplateHelper mTemplateHelper = new TemplateHelper();
    }
}
