/*
 * Holds what a month calendar page knows about one day. Its fixed facts (date, trailing, today,
 * out of range) are set once at construction. Its changeable marks (blackout, highlight,
 * selection, the holiday kinds, the holiday and its settings) raise PropertyChanged only when a
 * value really changes. IsDisabled is derived, so setting IsBlackedOut announces IsDisabled as
 * well.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The state of one day cell of the month page; the day button's template binds to it.
    /// </summary>
    public class DayInfo : INotifyPropertyChanged
    {
        private readonly DateTime _date;
        private readonly bool _isTrailing;
        private readonly bool _isToday;
        private readonly bool _isOutOfRange;
        private bool _isBlackedOut;
        private bool _isHighlighted;
        private bool _isSelected;
        private bool _isHoliday;
        private bool _isWeeklyHoliday;
        private bool _isOverrideHoliday;
        private bool _isForceWorkday;
        private IHoliday _holiday;
        private HolidaySetting _holidaySettings;

        public DayInfo(DateTime date, bool isTrailing, bool isOutOfRange)
        {
            // Only the date part is kept, so a time of day passed in is dropped and the comparison
            // with DateTime.Today holds.
            _date = date.Date;
            _isTrailing = isTrailing;
            _isOutOfRange = isOutOfRange;
            // Worked out once: a DayInfo made before midnight keeps its IsToday value after the
            // day turns.
            _isToday = _date == DateTime.Today;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime Date
        {
            get { return _date; }
        }

        public string Text
        {
            // The day of the month as a number in the current culture, for example 7 for the
            // seventh.
            get { return _date.Day.ToString(CultureInfo.CurrentCulture); }
        }

        /// <summary>
        /// A day of the month before or after the one the page shows.
        /// </summary>
        public bool IsTrailing
        {
            get { return _isTrailing; }
        }

        public bool IsToday
        {
            get { return _isToday; }
        }

        /// <summary>
        /// The day cannot be picked: it is blacked out or out of range.
        /// </summary>
        public bool IsDisabled
        {
            // Out of range is fixed at construction, so afterwards only IsBlackedOut can change
            // this value.
            get { return _isOutOfRange || _isBlackedOut; }
        }

        public bool IsBlackedOut
        {
            get { return _isBlackedOut; }
            // IsDisabled depends on this field, so its change is announced too.
            set { Set(ref _isBlackedOut, value, "IsBlackedOut", "IsDisabled"); }
        }

        public bool IsHighlighted
        {
            get { return _isHighlighted; }
            set { Set(ref _isHighlighted, value, "IsHighlighted", null); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value, "IsSelected", null); }
        }

        public bool IsHoliday
        {
            get { return _isHoliday; }
            set { Set(ref _isHoliday, value, "IsHoliday", null); }
        }

        public bool IsWeeklyHoliday
        {
            get { return _isWeeklyHoliday; }
            set { Set(ref _isWeeklyHoliday, value, "IsWeeklyHoliday", null); }
        }

        public bool IsOverrideHoliday
        {
            get { return _isOverrideHoliday; }
            set { Set(ref _isOverrideHoliday, value, "IsOverrideHoliday", null); }
        }

        public bool IsForceWorkday
        {
            get { return _isForceWorkday; }
            set { Set(ref _isForceWorkday, value, "IsForceWorkday", null); }
        }

        public IHoliday Holiday
        {
            get { return _holiday; }
            set
            {
                // Compared by reference; setting the same object again raises nothing.
                if (_holiday != value)
                {
                    _holiday = value;
                    OnPropertyChanged("Holiday");
                }
            }
        }

        public HolidaySetting HolidaySettings
        {
            get { return _holidaySettings; }
            set
            {
                // Also compared by reference, like Holiday.
                if (_holidaySettings != value)
                {
                    _holidaySettings = value;
                    OnPropertyChanged("HolidaySettings");
                }
            }
        }

        public override string ToString()
        {
            return Text;
        }

        /// <summary>
        /// Assigns the value, raises PropertyChanged for name and then for alsoChanged when one is
        /// given; an equal value raises nothing at all.
        /// </summary>
        private void Set(ref bool field, bool value, string name, string alsoChanged)
        {
            if (field != value)
            {
                field = value;
                OnPropertyChanged(name);
                if (alsoChanged != null)
                {
                    OnPropertyChanged(alsoChanged);
                }
            }
        }

        private void OnPropertyChanged(string name)
        {
            // Copied to a local so that a handler removed between the null check and the call
            // cannot lead to a call on null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
