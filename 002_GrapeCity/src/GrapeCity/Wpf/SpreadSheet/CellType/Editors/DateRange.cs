using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Dates from Start to End, both included; the constructor puts the earlier date first.
    /// Ranges sort by Start, then End.
    /// </summary>
    internal class DateRange : IComparable<DateRange>
    {
        private readonly DateTime _start;
        private readonly DateTime _end;

        public DateRange(DateTime start, DateTime end)
        {
            if (end < start)
            {
                DateTime swap = start;
                start = end;
                end = swap;
            }
            _start = start;
            _end = end;
        }

        public DateTime Start
        {
            get
            {
                return _start;
            }
        }

        public DateTime End
        {
            get
            {
                return _end;
            }
        }

        /// <summary>
        /// Number of calendar days the range covers, both ends included.
        /// </summary>
        public int DayCount
        {
            get
            {
                return (_end.Date - _start.Date).Days + 1;
            }
        }

        /// <summary>
        /// True when the date's day lies within the range's days.
        /// </summary>
        public bool Contains(DateTime date)
        {
            return _start.Date <= date.Date && date.Date <= _end.Date;
        }

        /// <summary>
        /// True when the ranges share at least one instant; ranges that only touch end to start
        /// a day apart do not overlap.
        /// </summary>
        public bool Overlaps(DateRange other)
        {
            if (other == null)
            {
                return false;
            }
            return _start <= other._end && other._start <= _end;
        }

        public bool Contains(DateRange other)
        {
            if (other == null)
            {
                return false;
            }
            return _start <= other._start && other._end <= _end;
        }

        public int CompareTo(DateRange other)
        {
            if (other == null)
            {
                return 1;
            }
            int result = _start.CompareTo(other._start);
            return result != 0 ? result : _end.CompareTo(other._end);
        }
    }
}
