/*
 * Arranges a grid of SingleMonthCalendar children that show consecutive months, and keeps them in
 * step with this control's dependency properties. The static constructor wires a change or coerce
 * callback to most properties. Many change callbacks copy the new value onto the children that
 * already exist, and CreateCalendarControl copies current values onto children made later.
 * Children appear only once the control is initialized and OnApplyTemplate has found the grid;
 * EnsureChildControls then sizes them to CalendarDimensions and UpdateDisplay assigns their
 * months. Children report single selections upward, while with MultiSelect this control tracks
 * mouse presses and drags itself, coerces SelectionStart and SelectionEnd, and asks every child to
 * highlight the range.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Globalization;
using System.ComponentModel;
using System.Collections.Specialized;
using DevComponents.WpfEditors;
using DevComponents.WpfEditors.Primitives;

namespace DevComponents.WpfEditors
{
    /// <summary>
    /// Represents MonthCalendar control that displays the days of month and allows you to navigate to other months.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(false)]
    [System.ComponentModel.DefaultEvent("SelectedDateChanged")]
    public partial class MonthCalendar : System.Windows.Controls.Control
    {
        #region Internal variables
        /// <summary>
        /// Grid named "CalendarGrid" in the template that hosts the child calendars. It stays null
        /// until OnApplyTemplate runs, and EnsureChildControls does nothing while it is null.
        /// </summary>
        private Grid _CalendarGrid = null;
        /// <summary>
        /// Template part "PART_Border", reported as this control's only logical child while it is
        /// set. OnApplyTemplate detaches the previous one before taking a new one.
        /// </summary>
        private Border _Border = null;
        /// <summary>
        /// Child calendars in row-major grid order. UpdateDisplay gives the calendar at index i
        /// DisplayMonth plus i months, and EnsureChildControls adds or removes calendars at the end
        /// to match CalendarDimensions.
        /// </summary>
        List<SingleMonthCalendar> _BindableCalendars = new List<SingleMonthCalendar>();
        /// <summary>
        /// Created on the first read of Calendars and reused after that. It wraps the list rather
        /// than copying it, so it reflects later adds and removes.
        /// </summary>
        private ReadOnlyCollection<SingleMonthCalendar> _BindableCalendarsCollection = null;
        #endregion
        #region Private Methods
        #region MonthlyMarkedDates handling
        /// <summary>
        /// Registered in the static constructor. The "as" cast routes the change to the instance
        /// virtual, which subclasses can override; every static callback below follows the same
        /// pattern.
        /// </summary>
        private static void OnMonthlyMarkedDatesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnMonthlyMarkedDatesChanged((ObservableCollection<DateTime>)e.OldValue, (ObservableCollection<DateTime>)e.NewValue);
        }

        /// <summary>
        /// Called when value of the MonthlyMarkedDates dependency property changes.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnMonthlyMarkedDatesChanged(ObservableCollection<DateTime> oldValue, ObservableCollection<DateTime> newValue)
        {
            // Detaching from the outgoing collection stops its later edits from refreshing this
            // control, and it drops the handler reference that collection held.
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(MonthlyMarkedDatesChanged);
            }
            // A null collection is allowed and simply leaves nothing subscribed.
            if (newValue != null)
                newValue.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(MonthlyMarkedDatesChanged);

            // Refreshes each child's day cells without reassigning months, since only the markings
            // change.
            UpdateDisplay();
        }

        private void MonthlyMarkedDatesChanged(object o, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove, replace, move or reset in the collection leads to a full refresh of
            // every child calendar.
            UpdateDisplay();
        }
        #endregion

        #region AnnuallyMarkedDates handling
        private static void OnAnnuallyMarkedDatesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnAnnuallyMarkedDatesChanged((ObservableCollection<DateTime>)e.OldValue, (ObservableCollection<DateTime>)e.NewValue);
        }

        /// <summary>
        /// Called when value of the AnnuallyMarkedDates dependency property changes.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnAnnuallyMarkedDatesChanged(ObservableCollection<DateTime> oldValue, ObservableCollection<DateTime> newValue)
        {
            // Same unsubscribe-then-subscribe swap as for MonthlyMarkedDates, but with its own
            // handler, so each of the three collections is tracked separately.
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(AnnuallyMarkedDatesChanged);
            }
            if (newValue != null)
                newValue.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(AnnuallyMarkedDatesChanged);

            UpdateDisplay();
        }

        private void AnnuallyMarkedDatesChanged(object o, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateDisplay();
        }
        #endregion

        #region MarkedDates handling
        private static void OnMarkedDatesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnMarkedDatesChanged((ObservableCollection<DateTime>)e.OldValue, (ObservableCollection<DateTime>)e.NewValue);
        }

        /// <summary>
        /// Called when value of the MarkedDates dependency property changes.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnMarkedDatesChanged(ObservableCollection<DateTime> oldValue, ObservableCollection<DateTime> newValue)
        {
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(MarkedDatesChanged);
            }
            if (newValue != null)
                newValue.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(MarkedDatesChanged);

            // Runs for a null new value as well, so the children re-render after the collection is
            // removed.
            UpdateDisplay();
        }

        private void MarkedDatesChanged(object o, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateDisplay();
        }
        #endregion

        #region AnnuallyMarkedDatesStyle property
        private static void OnAnnuallyMarkedDatesStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnAnnuallyMarkedDatesStyleChanged(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Called when value of the AnnuallyMarkedDatesStyle dependency property changes.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnAnnuallyMarkedDatesStyleChanged(object oldValue, object newValue)
        {
            // Style changes go through the two-argument UpdateDisplay, which reassigns each
            // child's DisplayMonth with no animation, rather than through the parameterless
            // refresh used for collection edits.
            UpdateDisplay(false, false);
        }
        #endregion

        #region MonthlyMarkedDatesStyle property
        private static void OnMonthlyMarkedDatesStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnMonthlyMarkedDatesStyleChanged(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Called when value of the MonthlyMarkedDatesStyle dependency property changes.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnMonthlyMarkedDatesStyleChanged(object oldValue, object newValue)
        {
            UpdateDisplay(false, false);
        }
        #endregion

        #region MarkedDatesStyle property
        private static void OnMarkedDatesStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnMarkedDatesStyleChanged(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Called when value of the MarkedDatesStyle dependency property changes.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnMarkedDatesStyleChanged(object oldValue, object newValue)
        {
            UpdateDisplay(false, false);
        }
        #endregion

        #region CalendarDimensions
        private static object OnCoerceCalendarDimensions(DependencyObject d, object value)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                return c.OnCoerceCalendarDimensions((Size)value);

            return value;
        }

        private static void OnCalendarDimensionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnCalendarDimensionsChanged((Size)e.OldValue, (Size)e.NewValue);
        }

        /// <summary>
        /// Called when CalendarDimensions property value needs coercion. See WPF documentation for more info.
        /// </summary>
        /// <param name="value">Property value</param>
        /// <returns>Coerced value</returns>
        protected virtual Size OnCoerceCalendarDimensions(Size value)
        {
            // Make sure values are positve integers
            value.Width = Math.Max(1, Math.Ceiling(value.Width));
            value.Height = Math.Max(1, Math.Ceiling(value.Height));

            // Example: a requested 2.3 by 0 becomes 3 by 1, so EnsureChildControls builds three
            // calendars in three columns and one row; a negative size becomes 1 by 1.
            return value;
        }

        /// <summary>
        /// Called when value of CalendarDimensions property has changed.
        /// </summary>
        /// <param name="oldValue">Old property value</param>
        /// <param name="newValue">New property value</param>
        protected virtual void OnCalendarDimensionsChanged(Size oldValue, Size newValue)
        {
            // Rebuilds the child calendars and the grid definitions for the new size. Before the
            // template is applied this returns without effect, and OnApplyTemplate does the work
            // later.
            EnsureChildControls();
        }
        #endregion

        #region DisplayMonth property
        private static object OnCoerceDisplayMonthCallback(DependencyObject d, object value)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                return c.OnCoerceSelectedDate(value as DateTime?);

            return value;
        }
        /// <summary>
        /// Called when value of the DisplayMonth property needs coercion. (See WPF documenation for more info).
        /// </summary>
        /// <param name="value">Property value</param>
        /// <returns>Coerced value</returns>
        protected virtual DateTime OnCoerceDisplayMonth(DateTime value)
        {
            if (value.Day != 1)
                value = (new DateTime(value.Year, value.Month, 1));

            return value;
        }

        private static void OnDisplayMonthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnDisplayMonthChanged((DateTime)e.OldValue, (DateTime)e.NewValue);
        }

        /// <summary>
        /// Called when value of DisplayMonth property value was changed.
        /// </summary>
        /// <param name="oldValue">Old property value</param>
        /// <param name="newValue">New property value</param>
        protected virtual void OnDisplayMonthChanged(DateTime oldValue, DateTime newValue)
        {
            // The direction is forward when the new value is later. Animation is requested only
            // when the year or month differs, so a change of day within the same month reassigns
            // months without a transition. Example: moving from the 1st of May to the 1st of June
            // gives forward true and animate true.
            this.UpdateDisplay((newValue > oldValue), ((newValue.Year != oldValue.Year) || !(newValue.Month == oldValue.Month)));
        }
        #endregion

        #region MinDate property
        private static void OnMinDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnMinDateChanged((DateTime)e.OldValue, (DateTime)e.NewValue);
        }

        /// <summary>
        /// Called when value of the MinDate property changes.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnMinDateChanged(DateTime oldValue, DateTime newValue)
        {
            // Keeps each child's own lower bound in step; calendars created later copy MinDate in
            // CreateCalendarControl.
            foreach (SingleMonthCalendar c in _BindableCalendars)
                c.MinDate = newValue;

            // Re-runs SelectedDate coercion so a selection now below the new minimum is clamped up
            // to it. If the coerced value differs, the change callback pushes it to the children.
            CoerceValue(SelectedDateProperty);
        }
        #endregion

        #region MaxDate property
        private static void OnMaxDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnMaxDateChanged((DateTime)e.OldValue, (DateTime)e.NewValue);
        }

        /// <summary>
        /// Called when value of the MaxDate property changes.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnMaxDateChanged(DateTime oldValue, DateTime newValue)
        {
            foreach (SingleMonthCalendar c in _BindableCalendars)
                c.MaxDate = newValue;

            // Mirror of the MinDate case: a selection above the new MaxDate is clamped down to it.
            CoerceValue(SelectedDateProperty);
        }
        #endregion

        #region SelectedDate property
        private static object OnCoerceSelectedDate(DependencyObject o, object value)
        {
            MonthCalendar c = o as MonthCalendar;
            if (c != null)
                return c.OnCoerceSelectedDate(value as DateTime?);

            return value;
        }
        private static void OnSelectedDateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = o as MonthCalendar;
            if (c != null)
                c.OnSelectedDateChanged((DateTime?)e.OldValue, (DateTime?)e.NewValue);
        }

        /// <summary>
        /// Called when value of the SelectedDate property needs coercion. See WPF documentation for more info.
        /// </summary>
        /// <param name="value">Property value.</param>
        /// <returns>Coerced value.</returns>
        protected virtual DateTime? OnCoerceSelectedDate(DateTime? value)
        {
            DateTime? newValue = value;

            // Lifted comparisons with a null value are false, so null passes both checks unchanged
            // and the selection can be empty.
            if (newValue > this.MaxDate)
                newValue = this.MaxDate;
            else if (newValue < this.MinDate)
                newValue = MinDate;

            // Drops the time of day: a value on the 15th at 14:30 becomes the 15th at midnight.
            // This also applies to a clamped MinDate or MaxDate that carried a time, so two values
            // on the same day compare equal.
            if (newValue != null)
                newValue = new DateTime(newValue.Value.Year, newValue.Value.Month, newValue.Value.Day);

            return newValue;
        }

        /// <summary>
        /// Called when value of the SelectedDate property changes.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnSelectedDateChanged(DateTime? oldValue, DateTime? newValue)
        {
            // In multi-select mode a new SelectedDate becomes a one-day range. Setting
            // SelectionStart re-coerces SelectionEnd, and SelectionEnd is then set to the same
            // day, which highlights that day in every child.
            if (this.MultiSelect)
            {
                this.SelectionStart = newValue;
                this.SelectionEnd = newValue;
            }
            else
            {
                // In single-selection mode each child receives the date directly. When a child
                // reports the change back through OnCalendarSelectedDateChanged it sets the same
                // value, and the dependency property system raises no second change callback for
                // an equal value, which ends the round trip.
                foreach (SingleMonthCalendar c in _BindableCalendars)
                    c.SelectedDate = newValue;
            }

            // Raised after the children are updated, so handlers see the children already showing
            // the new selection.
            this.OnSelectedDateChanged();
        }
        #endregion

        #region DayNameLabelStyle
        private static void OnDayNameLabelStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnDayNameLabelStyleChanged((Style)e.OldValue, (Style)e.NewValue);
        }

        /// <summary>
        /// Called when value of the DayNameLabelStyle property has changed.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnDayNameLabelStyleChanged(Style oldValue, Style newValue)
        {
            // Forwarded only to existing children; new ones copy the value in
            // CreateCalendarControl.
            foreach (SingleMonthCalendar c in _BindableCalendars)
                c.DayNameLabelStyle = newValue;
        }
        #endregion

        #region DayNames property
        private static object OnCoerceDayNames(DependencyObject d, object value)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                return c.OnCoerceDayNames((string[])value);

            return value;
        }
        private static void OnDayNamesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnDayNamesChanged((string[])e.OldValue, (string[])e.NewValue);
        }
        /// <summary>
        /// Called when value of the DayNames property needs to be coerced. See WPF documentation for more info.
        /// </summary>
        /// <param name="value">Property value.</param>
        /// <returns>Coerced value.</returns>
        protected virtual string[] OnCoerceDayNames(string[] value)
        {
            // Null is accepted. Any other array must hold exactly seven names, and the exception
            // propagates out of the SetValue call that assigned it.
            if (value != null && value.Length != 7)
                throw new ArgumentException("DayNames must have exactly 7 items in collection.");
            else
                return value;
        }
        /// <summary>
        /// Called when value of the DayNames property has changed.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnDayNamesChanged(string[] oldValue, string[] newValue)
        {
            // Children receive the already validated array, because coercion runs before this
            // callback.
            foreach (SingleMonthCalendar c in _BindableCalendars)
                c.DayNames = newValue;
        }
        #endregion

        #region WeekdayStyle
        private static void OnDayStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnDayStyleChanged((Style)e.OldValue, (Style)e.NewValue);
        }

        /// <summary>
        /// Called when value of the DayStyle property has changed.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnDayStyleChanged(Style oldValue, Style newValue)
        {
            foreach (SingleMonthCalendar c in _BindableCalendars)
                c.DayStyle = newValue;
        }
        #endregion

        #region FirstDayOfWeek
        private static void OnFirstDayOfWeekChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnFirstDayOfWeekChanged((DayOfWeek)e.OldValue, (DayOfWeek)e.NewValue);
        }

        /// <summary>
        /// Called when value of FirstDayOfWeek has changed.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnFirstDayOfWeekChanged(DayOfWeek oldValue, DayOfWeek newValue)
        {
            foreach (SingleMonthCalendar c in _BindableCalendars)
                c.FirstDayOfWeek = newValue;
        }
        #endregion

        #region MonthNames
        private static object OnCoerceMonthNames(DependencyObject d, object value)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                return c.OnCoerceMonthNames((string[])value);

            return value;
        }
        private static void OnMonthNamesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnMonthNamesChanged((string[])e.OldValue, (string[])e.NewValue);
        }

        /// <summary>
        /// Called when value of MonthNames property was coerced. See WPF documentation for more info.
        /// </summary>
        /// <param name="value">Property value</param>
        /// <returns>Coerced value</returns>
        protected virtual string[] OnCoerceMonthNames(string[] value)
        {
            // Same rule as DayNames, but with twelve entries: a five-name array throws and null
            // passes.
            if (value != null && value.Length != 12)
                throw new ArgumentException("MonthNames property must have 12 members");
            else
                return value;
        }

        /// <summary>
        /// Called when value of the MonthName property was changed.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnMonthNamesChanged(string[] oldValue, string[] newValue)
        {
            foreach (SingleMonthCalendar c in _BindableCalendars)
                c.MonthNames = newValue;
        }
        #endregion

        #region MultiSelect
        private static object OnCoerceMultiSelect(DependencyObject d, object value)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                return c.OnCoerceMultiSelect((bool)value);

            return value;
        }

        private static void OnMultiSelectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnMultiSelectChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Called when value of the MultiSelect property needs coercion. See WPF documentation for more info.
        /// </summary>
        /// <param name="value">Property value.</param>
        /// <returns>Coerced value</returns>
        protected virtual bool OnCoerceMultiSelect(bool value)
        {
            return value;
        }

        /// <summary>
        /// Called when value of MultiSelect property has changed.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnMultiSelectChanged(bool oldValue, bool newValue)
        {
            foreach (SingleMonthCalendar c in _BindableCalendars)
            {
                // Children select on click only outside multi-select. With MultiSelect set they
                // stop selecting on their own, and this control drives the range from its mouse
                // preview handlers.
                c.AutoSelect = !newValue;
            }
        }
        #endregion

        #region ShowTodayMarker
        private static void OnShowTodayMarkerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnShowTodayMarkerChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Called when value of ShowTodayMarker property has changed.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnShowTodayMarkerChanged(bool oldValue, bool newValue)
        {
            foreach (SingleMonthCalendar c in _BindableCalendars)
                c.ShowTodayMarker = newValue;
        }
        #endregion

        #region ShowWeekNumbers
        private static void OnShowWeekNumbersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnShowWeekNumbersChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Called when value of ShowWeekNumbers property has changed.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnShowWeekNumbersChanged(bool oldValue, bool newValue)
        {
            foreach (SingleMonthCalendar c in _BindableCalendars)
                c.ShowWeekNumbers = newValue;
        }
        #endregion

        #region TodyDate
        private static void OnTodayDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnTodayDateChanged((DateTime?)e.OldValue, (DateTime?)e.NewValue);
        }

        /// <summary>
        /// Called when value of TodayDate property has changed.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnTodayDateChanged(DateTime? oldValue, DateTime? newValue)
        {
            // A null TodayDate is forwarded as null as well; the Today button reads this same
            // property and falls back to the system date.
            foreach (SingleMonthCalendar c in _BindableCalendars)
                c.TodayDate = newValue;
        }
        #endregion

        #region TrailingDayStyle
        private static void OnTrailingDayStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnTrailingDayStyleChanged((Style)e.OldValue, (Style)e.NewValue);
        }

        /// <summary>
        /// Called when value of TrailingDayStyle property has changed.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnTrailingDayStyleChanged(Style oldValue, Style newValue)
        {
            foreach (SingleMonthCalendar c in _BindableCalendars)
                c.TrailingDayStyle = newValue;
        }
        #endregion

        #region TrailingDaysVisible
        private static void OnTrailingDaysVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnTrailingDaysVisibleChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Called when value of TrailingDaysVisible property has changed.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnTrailingDaysVisibleChanged(bool oldValue, bool newValue)
        {
            // Children show trailing days only when the grid holds a single calendar and
            // TrailingDaysVisible is true. A 2 x 1 layout therefore hides them in both months even
            // when the property is true; newValue itself is not forwarded.
            Boolean singleSelected = IsSingleSelected();
            foreach (SingleMonthCalendar c in _BindableCalendars)
                c.TrailingDaysVisible = singleSelected;
        }
        #endregion

        #region TwoLetterDayName
        private static void OnTwoLetterDayNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnTwoLetterDayNameChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Called when value of TwoLetterDayName property has changed.
        /// </summary>
        /// <param name="oldValue">old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnTwoLetterDayNameChanged(bool oldValue, bool newValue)
        {
            foreach (SingleMonthCalendar c in _BindableCalendars)
                c.TwoLetterDayName = newValue;
        }
        #endregion

        #region WeekendDaysSelectable
        private static void OnWeekendDaysSelectableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnWeekendDaysSelectableChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Called when value of WeekendDaysSelectable property has changed.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnWeekendDaysSelectableChanged(bool oldValue, bool newValue)
        {
            foreach (SingleMonthCalendar c in _BindableCalendars)
                c.WeekendDaysSelectable = newValue;
        }
        #endregion

        #region WeekLabelStyle
        private static void OnWeekLabelStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnWeekLabelStyleChanged((Style)e.OldValue, (Style)e.NewValue);
        }

        /// <summary>
        /// Called when value of WeekLabelStyle property has changed.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnWeekLabelStyleChanged(Style oldValue, Style newValue)
        {
            foreach (SingleMonthCalendar c in _BindableCalendars)
                c.WeekLabelStyle = newValue;
        }
        #endregion

        #region WeekOfYearRule
        private static void OnWeekOfYearRuleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnWeekOfYearRuleChanged((CalendarWeekRule)e.OldValue, (CalendarWeekRule)e.NewValue);
        }

        /// <summary>
        /// Called when value of WeekOfYearRule property has changed.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnWeekOfYearRuleChanged(CalendarWeekRule oldValue, CalendarWeekRule newValue)
        {
            foreach (SingleMonthCalendar c in _BindableCalendars)
                c.WeekOfYearRule = newValue;
        }
        #endregion

        #region SelectedDateChanged
        /// <summary>
        /// Called when SelectedDate is changed and raises SelectedDateChanged event.
        /// </summary>
        protected virtual void OnSelectedDateChanged()
        {
            // The tunnelling preview is raised first. A handler that sets Handled cancels the
            // bubbling SelectedDateChanged, but the new SelectedDate value stays in place.
            RoutedEventArgs oe = new RoutedEventArgs(MonthCalendar.PreviewSelectedDateChangedEvent);
            RaiseEvent(oe);

            if(oe.Handled)
               return;

            RoutedEventArgs e = new RoutedEventArgs(MonthCalendar.SelectedDateChangedEvent);
            RaiseEvent(e);
        }
        #endregion

        #region MaxSelectedDays
        private static void OnMaxSelectionCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnMaxSelectionCountChanged((int)e.OldValue, (int)e.NewValue);
        }

        /// <summary>
        /// Called when value of MaxSelectionCount property is changed.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnMaxSelectionCountChanged(int oldValue, int newValue)
        {

        }
        #endregion

        #region SelectionStart Changed
        private static object OnCoerceSelectionStart(DependencyObject d, object value)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                return c.OnCoerceSelectionStart(value as DateTime?);

            return value;
        }

        private static void OnSelectionStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnSelectionStartChanged((DateTime?)e.OldValue, (DateTime?)e.NewValue);
        }
        /// <summary>
        /// Called when value of SelectionStart property needs coercion. See WPF documentation for more info.
        /// </summary>
        /// <param name="value">Property value.</param>
        /// <returns>Coerced value.</returns>
        protected virtual DateTime? OnCoerceSelectionStart(DateTime? value)
        {
            return value;
        }
        /// <summary>
        /// Called when value of SelectionStart property has changed.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnSelectionStartChanged(DateTime? oldValue, DateTime? newValue)
        {
            // SelectionEnd is re-validated against the new start before highlighting. A null start
            // clears the end, an end before the start moves to the start, and an end too far ahead
            // is trimmed to MaxSelectionCount days.
            this.CoerceValue(SelectionEndProperty);

            if (this.MultiSelect)
            {
               // With no start, the range passed is DateTime.MinValue to DateTime.MinValue. With a
               // start but no end, the range is that single day.
               DateTime start=DateTime.MinValue;
               if(SelectionStart.HasValue)
                  start=SelectionStart.Value;
               DateTime end=start;
               if(SelectionEnd.HasValue)
                  end=SelectionEnd.Value;

                HighlightRange(start, end);
            }
        }
        #endregion

        #region SelectionEnd Changed
        private static object OnCoerceSelectionEnd(DependencyObject d, object value)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                return c.OnCoerceSelectionEnd(value as DateTime?);

            return value;
        }

        private static void OnSelectionEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar c = d as MonthCalendar;
            if (c != null)
                c.OnSelectionEndChanged((DateTime?)e.OldValue, (DateTime?)e.NewValue);
        }

        /// <summary>
        /// Called when value of the SelectionEnd property needs coercion. See WPF documentation for more info.
        /// </summary>
        /// <param name="value">Property value.</param>
        /// <returns>Coerced value.</returns>
        protected virtual DateTime? OnCoerceSelectionEnd(DateTime? value)
        {
            // A null end is returned unchanged. Any other end requires a start; without one the
            // end is cleared.
            if (value.HasValue)
            {
                if (SelectionStart == null)
                    value = null;
                else
                {
                    DateTime selectionEnd = value.Value;
                    // An end earlier than the start collapses the range to the start day.
                    if (selectionEnd < SelectionStart)
                        value = SelectionStart;
                    else if (SelectionStart != null)
                    {
                        // Example with MaxSelectionCount 7: a start on the 10th and an end on the
                        // 20th are 10 days apart, which is at least 7, so the end becomes the 16th
                        // and seven days stay selected inclusive. An end on the 16th is 6 days
                        // away and is kept.
                        if (selectionEnd.Subtract(SelectionStart.Value).TotalDays >= MaxSelectionCount)
                            value = SelectionStart.Value.AddDays(MaxSelectionCount - 1);
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Called when value of SelectionEnd property has changed.
        /// </summary>
        /// <param name="oldValue">Old property value.</param>
        /// <param name="newValue">New property value.</param>
        protected virtual void OnSelectionEndChanged(DateTime? oldValue, DateTime? newValue)
        {
            // Outside multi-select, a change of SelectionEnd is stored but neither highlights nor
            // raises events.
            if (this.MultiSelect)
            {
                DateTime start = DateTime.MinValue;
                if (this.SelectionStart.HasValue)
                    start = this.SelectionStart.Value;
                DateTime end = start;
                if (newValue.HasValue)
                    end = newValue.Value;

                this.HighlightRange(start, end);

                // In multi-select mode every end change raises the SelectedDateChanged pair, even
                // when SelectedDate itself is unchanged. Handlers in this mode read SelectionStart
                // and SelectionEnd to see what changed.
                this.OnSelectedDateChanged();
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// Registers every dependency property and routed event once for the type and wires the
        /// callbacks above. Properties registered with no callback (NavigationVisibility,
        /// AnimationEnabled, AutoNavigate, the button and corner properties) affect only the
        /// template or the code that reads them.
        /// </summary>
        static MonthCalendar()
        {
            MonthlyMarkedDatesProperty = DependencyProperty.Register("MonthlyMarkedDates", typeof(ObservableCollection<DateTime>), typeof(MonthCalendar), new UIPropertyMetadata(null, new PropertyChangedCallback(OnMonthlyMarkedDatesChanged)));
            AnnuallyMarkedDatesProperty = DependencyProperty.Register("AnnuallyMarkedDates", typeof(ObservableCollection<DateTime>), typeof(MonthCalendar), new UIPropertyMetadata(null, new PropertyChangedCallback(OnAnnuallyMarkedDatesChanged)));
            MarkedDatesProperty = DependencyProperty.Register("MarkedDates", typeof(ObservableCollection<DateTime>), typeof(MonthCalendar), new UIPropertyMetadata(null, new PropertyChangedCallback(OnMarkedDatesChanged)));
            AnnuallyMarkedDatesStyleProperty = DependencyProperty.Register("AnnuallyMarkedDatesStyle", typeof(Style), typeof(MonthCalendar), new UIPropertyMetadata(null, new PropertyChangedCallback(OnAnnuallyMarkedDatesStyleChanged)));
            MonthlyMarkedDatesStyleProperty = DependencyProperty.Register("MonthlyMarkedDatesStyle", typeof(Style), typeof(MonthCalendar), new UIPropertyMetadata(null, new PropertyChangedCallback(OnMonthlyMarkedDatesStyleChanged)));
            MarkedDatesStyleProperty = DependencyProperty.Register("MarkedDatesStyle", typeof(Style), typeof(MonthCalendar), new UIPropertyMetadata(null, new PropertyChangedCallback(OnMarkedDatesStyleChanged)));
            CalendarDimensionsProperty = DependencyProperty.Register("CalendarDimensions", typeof(Size), typeof(MonthCalendar), new UIPropertyMetadata(new Size(1, 1), new PropertyChangedCallback(OnCalendarDimensionsChanged), new CoerceValueCallback(OnCoerceCalendarDimensions)));
            NavigationVisibilityProperty = DependencyProperty.Register("NavigationVisibility", typeof(Visibility), typeof(MonthCalendar), new UIPropertyMetadata(Visibility.Visible));
            // The DateTime.Today default is read once, when the type is initialized, so every
            // instance starts on that same date regardless of when it is created.
            DisplayMonthProperty = DependencyProperty.Register("DisplayMonth", typeof(DateTime), typeof(MonthCalendar), new UIPropertyMetadata(DateTime.Today, new PropertyChangedCallback(OnDisplayMonthChanged), new CoerceValueCallback(OnCoerceDisplayMonthCallback)));
            AnimationEnabledProperty = DependencyProperty.Register("AnimationEnabled", typeof(bool), typeof(MonthCalendar), new UIPropertyMetadata(true));
            // MinDate and MaxDate default to the full DateTime range. PreviousMonth and NextMonth
            // treat those exact extremes specially when they compute month bounds.
            MinDateProperty = DependencyProperty.Register("MinDate", typeof(DateTime), typeof(MonthCalendar),
              new UIPropertyMetadata(DateTime.MinValue, new PropertyChangedCallback(OnMinDateChanged)));
            MaxDateProperty = DependencyProperty.Register("MaxDate", typeof(DateTime), typeof(MonthCalendar),
              new UIPropertyMetadata(DateTime.MaxValue, new PropertyChangedCallback(OnMaxDateChanged)));
            SelectedDateProperty = DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(MonthCalendar),
                new UIPropertyMetadata(null, new PropertyChangedCallback(OnSelectedDateChanged), new CoerceValueCallback(OnCoerceSelectedDate)));
            AutoNavigateProperty = DependencyProperty.Register("AutoNavigate", typeof(bool), typeof(MonthCalendar), new UIPropertyMetadata(true));
            DayNameLabelStyleProperty = DependencyProperty.Register("DayNameLabelStyle", typeof(Style), typeof(MonthCalendar), new UIPropertyMetadata(null, new PropertyChangedCallback(OnDayNameLabelStyleChanged)));
            DayNamesProperty = DependencyProperty.Register("DayNames", typeof(string[]), typeof(MonthCalendar), new UIPropertyMetadata(null, new PropertyChangedCallback(OnDayNamesChanged), new CoerceValueCallback(OnCoerceDayNames)));
            DayStyleProperty = DependencyProperty.Register("DayStyle", typeof(Style), typeof(MonthCalendar), new UIPropertyMetadata(null, new PropertyChangedCallback(OnDayStyleChanged)));
            FirstDayOfWeekProperty = DependencyProperty.Register("FirstDayOfWeek", typeof(DayOfWeek), typeof(MonthCalendar), new UIPropertyMetadata(DayOfWeek.Sunday, new PropertyChangedCallback(OnFirstDayOfWeekChanged)));
            MonthNamesProperty = DependencyProperty.Register("MonthNames", typeof(string[]), typeof(MonthCalendar), new UIPropertyMetadata(null, new PropertyChangedCallback(OnMonthNamesChanged), new CoerceValueCallback(OnCoerceMonthNames)));
            MultiSelectProperty = DependencyProperty.Register("MultiSelect", typeof(bool), typeof(MonthCalendar), new UIPropertyMetadata(false, new PropertyChangedCallback(OnMultiSelectChanged), new CoerceValueCallback(OnCoerceMultiSelect)));
            ShowTodayMarkerProperty = DependencyProperty.Register("ShowTodayMarker", typeof(bool), typeof(MonthCalendar), new UIPropertyMetadata(true, new PropertyChangedCallback(OnShowTodayMarkerChanged)));
            ShowWeekNumbersProperty = DependencyProperty.Register("ShowWeekNumbers", typeof(bool), typeof(MonthCalendar), new UIPropertyMetadata(false, new PropertyChangedCallback(OnShowWeekNumbersChanged)));
            TodayDateProperty = DependencyProperty.Register("TodayDate", typeof(DateTime?), typeof(MonthCalendar), new UIPropertyMetadata(null, new PropertyChangedCallback(OnTodayDateChanged)));
            TrailingDayStyleProperty = DependencyProperty.Register("TrailingDayStyle", typeof(Style), typeof(MonthCalendar), new UIPropertyMetadata(null, new PropertyChangedCallback(OnTrailingDayStyleChanged)));
            TrailingDaysVisibleProperty = DependencyProperty.Register("TrailingDaysVisible", typeof(bool), typeof(MonthCalendar), new UIPropertyMetadata(true, new PropertyChangedCallback(OnTrailingDaysVisibleChanged)));
            TwoLetterDayNameProperty = DependencyProperty.Register("TwoLetterDayName", typeof(bool), typeof(MonthCalendar), new UIPropertyMetadata(true, new PropertyChangedCallback(OnTwoLetterDayNameChanged)));
            WeekendDaysSelectableProperty = DependencyProperty.Register("WeekendDaysSelectable", typeof(bool), typeof(MonthCalendar), new UIPropertyMetadata(true, new PropertyChangedCallback(OnWeekendDaysSelectableChanged)));
            WeekLabelStyleProperty = DependencyProperty.Register("WeekLabelStyle", typeof(Style), typeof(MonthCalendar), new UIPropertyMetadata(null, new PropertyChangedCallback(OnWeekLabelStyleChanged)));
            WeekOfYearRuleProperty = DependencyProperty.Register("WeekOfYearRule", typeof(CalendarWeekRule), typeof(MonthCalendar), new UIPropertyMetadata(CalendarWeekRule.FirstDay, new PropertyChangedCallback(OnWeekOfYearRuleChanged)));

            // SelectedDateChanged bubbles and its preview tunnels, so ancestors can observe the
            // change or cancel the bubbling event.
            MonthCalendar.SelectedDateChangedEvent = EventManager.RegisterRoutedEvent("SelectedDateChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MonthCalendar));
            MonthCalendar.PreviewSelectedDateChangedEvent = EventManager.RegisterRoutedEvent("PreviewSelectedDateChanged", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(MonthCalendar));

            // Defaults to seven days. OnCoerceSelectionEnd and OnPreviewMouseMove read it, while
            // its change callback does nothing, so a new count takes effect only on the next
            // change of SelectionEnd.
            MaxSelectionCountProperty = DependencyProperty.Register("MaxSelectionCount", typeof(int), typeof(MonthCalendar), new UIPropertyMetadata(7, new PropertyChangedCallback(OnMaxSelectionCountChanged)));
            SelectionStartProperty = DependencyProperty.Register("SelectionStart", typeof(DateTime?), typeof(MonthCalendar),
              new UIPropertyMetadata(null, new PropertyChangedCallback(OnSelectionStartChanged), new CoerceValueCallback(OnCoerceSelectionStart)));
            SelectionEndProperty = DependencyProperty.Register("SelectionEnd", typeof(DateTime?), typeof(MonthCalendar),
              new UIPropertyMetadata(null, new PropertyChangedCallback(OnSelectionEndChanged), new CoerceValueCallback(OnCoerceSelectionEnd)));

            TodayButtonVisibilityProperty = DependencyProperty.Register("TodayButtonVisibility",
                typeof(Visibility), typeof(MonthCalendar), new UIPropertyMetadata(Visibility.Collapsed));
            ClearButtonVisibilityProperty = DependencyProperty.Register("ClearButtonVisibility",
                typeof(Visibility), typeof(MonthCalendar), new UIPropertyMetadata(Visibility.Collapsed));
            TodayButtonContentProperty = DependencyProperty.Register("TodayButtonContent", typeof(object), typeof(MonthCalendar), new UIPropertyMetadata("Today"));
            ClearButtonContentProperty = DependencyProperty.Register("ClearButtonContent", typeof(object), typeof(MonthCalendar), new UIPropertyMetadata("Clear"));
            CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(MonthCalendar), new UIPropertyMetadata(new CornerRadius()));


            // Points DefaultStyleKey at MonthCalendar so the theme style for this type supplies
            // the template with its named parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MonthCalendar), new FrameworkPropertyMetadata(typeof(MonthCalendar)));
            // Class handler for every button click that bubbles out of the template or the
            // children. OnButtonClick acts only on the buttons it recognises by name.
            EventManager.RegisterClassHandler(typeof(MonthCalendar), System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));
            // Children raise SingleMonthCalendar.SelectedDateChangedEvent when their selection
            // changes, and this class handler copies that selection into SelectedDate.
            EventManager.RegisterClassHandler(typeof(MonthCalendar), SingleMonthCalendar.SelectedDateChangedEvent, new RoutedEventHandler(OnCalendarSelectedDateChanged));
        }
        /// <summary>
        /// Called when visual tree for the control is generated and template is applied to control instance.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Detaches the border from a previous template, if any, so a re-applied template does
            // not leave two logical children.
            if (_Border != null)
                RemoveLogicalChild(_Border);

            _Border = base.GetTemplateChild("PART_Border") as Border;
            if (_Border != null)
                AddLogicalChild(_Border);

            // A custom template may lack the grid; in that case no child calendars are created.
            _CalendarGrid = GetTemplateChild("CalendarGrid") as Grid;

            // Runs before UpdateDisplay so the children exist when months are assigned. The false
            // arguments skip the animation on first display.
            EnsureChildControls();

            UpdateDisplay(false, false);

            base.OnApplyTemplate();
        }

        /// <summary>
        /// Returns enumerator to the logical child elements of this element.
        /// </summary>
        protected override System.Collections.IEnumerator LogicalChildren
        {
            get
            {
                // Only the border is reported; when it is missing, the base enumeration is used.
                if (_Border != null)
                {
                    List<FrameworkElement> logicalChildren =
                        new List<FrameworkElement>(new FrameworkElement[] { _Border });

                    return logicalChildren.GetEnumerator();
                }
                return base.LogicalChildren;
            }
        }

        private void UpdateDisplay()
        {
            // Parameterless refresh: asks each child to redraw its days for its current month
            // without changing which months are shown.
            foreach (SingleMonthCalendar c in this._BindableCalendars)
                c.UpdateCalendarDisplay();
        }

        private void UpdateDisplay(Boolean directionForward, Boolean animate)
        {
            DateTime currentDisplayMonth = DisplayMonth;

            // The animation part is looked up on every call, so a template without it simply
            // displays without transitions.
            StateAnimationControl control = GetTemplateChild("StateAnimation") as StateAnimationControl;
            bool startedAnimation = false;
            // A transition starts only when all of these hold: animation is requested, the part
            // exists and is idle, the layout has more than one calendar, AnimationEnabled is true
            // and the control is initialized. A lone calendar animates itself instead; see
            // EnsureChildControls.
            if (animate && control != null && !control.IsAnimating && AnimationEnabledCalculated && IsInitialized)
            {
                if (directionForward == true)
                    control.AnimationType = eStateAnimationType.ScrollFromRightToLeft;
                else
                    control.AnimationType = eStateAnimationType.ScrollFromLeftToRight;
                control.StartStateTransition();
                startedAnimation = true;
            }

            // Assigns consecutive months. With DisplayMonth on the 1st of November and three
            // calendars, they show November, December and then January of the next year.
            foreach (SingleMonthCalendar c in _BindableCalendars)
            {
                c.DisplayMonth = currentDisplayMonth;
                try
                {
                    // AddMonths throws past the last representable month; the loop then stops, and
                    // the later calendars keep their previous month.
                    currentDisplayMonth = currentDisplayMonth.AddMonths(1);
                }
                catch (ArgumentOutOfRangeException)
                {
                    break;
                }
            }

            // The day cells of newly shown months need the range highlight reapplied.
            if (MultiSelect)
                UpdateSelectionRange();

            // The transition is started before the children move to their new months and animated
            // only afterwards. The ordering of these two calls around the loop must be kept.
            if (startedAnimation)
                control.AnimateStateTransition();
        }

        /// <summary>
        /// Rebuilds the highlight from the current SelectionStart and SelectionEnd, with the same
        /// MinValue and single-day fallbacks as OnSelectionStartChanged.
        /// </summary>
        private void UpdateSelectionRange()
        {
            DateTime start = DateTime.MinValue;
            if (this.SelectionStart.HasValue)
                start = this.SelectionStart.Value;
            DateTime end = start;
            if (this.SelectionEnd.HasValue)
                end = this.SelectionEnd.Value;
            this.HighlightRange(start, end);
        }

        /// <summary>
        /// True only for a 1 x 1 grid with TrailingDaysVisible set; a 2 x 1 grid returns false
        /// whatever the property says.
        /// </summary>
        private Boolean IsSingleSelected()
        {
            Size size = this.CalendarDimensions;
            // Dimensions are coerced to whole numbers of at least one, so this product is at least
            // 1.
            int totalCalendars = (int)(size.Width * size.Height);
            bool singleSelected = totalCalendars == 1 && this.TrailingDaysVisible;
            return singleSelected;
        }

        private void EnsureChildControls()
        {
            // Also reached from OnCalendarDimensionsChanged, which can fire before the template
            // exists or before the control is initialized. OnApplyTemplate calls it again later.
            if (!IsInitialized || _CalendarGrid == null)
                return;

            Size size = this.CalendarDimensions;
            int totalCalendars = (int)(size.Width * size.Height);

            Boolean singleSelected = IsSingleSelected();

            // Trims from the end, so the calendars that keep their place are the first ones in
            // row-major order.
            if (this._BindableCalendars.Count > totalCalendars)
            {
                // Cut down number of child calendars
                while (this._BindableCalendars.Count > totalCalendars)
                {
                    SingleMonthCalendar lastCalendar = this._BindableCalendars[this._BindableCalendars.Count - 1];

                    // Remove from children
                    if (this._CalendarGrid.Children.Contains(lastCalendar))
                    {
                        this._CalendarGrid.Children.Remove(lastCalendar);
                    }
                    // Remove from collection
                    this._BindableCalendars.Remove(lastCalendar);
                }
            }
            // Creates calendars until the count matches; each new one copies the current settings
            // in CreateCalendarControl.
            if (totalCalendars > this._BindableCalendars.Count)
            {
                while (totalCalendars > this._BindableCalendars.Count)
                {
                    SingleMonthCalendar nextCalendar = CreateCalendarControl();
                    // New calendars take the single-calendar trailing-days setting computed for
                    // the new size.
                    nextCalendar.TrailingDaysVisible = singleSelected;
                    this._BindableCalendars.Add(nextCalendar);
                    // List and grid children are added together, so each list index matches the
                    // placement order used below.
                    this._CalendarGrid.Children.Add(nextCalendar);
                }
            }

            // The column count is compared with the coerced width. Definitions are rebuilt only
            // when the count changes, so existing column settings survive an unrelated change.
            if (_CalendarGrid.ColumnDefinitions.Count != size.Width)
            {
                _CalendarGrid.ColumnDefinitions.Clear();

                for (int col = 0; col < size.Width; col++)
                {
                    ColumnDefinition cd = new ColumnDefinition();
                    _CalendarGrid.ColumnDefinitions.Add(cd);
                }
            }
            if (_CalendarGrid.RowDefinitions.Count != size.Height)
            {
                _CalendarGrid.RowDefinitions.Clear();

                for (int row = 0; row < size.Height; row++)
                {
                    RowDefinition rd = new RowDefinition();
                    _CalendarGrid.RowDefinitions.Add(rd);
                }
            }
            // Places calendars row by row. In a 3 x 2 layout, indexes 0 to 2 fill row 0 and
            // indexes 3 to 5 fill row 1, matching the consecutive months set by UpdateDisplay.
            int calCounter = 0;
            for (int row = 0; row < size.Height; row++)
            {
                for (int col = 0; col < size.Width; col++)
                {
                    // The counter stays within the list, because the list was sized to width times
                    // height above.
                    SingleMonthCalendar c = _BindableCalendars[calCounter];

                    Grid.SetRow(c, row);
                    Grid.SetColumn(c, col);
                    // In a single column, only the top calendar shows both navigation buttons. It
                    // animates its own transition only when it is the sole calendar, since the
                    // parent animates layouts with more than one calendar.
                    if (size.Width == 1 && row == 0)
                    {
                        c.NextMonthButtonVisibility = Visibility.Visible;
                        c.PreviousMonthButtonVisibility = Visibility.Visible;
                        if (totalCalendars == 1)
                            c.AnimationEnabled = this.AnimationEnabled;
                        else
                            c.AnimationEnabled = false;
                    }
                    else if (size.Width > 1)
                    {
                        // With several columns, the top-left calendar carries the previous button
                        // and the top-right one the next button. In a 3 x 2 layout, (0,0) shows
                        // previous, (0,2) shows next and the other four show neither.
                        if (row == 0 && col == 0)
                        {
                            c.NextMonthButtonVisibility = Visibility.Collapsed;
                            c.PreviousMonthButtonVisibility = Visibility.Visible;
                        }
                        else if (row == 0 && col == (int)(size.Width - 1))
                        {
                            c.PreviousMonthButtonVisibility = Visibility.Collapsed;
                            c.NextMonthButtonVisibility = Visibility.Visible;
                        }
                        else
                        {
                            c.PreviousMonthButtonVisibility = Visibility.Collapsed;
                            c.NextMonthButtonVisibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        // Rows below the first in a single-column layout show no buttons.
                        c.PreviousMonthButtonVisibility = Visibility.Collapsed;
                        c.NextMonthButtonVisibility = Visibility.Collapsed;
                    }

                    calCounter++;
                }
            }
        }

        /// <summary>
        /// Builds a child bound to this control as its owner and seeds it with the current values
        /// of every forwarded property.
        /// </summary>
        private SingleMonthCalendar CreateCalendarControl()
        {
            // Create child calendar control
            SingleMonthCalendar c = new SingleMonthCalendar();

            // Set styling and basic behavior
            c.OwnerMonthCalendar = this;
            // Navigation is left to this control, whose OnButtonClick handles the month buttons by
            // name and moves all calendars together.
            c.AutoNavigate = false;
            // Animation starts off; EnsureChildControls enables it only for a lone calendar.
            c.AnimationEnabled = false;

            // Copy all properties
            c.MinDate = this.MinDate;
            c.MaxDate = this.MaxDate;
            c.SelectedDate = this.SelectedDate;
            // These copies are needed because the change callbacks above reach only children that
            // already exist. A property newly forwarded there also needs a line here.
            c.DayNameLabelStyle = this.DayNameLabelStyle;
            c.DayStyle = this.DayStyle;
            c.TrailingDayStyle = this.TrailingDayStyle;
            c.ShowWeekNumbers = this.ShowWeekNumbers;
            c.ShowTodayMarker = this.ShowTodayMarker;
            c.MonthNames = this.MonthNames;
            c.FirstDayOfWeek = this.FirstDayOfWeek;
            c.DayNames = this.DayNames;
            c.TodayDate = this.TodayDate;
            c.TrailingDaysVisible = this.TrailingDaysVisible;
            c.TwoLetterDayName = this.TwoLetterDayName;
            c.WeekendDaysSelectable = this.WeekendDaysSelectable;
            c.WeekLabelStyle = this.WeekLabelStyle;
            c.WeekOfYearRule = this.WeekOfYearRule;
            // Sets AutoSelect to the inverse of MultiSelect, as OnMultiSelectChanged does for
            // existing children.
            c.AutoSelect = !this.MultiSelect;

            return c;
        }

        #region Event Handlers
        /// <summary>
        /// Class handler: sender is the MonthCalendar the handler was registered on, not the
        /// button; the button itself is e.OriginalSource.
        /// </summary>
        private static void OnButtonClick(object sender, RoutedEventArgs e)
        {
            ((MonthCalendar)sender).OnButtonClick(e);
        }
        private void OnButtonClick(RoutedEventArgs e)
        {
            Button b = e.OriginalSource as Button;

            // With AutoNavigate false nothing here runs, and the clicks stay unhandled for the
            // application.
            if (AutoNavigate && b != null)
            {
                if (b.Name == "ButtonPreviousMonth")
                {
                    // Marking the click handled stops it from bubbling further.
                    e.Handled = true;
                    PreviousMonth();
                }
                else if (b.Name == "ButtonNextMonth")
                {
                    e.Handled = true;
                    NextMonth();
                }
                else if (b.Name == "TodayButton")
                {
                    e.Handled = true;
                    // Uses TodayDate when it is set and the system date otherwise. SelectedDate
                    // coercion clamps the value to the MinDate to MaxDate range, while
                    // DisplayMonth is set to the first of that day's month.
                    DateTime d = TodayDate ?? DateTime.Today;
                    this.SelectedDate = d;
                    this.DisplayMonth = new DateTime(d.Year, d.Month, 1);
                }
                else if (b.Name == "ClearButton")
                {
                    e.Handled = true;
                    // Setting SelectedDate to null clears the range through OnSelectedDateChanged
                    // only if SelectedDate was not already null, so the range is also cleared
                    // explicitly.
                    this.SelectedDate = null;
                    if (MultiSelect)
                    {
                        this.SelectionStart = null;
                        this.SelectionEnd = null;
                    }
                }
            }
        }

        /// <summary>
        /// Navigates to previous month if one is displayed. More then one month can be displayed on the calendar control at the same time.
        /// </summary>
        public void PreviousMonth()
        {
            // Takes the first day of the displayed month and steps one month back: while
            // displaying the 20th of April this gives the 1st of March.
            DateTime fd = DisplayMonth.AddDays(-(DisplayMonth.Day - 1));
            fd = fd.AddMonths(-1);

            DateTime min = MinDate;
            // Compares against the first of MinDate's month, so a month is reachable if any of its
            // days is allowed. With MinDate on the 20th of March, March is reachable from April
            // but February is not.
            if (MinDate != System.DateTime.MinValue)
                min = min.AddDays(-(min.Day - 1));
            if (fd < min)
                return;

            Size size = this.CalendarDimensions;
            // For a single calendar, the child moves itself, which lets it run its own animation,
            // and its new month is copied back into DisplayMonth.
            if (size.Width == 1 && size.Height == 1 && this._BindableCalendars.Count == 1)
            {
                this._BindableCalendars[0].PreviousMonth();
                this.DisplayMonth = this._BindableCalendars[0].DisplayMonth;
            }
            else
                DisplayMonth = fd;
        }
        /// <summary>
        /// Navigates to next month if one is displayed. More then one month can be displayed on the calendar control at the same time.
        /// </summary>
        public void NextMonth()
        {
            // A step past the last representable month throws ArgumentOutOfRangeException, a
            // subclass of ArgumentException, and the method then returns without navigating.
            DateTime nd;
            try
            {
                // Takes the last day of the displayed month from the active culture's calendar,
                // then moves one month on. From the 1st of May this is the 31st of May, then the
                // 30th of June, because AddMonths clamps to the shorter month.
                nd = DisplayMonth.AddDays(EditorsSettings.GetActiveCulture().Calendar.GetDaysInMonth(DisplayMonth.Year, DisplayMonth.Month) - DisplayMonth.Day);
                nd = nd.AddMonths(1);
            }
            catch (ArgumentException)
            {
                // Overflow
                return;
            }

            DateTime max = MaxDate;
            // Compares against the last day of MaxDate's month. With MaxDate on the 10th of June,
            // displaying May gives the 30th of June, which is not past the bound, so June is
            // shown; displaying June gives the 30th of July and navigation stops.
            if (max != System.DateTime.MaxValue)
                max = max.AddDays(EditorsSettings.GetActiveCulture().Calendar.GetDaysInMonth(max.Year, max.Month) - max.Day);
            if (nd > max)
                return;

            Size size = this.CalendarDimensions;
            // As in PreviousMonth, a lone calendar moves itself and its month is copied back.
            if (size.Width == 1 && size.Height == 1 && this._BindableCalendars.Count == 1)
            {
                this._BindableCalendars[0].NextMonth();
                this.DisplayMonth = this._BindableCalendars[0].DisplayMonth;
            }
            else
                DisplayMonth = nd;
        }

        private bool AnimationEnabledCalculated
        {
            get
            {
                Size size = this.CalendarDimensions;
                // A lone calendar animates itself, so the parent-level transition is skipped for a
                // 1 x 1 layout.
                if (size.Width == 1 && size.Height == 1)
                    return false;
                else
                    return this.AnimationEnabled;
            }
        }
        private static void OnCalendarSelectedDateChanged(object sender, RoutedEventArgs e)
        {
            ((MonthCalendar)sender).OnCalendarSelectedDateChanged(e);
        }
        private void OnCalendarSelectedDateChanged(RoutedEventArgs e)
        {
            // Only selections that come from a child calendar are copied. The assignment is
            // coerced and then pushed back to every child, so the other months update too.
            SingleMonthCalendar c = e.OriginalSource as SingleMonthCalendar;
            if (c != null)
                SelectedDate = c.SelectedDate;
        }

        /// <summary>
        /// Invoked when an unhandled PreviewMouseLeftButtonDown routed event reaches this element.
        /// </summary>
        /// <param name="e">Provides data for the mouse event.</param>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // In multi-select mode a press starts a new range at the day under the mouse. The
            // preview runs before the children see the press.
            if (this.MultiSelect)
            {
                MonthCalendarDayLabel dayCell = GetItemUnderMouse(e);
                if (dayCell != null)
                {
                    dayCell.IsChecked = true;
                    // The end is cleared before the start is set, so the start's change callback
                    // re-coerces a null end and highlights only the pressed day, not a range
                    // reaching to the old end.
                    this.SelectionEnd = null;
                    this.SelectionStart = dayCell.Date;
                }
            }

            // The press is not marked handled, so the children still receive it.
            base.OnPreviewMouseLeftButtonDown(e);
        }

        /// <summary>
        /// Invoked when an unhandled PreviewMouseMove routed event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">The MouseEventArgs that contains the event data.</param>
        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            // Dragging with the left button held extends the range from SelectionStart; nothing
            // happens when there is no start.
            if (this.MultiSelect && e.LeftButton == MouseButtonState.Pressed)
            {
                if (this.SelectionStart.HasValue)
                {
                    MonthCalendarDayLabel dayCell = GetItemUnderMouse(e);
                    if (dayCell != null)
                    {
                        DateTime newDate = dayCell.Date;
                        // A day within reach becomes the end. With MaxSelectionCount 7 and the
                        // start on the 10th, hovering over the 15th gives a 5-day difference, so
                        // the end becomes the 15th.
                        if (Math.Abs(newDate.Subtract(this.SelectionStart.Value).TotalDays) < this.MaxSelectionCount)
                            this.SelectionEnd = dayCell.Date;
                        else
                        {
                            newDate = dayCell.Date;
                            if (newDate.Subtract(this.SelectionStart.Value).TotalDays < 0)
                            {
                                newDate = this.SelectionStart.Value;
                                this.SelectionEnd = newDate.AddDays(-(this.MaxSelectionCount - 1));
                            }
                            else
                            {
                                newDate = dayCell.Date;
                                // Forward past the limit, the end is pinned to the last allowed
                                // day: hovering over the 20th sets the end to the 16th, seven days
                                // inclusive.
                                if (newDate.Subtract(this.SelectionStart.Value).TotalDays > 0)
                                {
                                    newDate = this.SelectionStart.Value;
                                    this.SelectionEnd = newDate.AddDays(this.MaxSelectionCount - 1);
                                }
                            }
                        }
                    }
                }
            }

            base.OnPreviewMouseMove(e);
        }
        /// <summary>
        /// Hit-tests each day cell by converting the mouse position into the cell's own coordinates
        /// and checking it against the cell's rendered size. Returns the first hit in calendar and
        /// cell order, or null when the pointer is over no day.
        /// </summary>
        private MonthCalendarDayLabel GetItemUnderMouse(MouseEventArgs e)
        {
            foreach (SingleMonthCalendar c in this._BindableCalendars)
            {
                foreach (MonthCalendarDayLabel cell in c.DayLabels)
                {
                    Rect rt = new Rect(cell.RenderSize);
                    if (rt.Contains(e.GetPosition(cell)))
                    {
                        return cell;
                    }
                }
            }

            return null;
        }

        private void HighlightRange(DateTime start, DateTime end)
        {
            // Passes the same range to every child's SelectRange, including children whose months
            // lie outside it.
            foreach (SingleMonthCalendar c in this._BindableCalendars)
                c.SelectRange(start, end);
        }

        #endregion

        /// <summary>
        /// Gets the collection of SingleMonthCalendar controls that are children of MonthCalendar.
        /// </summary>
        [System.ComponentModel.Browsable(false),System.ComponentModel.Bindable(false)]
        public ReadOnlyCollection<SingleMonthCalendar> Calendars
        {
            get
            {
                if (this._BindableCalendarsCollection == null)
                    _BindableCalendarsCollection = new ReadOnlyCollection<SingleMonthCalendar>(this._BindableCalendars);

                return this._BindableCalendarsCollection;
            }
        }

        /// <summary>
        /// Gets MonthCalendarDay control that hosts the given date.
        /// </summary>
        /// <param name="date">Date to look for.</param>
        /// <returns>MonthCalendarDay control that hosts the given date or null.</returns>
        public MonthCalendarDayLabel GetDay(DateTime date)
        {
            // Matches on year, month and day only, ignoring the time. If more than one calendar
            // holds a label for the date, the first in list order wins; null is returned when no
            // label holds the date.
            foreach (SingleMonthCalendar c in this._BindableCalendars)
            {
                foreach (MonthCalendarDayLabel cell in c.DayLabels)
                {
                    DateTime d = cell.Date;
                    if (d.Year == date.Year && d.Month == date.Month && d.Day == date.Day)
                        return cell;
                }
            }
            return null;
        }
    }
}
