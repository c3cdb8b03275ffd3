using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The calendar shown in the drop-down of the date-time editor. MinDate and MaxDate bound the
    /// dates it offers; MinDate is kept at or before MaxDate. It shows one page (a month, a year or
    /// a decade) through the calendar item of its template; a click on a day, or Enter on the
    /// active day, selects it, and a click on a month or year opens that page.
    /// </summary>
    [TemplatePart(Name = CalendarItemPartName, Type = typeof(CalendarItem))]
    public class GcDropDownCalendar : Control
    {
        private const string CalendarItemPartName = "PART_CalendarItem";

        /// <summary>
        /// Text brush of the parts of a disabled calendar.
        /// </summary>
        internal static readonly Brush DisabledForeground = SystemColors.GrayTextBrush;

        public static readonly DependencyProperty MinDateProperty = DependencyProperty.Register(
            "MinDate", typeof(DateTime), typeof(GcDropDownCalendar),
            new FrameworkPropertyMetadata(DateTime.MinValue, OnMinDateChanged));

        public static readonly DependencyProperty MaxDateProperty = DependencyProperty.Register(
            "MaxDate", typeof(DateTime), typeof(GcDropDownCalendar),
            new FrameworkPropertyMetadata(DateTime.MaxValue, OnMaxDateChanged, CoerceMaxDate));

        public static readonly DependencyProperty DisplayModeProperty = DependencyProperty.Register(
            "DisplayMode", typeof(CalendarMode), typeof(GcDropDownCalendar),
            new FrameworkPropertyMetadata(CalendarMode.Month, OnDisplayModeChanged, CoerceDisplayMode));

        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register(
            "SelectedDate", typeof(DateTime?), typeof(GcDropDownCalendar),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedDateChanged));

        public static readonly DependencyProperty CalendarItemStyleProperty = RegisterStyle("CalendarItemStyle");
        public static readonly DependencyProperty CalendarHeaderButtonStyleProperty = RegisterStyle("CalendarHeaderButtonStyle");
        public static readonly DependencyProperty CalendarButtonStyleProperty = RegisterStyle("CalendarButtonStyle");
        public static readonly DependencyProperty CalendarDayButtonStyleProperty = RegisterStyle("CalendarDayButtonStyle");
        public static readonly DependencyProperty WeekTitleStyleProperty = RegisterStyle("WeekTitleStyle");
        public static readonly DependencyProperty WeekNumberStyleProperty = RegisterStyle("WeekNumberStyle");

        /// <summary>
        /// Shows the page before the one shown (the header's previous button).
        /// </summary>
        public static readonly RoutedCommand PreviousPageCommand = new RoutedCommand("PreviousPage", typeof(GcDropDownCalendar));

        /// <summary>
        /// Shows the page after the one shown (the header's next button).
        /// </summary>
        public static readonly RoutedCommand NextPageCommand = new RoutedCommand("NextPage", typeof(GcDropDownCalendar));

        /// <summary>
        /// Shows the wider page: the year of a month, the decade of a year (the header's title).
        /// </summary>
        public static readonly RoutedCommand ZoomOutCommand = new RoutedCommand("ZoomOut", typeof(GcDropDownCalendar));

        private readonly BlackoutDatesCollection _blackoutDates;
        private readonly CalendarDisplayModel _displayModel;
        private readonly CalendarSelectionController _selection;
        private readonly DayButtonGenerator _dayButtonGenerator;
        private readonly CalendarButtonGenerator _calendarButtonGenerator;
        private HolidaySetting _holidaySetting = new HolidaySetting();
        private CalendarItem _calendarItem;
        private DateTime _displayedDate = DateTime.Today;
        private DateTime _activeDate = DateTime.Today;
        private bool _isSelectionUpdating;
        private bool _isDraggingDays;
        private CalendarButton _pressedCalendarButton;
        private bool _isSyncingSelection;

        internal event EventHandler SelectedDatesChanged;
        internal event EventHandler HighlightChanged;
        internal event EventHandler<ValueChangedArgs<Style>> StyleChanged;
        internal event EventHandler HolidaysChanged;
        internal event EventHandler DataChanged;
        internal event EventHandler FocusChanged;
        internal event EventHandler DisplayModeChanged;
        internal event EventHandler<ChangeArgs> DisplayDateChanged;
        internal event EventHandler ViewChanged;
        internal event EventHandler BlackoutDatesChanged;

        /// <summary>
        /// Raised when the user picks a date (a click on a day, or Enter on the active day).
        /// </summary>
        public event EventHandler SelectedDateChanged;

        static GcDropDownCalendar()
        {
            var type = typeof(GcDropDownCalendar);
            DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
            UIElement.IsEnabledProperty.OverrideMetadata(type, new UIPropertyMetadata(OnIsEnabledChanged));
            CommandManager.RegisterClassCommandBinding(type, new CommandBinding(PreviousPageCommand, OnPreviousPage, OnCanPreviousPage));
            CommandManager.RegisterClassCommandBinding(type, new CommandBinding(NextPageCommand, OnNextPage, OnCanNextPage));
            CommandManager.RegisterClassCommandBinding(type, new CommandBinding(ZoomOutCommand, OnZoomOut, OnCanZoomOut));
        }

        public GcDropDownCalendar()
        {
            _blackoutDates = new BlackoutDatesCollection(this);
            _blackoutDates.CollectionChanged += OnBlackoutDatesCollectionChanged;
            _displayModel = new CalendarDisplayModel(this);
            _selection = new CalendarSelectionController(DateTime.Today, DateTime.Today, DateTime.Today, DateTime.Today, _displayModel, CalendarSelectionMode.SingleDate);
            _selection.SelectionChanged += OnWorkingSelectionChanged;
            _dayButtonGenerator = new DayButtonGenerator(this);
            _calendarButtonGenerator = new CalendarButtonGenerator(this);
        }

        public DateTime MinDate
        {
            get { return (DateTime)GetValue(MinDateProperty); }
            set { SetValue(MinDateProperty, value); }
        }

        public DateTime MaxDate
        {
            get { return (DateTime)GetValue(MaxDateProperty); }
            set { SetValue(MaxDateProperty, value); }
        }

        /// <summary>
        /// The page shown: Month, Year or Decade (Day shows as Month).
        /// </summary>
        public CalendarMode DisplayMode
        {
            get { return (CalendarMode)GetValue(DisplayModeProperty); }
            set { SetValue(DisplayModeProperty, value); }
        }

        /// <summary>
        /// The picked date, or null; setting it shows its month.
        /// </summary>
        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        public Style CalendarItemStyle
        {
            get { return (Style)GetValue(CalendarItemStyleProperty); }
            set { SetValue(CalendarItemStyleProperty, value); }
        }

        public Style CalendarHeaderButtonStyle
        {
            get { return (Style)GetValue(CalendarHeaderButtonStyleProperty); }
            set { SetValue(CalendarHeaderButtonStyleProperty, value); }
        }

        public Style CalendarButtonStyle
        {
            get { return (Style)GetValue(CalendarButtonStyleProperty); }
            set { SetValue(CalendarButtonStyleProperty, value); }
        }

        public Style CalendarDayButtonStyle
        {
            get { return (Style)GetValue(CalendarDayButtonStyleProperty); }
            set { SetValue(CalendarDayButtonStyleProperty, value); }
        }

        public Style WeekTitleStyle
        {
            get { return (Style)GetValue(WeekTitleStyleProperty); }
            set { SetValue(WeekTitleStyleProperty, value); }
        }

        public Style WeekNumberStyle
        {
            get { return (Style)GetValue(WeekNumberStyleProperty); }
            set { SetValue(WeekNumberStyleProperty, value); }
        }

        /// <summary>
        /// The holidays and weekly holidays the month page marks.
        /// </summary>
        public HolidaySetting HolidaySetting
        {
            get { return _holidaySetting; }
            set
            {
                if (_holidaySetting != value)
                {
                    _holidaySetting = value;
                    Raise(HolidaysChanged);
                }
            }
        }

        /// <summary>
        /// The culture's first day of the week, the first column of the month page.
        /// </summary>
        public DayOfWeek FirstDayOfWeek
        {
            get { return CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek; }
        }

        /// <summary>
        /// A date on the page shown; the page is the month, year or decade holding it.
        /// </summary>
        internal DateTime DisplayedDate
        {
            get { return _displayedDate; }
            set
            {
                DateTime date = value.Date;
                CalendarHelper.ClampDate(this, ref date);
                if (_displayedDate != date)
                {
                    _displayedDate = date;
                    EventHandler<ChangeArgs> handler = DisplayDateChanged;
                    if (handler != null)
                    {
                        handler(this, new ChangeArgs());
                    }
                }
            }
        }

        /// <summary>
        /// The date the keyboard is on, kept within MinDate..MaxDate; moving it off the page shown
        /// turns the page.
        /// </summary>
        internal DateTime ActiveDate
        {
            get { return _activeDate; }
            set
            {
                DateTime date = value.Date;
                CalendarHelper.ClampDate(this, ref date);
                bool changed = _activeDate != date;
                // Set before the page turns, so the new page focuses the new active date.
                _activeDate = date;
                if (CalendarHelper.GetDifference(date, DisplayedDate, DisplayMode, GetDisplayStep()) != 0)
                {
                    DisplayedDate = date;
                }
                if (changed)
                {
                    Raise(FocusChanged);
                }
            }
        }

        /// <summary>
        /// The date whose button should hold the keyboard focus.
        /// </summary>
        internal DateTime FocusedDate
        {
            get { return _activeDate; }
        }

        internal DayButtonGenerator DayButtonGenerator
        {
            get { return _dayButtonGenerator; }
        }

        internal CalendarButtonGenerator CalendarButtonGenerator
        {
            get { return _calendarButtonGenerator; }
        }

        internal CalendarDisplayModel DisplayModel
        {
            get { return _displayModel; }
        }

        /// <summary>
        /// The month the year and decade pages start in: January.
        /// </summary>
        internal int GetDisplayStep()
        {
            return 1;
        }

        /// <summary>
        /// Checks the state again after the blackout dates changed: the pages mark them anew, and
        /// a picked date that is now blacked out is dropped.
        /// </summary>
        internal void Monitor()
        {
            DateTime? selected = SelectedDate;
            if (selected.HasValue && IsBlackedOutDate(selected.Value))
            {
                SelectedDate = null;
            }
            Raise(BlackoutDatesChanged);
        }

        internal bool IsBlackedOutDate(DateTime date)
        {
            return _blackoutDates.Contains(date.Date);
        }

        /// <summary>
        /// A date is highlighted while a selection is being made (a drag over the days) and the
        /// date is in it.
        /// </summary>
        internal bool IsHighlightedDate(DateTime date)
        {
            return _isSelectionUpdating && _selection.ContainsDate(date.Date);
        }

        internal bool IsHighlightedDate(DateTime start, DateTime end)
        {
            return _isSelectionUpdating && _selection.SelectedDates.CheckRange(start, end) != false;
        }

        internal bool QueryIsSelected(DateTime date)
        {
            return _displayModel.Contains(date.Date);
        }

        /// <summary>
        /// Whether any day of the span is selected.
        /// </summary>
        internal bool IsSelectedDayInRange(DateTime start, DateTime end)
        {
            return _displayModel.CheckRange(start, end) != false;
        }

        /// <summary>
        /// The kind of day a date is under the given holiday setting, or under the calendar's own
        /// when none is given (the setting used is handed back).
        /// </summary>
        internal DayType QueryDayType(DateTime date, ref HolidaySetting setting, out IHoliday holiday)
        {
            if (setting == null)
            {
                setting = _holidaySetting;
            }
            if (setting == null)
            {
                holiday = null;
                return DayType.Workday;
            }
            return setting.GetDayType(date, out holiday);
        }

        /// <summary>
        /// Brings a day button's look up to date with its day: enabled when the day can be picked.
        /// </summary>
        internal void SetButtonHighlighted(CalendarDayButton button)
        {
            DayInfo info = button.DayInfo;
            button.IsEnabled = IsEnabled && info != null && !info.IsDisabled;
            button.UpdateVisualState(true);
        }

        /// <summary>
        /// Marks the week title of a weekly holiday.
        /// </summary>
        internal void SetWeekTitleHighlighted(WeekTitle title)
        {
            WeekTitleInfo info = title.WeekTitleInfo;
            bool holiday = info != null && _holidaySetting != null && _holidaySetting.WeeklyHolidays.Contains(info.DayOfWeek);
            VisualStateManager.GoToState(title, holiday ? "WeeklyHoliday" : "Weekday", false);
        }

        /// <summary>
        /// The month or year button of the page shown that holds the date, or null.
        /// </summary>
        internal CalendarButton GetCalendarButton(DateTime date)
        {
            return _calendarItem == null ? null : _calendarItem.FindCalendarButton(date, 0);
        }

        internal void BeginSelectionUpdate()
        {
            _isSelectionUpdating = true;
        }

        internal void EndSelectionUpdate()
        {
            _isSelectionUpdating = false;
            Raise(HighlightChanged);
        }

        /// <summary>
        /// The committed selection changed: the picked date follows its first day.
        /// </summary>
        internal void OnDisplayModelChanged()
        {
            if (!_isSyncingSelection)
            {
                _isSyncingSelection = true;
                try
                {
                    SelectedDate = _displayModel.HasItems ? _displayModel.Ranges[0].Start : (DateTime?)null;
                }
                finally
                {
                    _isSyncingSelection = false;
                }
            }
            Raise(SelectedDatesChanged);
        }

        internal void OnDayButtonMouseLeftButtonDown(CalendarDayButton button, MouseButtonState state, int clickCount)
        {
            DayInfo info = button.DayInfo;
            if (info == null || info.IsDisabled || state != MouseButtonState.Pressed)
            {
                return;
            }
            _isDraggingDays = true;
            _selection.ApplyDateSelection(info.Date);
            ActiveDate = info.Date;
            Raise(HighlightChanged);
        }

        internal void OnDayButtonMouseEnter(CalendarDayButton button, MouseButtonState state)
        {
            DayInfo info = button.DayInfo;
            if (!_isDraggingDays || info == null || info.IsDisabled)
            {
                return;
            }
            if (state != MouseButtonState.Pressed)
            {
                // The button was let go outside the calendar: the drag ends without a pick.
                _isDraggingDays = false;
                _selection.DiscardSelection();
                return;
            }
            _selection.ExtendSelection(info.Date);
            Raise(HighlightChanged);
        }

        /// <summary>
        /// Ends a drag over the days: the dates become the selection and the picked date is
        /// reported.
        /// </summary>
        internal void OnDayButtonMouseLeftButtonUp(CalendarDayButton button, MouseButtonState state)
        {
            if (!_isDraggingDays)
            {
                return;
            }
            _isDraggingDays = false;
            _selection.CommitSelection();
            DayInfo info = button.DayInfo;
            if (info != null && info.IsTrailing)
            {
                DisplayedDate = info.Date;
            }
            OnDatePicked();
        }

        internal void OnCalendarButtonMouseLeftButtonDown(CalendarButton button, MouseButtonState state, int clickCount)
        {
            _pressedCalendarButton = (button.CalendarInfo != null && !button.CalendarInfo.IsOutOfRange) ? button : null;
        }

        internal void OnCalendarButtonMouseEnter(CalendarButton button, MouseButtonState state)
        {
            // Dragging off the pressed button and back onto another one opens nothing.
            if (_pressedCalendarButton != null && _pressedCalendarButton != button)
            {
                _pressedCalendarButton = null;
            }
        }

        /// <summary>
        /// A click on a month opens its month page, on a year its year page.
        /// </summary>
        internal void OnCalendarButtonMouseLeftButtonUp(CalendarButton button, MouseButtonState state)
        {
            if (_pressedCalendarButton != button)
            {
                return;
            }
            _pressedCalendarButton = null;
            ZoomIn(button.CalendarInfo.StartDate);
        }

        public override void OnApplyTemplate()
        {
            if (_calendarItem != null)
            {
                Detach(_calendarItem);
            }
            base.OnApplyTemplate();
            _calendarItem = GetTemplateChild(CalendarItemPartName) as CalendarItem;
            if (_calendarItem != null)
            {
                Attach(_calendarItem);
            }
        }

        /// <summary>
        /// Arrow keys move the active date by one cell of the page, PageUp and PageDown by one
        /// page; Enter and Space pick the active day (month page) or open the active month or year.
        /// The keys are taken before the focused day button sees them, so Enter and Space do not
        /// click it.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Handled)
            {
                return;
            }
            CalendarMode mode = DisplayMode;
            CalendarLevel cell = mode == CalendarMode.Month ? CalendarLevel._aco : (mode == CalendarMode.Year ? CalendarLevel._acn : CalendarLevel._acm);
            Grid grid = _calendarItem == null ? null : (mode == CalendarMode.Month ? _calendarItem.MonthViewGrid : _calendarItem.YearViewGrid);
            int step = 0;
            switch (e.Key)
            {
                case Key.Up:
                    step = grid == null ? 0 : GridLayout.GetUpOffset(grid);
                    break;
                case Key.Down:
                    step = grid == null ? 0 : GridLayout.GetDownOffset(grid);
                    break;
                case Key.Left:
                    step = grid == null ? 0 : GridLayout.GetLeftOffset(grid);
                    break;
                case Key.Right:
                    step = grid == null ? 0 : GridLayout.GetRightOffset(grid);
                    break;
                case Key.PageUp:
                    ActiveDate = CalendarHelper.AddUnits(ActiveDate, mode, -1);
                    e.Handled = true;
                    return;
                case Key.PageDown:
                    ActiveDate = CalendarHelper.AddUnits(ActiveDate, mode, 1);
                    e.Handled = true;
                    return;
                case Key.Enter:
                case Key.Space:
                    if (mode == CalendarMode.Month)
                    {
                        if (!IsBlackedOutDate(ActiveDate))
                        {
                            _selection.ApplyDateSelection(ActiveDate);
                            _selection.CommitSelection();
                            OnDatePicked();
                        }
                    }
                    else
                    {
                        ZoomIn(ActiveDate);
                    }
                    e.Handled = true;
                    return;
                default:
                    return;
            }
            if (step != 0)
            {
                ActiveDate = CalendarHelper.AddUnits(ActiveDate, cell, step);
                e.Handled = true;
            }
        }

        private void Attach(CalendarItem item)
        {
            item.Owner = this;
            SelectedDatesChanged += item.OnOwnerSelectedDatesChanged;
            HighlightChanged += item.OnOwnerHighlightChanged;
            StyleChanged += item.OnOwnerStyleChanged;
            HolidaysChanged += item.OnOwnerHolidaysChanged;
            DataChanged += item.OnOwnerDataChanged;
            FocusChanged += item.OnOwnerFocusChanged;
            DisplayModeChanged += item.OnOwnerDisplayModeChanged;
            DisplayDateChanged += item.OnOwnerDisplayDateChanged;
            ViewChanged += item.OnOwnerViewChanged;
            BlackoutDatesChanged += item.UpdateBlackedOutDays;
            if (CalendarItemStyle != null)
            {
                item.SetValue(StyleProperty, CalendarItemStyle);
            }
        }

        private void Detach(CalendarItem item)
        {
            SelectedDatesChanged -= item.OnOwnerSelectedDatesChanged;
            HighlightChanged -= item.OnOwnerHighlightChanged;
            StyleChanged -= item.OnOwnerStyleChanged;
            HolidaysChanged -= item.OnOwnerHolidaysChanged;
            DataChanged -= item.OnOwnerDataChanged;
            FocusChanged -= item.OnOwnerFocusChanged;
            DisplayModeChanged -= item.OnOwnerDisplayModeChanged;
            DisplayDateChanged -= item.OnOwnerDisplayDateChanged;
            ViewChanged -= item.OnOwnerViewChanged;
            BlackoutDatesChanged -= item.UpdateBlackedOutDays;
            item.Owner = null;
        }

        /// <summary>
        /// Opens the page one level down at the date: a year's months, a month's days.
        /// </summary>
        private void ZoomIn(DateTime date)
        {
            CalendarMode mode = DisplayMode;
            if (mode == CalendarMode.Month)
            {
                return;
            }
            DisplayedDate = date;
            ActiveDate = date;
            DisplayMode = mode == CalendarMode.Decade ? CalendarMode.Year : CalendarMode.Month;
        }

        private void OnDatePicked()
        {
            EventHandler handler = SelectedDateChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void OnWorkingSelectionChanged(object sender, EventArgs e)
        {
            if (_isSelectionUpdating)
            {
                Raise(HighlightChanged);
            }
        }

        private void OnBlackoutDatesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Monitor();
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private static DependencyProperty RegisterStyle(string name)
        {
            return DependencyProperty.Register(name, typeof(Style), typeof(GcDropDownCalendar),
                new FrameworkPropertyMetadata(null, OnStylePropertyChanged));
        }

        private static void OnStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcDropDownCalendar calendar = (GcDropDownCalendar)d;
            EventHandler<ValueChangedArgs<Style>> handler = calendar.StyleChanged;
            if (handler != null)
            {
                handler(calendar, new ValueChangedArgs<Style>(e.Property, e.NewValue as Style));
            }
        }

        private static void OnMinDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A later minimum may push the maximum up with it.
            d.CoerceValue(MaxDateProperty);
            ((GcDropDownCalendar)d).OnRangeChanged();
        }

        private static void OnMaxDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GcDropDownCalendar)d).OnRangeChanged();
        }

        private static object CoerceMaxDate(DependencyObject d, object baseValue)
        {
            GcDropDownCalendar calendar = (GcDropDownCalendar)d;
            DateTime value = (DateTime)baseValue;
            return value < calendar.MinDate ? calendar.MinDate : value;
        }

        /// <summary>
        /// The shown and active dates are pulled inside the new range and the page is built anew.
        /// </summary>
        private void OnRangeChanged()
        {
            DisplayedDate = _displayedDate;
            ActiveDate = _activeDate;
            Raise(DataChanged);
        }

        private static object CoerceDisplayMode(DependencyObject d, object baseValue)
        {
            return (CalendarMode)baseValue == CalendarMode.Day ? CalendarMode.Month : baseValue;
        }

        private static void OnDisplayModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcDropDownCalendar calendar = (GcDropDownCalendar)d;
            calendar.Raise(calendar.DisplayModeChanged);
            calendar.Raise(calendar.ViewChanged);
        }

        /// <summary>
        /// A date set from outside becomes the selection and the active date, and its month is
        /// shown.
        /// </summary>
        private static void OnSelectedDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcDropDownCalendar calendar = (GcDropDownCalendar)d;
            if (calendar._isSyncingSelection)
            {
                return;
            }
            DateTime? date = (DateTime?)e.NewValue;
            calendar._isSyncingSelection = true;
            try
            {
                if (!calendar._displayModel.IsChanging)
                {
                    calendar._displayModel.BeginChange();
                    calendar._displayModel.Clear();
                    if (date.HasValue)
                    {
                        calendar._displayModel.Add(date.Value);
                    }
                    calendar._displayModel.EndChange();
                }
                if (date.HasValue)
                {
                    calendar._selection.AnchorDate = date.Value;
                    calendar._selection.FocusDate = date.Value;
                    calendar.ActiveDate = date.Value;
                }
            }
            finally
            {
                calendar._isSyncingSelection = false;
            }
        }

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcDropDownCalendar calendar = (GcDropDownCalendar)d;
            calendar.Raise(calendar.ViewChanged);
        }

        private static void OnPreviousPage(object sender, ExecutedRoutedEventArgs e)
        {
            GcDropDownCalendar calendar = (GcDropDownCalendar)sender;
            calendar.TurnPage(-1);
        }

        private static void OnNextPage(object sender, ExecutedRoutedEventArgs e)
        {
            GcDropDownCalendar calendar = (GcDropDownCalendar)sender;
            calendar.TurnPage(1);
        }

        private static void OnCanPreviousPage(object sender, CanExecuteRoutedEventArgs e)
        {
            GcDropDownCalendar calendar = (GcDropDownCalendar)sender;
            e.CanExecute = CalendarHelper.GetPeriodRange(calendar.DisplayedDate, CalendarHelper.ToCalendarLevel(calendar.DisplayMode)).Start > calendar.MinDate.Date;
        }

        private static void OnCanNextPage(object sender, CanExecuteRoutedEventArgs e)
        {
            GcDropDownCalendar calendar = (GcDropDownCalendar)sender;
            e.CanExecute = CalendarHelper.GetPeriodRange(calendar.DisplayedDate, CalendarHelper.ToCalendarLevel(calendar.DisplayMode)).End < calendar.MaxDate.Date;
        }

        private static void OnZoomOut(object sender, ExecutedRoutedEventArgs e)
        {
            GcDropDownCalendar calendar = (GcDropDownCalendar)sender;
            if (calendar.DisplayMode != CalendarMode.Decade)
            {
                calendar.DisplayMode = calendar.DisplayMode == CalendarMode.Month ? CalendarMode.Year : CalendarMode.Decade;
            }
        }

        private static void OnCanZoomOut(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ((GcDropDownCalendar)sender).DisplayMode != CalendarMode.Decade;
        }

        /// <summary>
        /// Shows the page before (-1) or after (1) the one shown; the active date moves with it.
        /// </summary>
        private void TurnPage(int count)
        {
            CalendarMode mode = DisplayMode;
            DisplayedDate = CalendarHelper.AddUnits(DisplayedDate, mode, count);
            ActiveDate = CalendarHelper.AddUnits(ActiveDate, mode, count);
        }
    }
}
