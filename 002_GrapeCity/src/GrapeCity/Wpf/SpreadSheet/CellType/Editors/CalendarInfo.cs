/*
 * Holds one calendar cell's span, label and flags for a button template to bind to. The span,
 * text, trailing and out-of-range flags are fixed at construction. Only the selected and
 * highlighted flags can change, and they raise PropertyChanged so that a button already on screen
 * updates.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The state of one month (year page) or one year (decade page) cell; the calendar button's
    /// template binds to it.
    /// </summary>
    public class CalendarInfo : INotifyPropertyChanged
    {
        private readonly DateTime _startDate;
        private readonly DateTime _endDate;
        private readonly string _text;
        private readonly bool _isTrailing;
        private readonly bool _isOutOfRange;
        private bool _hasSelectedDays;
        private bool _hasHighlightedDays;

        public CalendarInfo(DateTime startDate, DateTime endDate, string text, bool isTrailing, bool isOutOfRange)
        {
            // Times of day are dropped, so the span runs from the start day to the end day
            // inclusive, which is what IsCurrent compares against DateTime.Today.
            _startDate = startDate.Date;
            _endDate = endDate.Date;
            // A null label becomes empty, so ToString and bindings get a string.
            _text = text ?? string.Empty;
            _isTrailing = isTrailing;
            _isOutOfRange = isOutOfRange;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime StartDate
        {
            get { return _startDate; }
        }

        public DateTime EndDate
        {
            get { return _endDate; }
        }

        public string Text
        {
            get { return _text; }
        }

        /// <summary>
        /// A year just before or after the decade the page shows.
        /// </summary>
        public bool IsTrailing
        {
            get { return _isTrailing; }
        }

        /// <summary>
        /// The whole span lies outside the calendar's MinDate..MaxDate.
        /// </summary>
        public bool IsOutOfRange
        {
            get { return _isOutOfRange; }
        }

        public bool IsCurrent
        {
            // Computed on each read and raises no change notice, so a button shown across midnight
            // keeps its old value until the binding reads this again.
            get { return _startDate <= DateTime.Today && DateTime.Today <= _endDate; }
        }

        public bool HasSelectedDays
        {
            get { return _hasSelectedDays; }
            set
            {
                // Setting the same value raises nothing, so CreateInfo's first assignment of false
                // does not notify.
                if (_hasSelectedDays != value)
                {
                    _hasSelectedDays = value;
                    OnPropertyChanged("HasSelectedDays");
                }
            }
        }

        public bool HasHighlightedDays
        {
            get { return _hasHighlightedDays; }
            set
            {
                if (_hasHighlightedDays != value)
                {
                    _hasHighlightedDays = value;
                    OnPropertyChanged("HasHighlightedDays");
                }
            }
        }

        public override string ToString()
        {
            return _text;
        }

        private void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first so that one removed between the check and the
            // call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
