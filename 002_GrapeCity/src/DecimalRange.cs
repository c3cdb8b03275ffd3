/*
 * Decides whether a decimal is accepted by a minimum–maximum range, either by the full bounds or
 * by shortened forms of them. RebuildIntervals turns the bounds into a list of Interval objects
 * and resets the search position, and it runs again whenever a bound is set. For ranges that do
 * not contain zero, the list is built from the absolute values, first with fractional parts and
 * then with integer digits removed step by step. Both Contains overloads test a value against that
 * list, starting at the index of the last match, and then fall back to a plain bounds check.
 */
using System;
using System.Collections.Generic;

internal class DecimalRange
{
    /// <summary>
    /// The constructor puts the two arguments in order. The MinValue and MaxValue setters store a
    /// value exactly as given.
    /// </summary>
    public DecimalRange(decimal minimum, decimal maximum)
    {
        _minValue = Math.Min(minimum, maximum);
        _maxValue = Math.Max(minimum, maximum);
        RebuildIntervals();
    }

    public decimal MinValue
    {
        get
        {
            return _minValue;
        }
        set
        {
            _minValue = value;
            RebuildIntervals();
        }
    }

    public decimal MaxValue
    {
        get
        {
            return _maxValue;
        }
        set
        {
            _maxValue = value;
            RebuildIntervals();
        }
    }

    /// <summary>
    /// Example: 150..300 yields the intervals [150,300], [15,30], [1,3] and [0,0], and
    /// _currentIndex is set to 3, so Contains(2) returns true through [1,3].
    /// </summary>
    private void RebuildIntervals()
    {
        _intervals.Clear();

        _currentIndex = 0;
        _signState = RangeSign.Mixed;

        decimal minValue = _minValue;
        decimal maxValue = _maxValue;

        // A minimum of exactly zero falls through to Mixed, as does any range containing zero.
        if (minValue > 0)
        {
            _signState = RangeSign.Positive;
        }
        else if (maxValue < 0)
        {
            _signState = RangeSign.Negative;
        }
        else
        {
            _signState = RangeSign.Mixed;
        }

        decimal oriMinValue = Math.Abs(minValue);
        decimal oriMaxValue = Math.Abs(maxValue);

        // A range containing zero gets only its own interval, and _currentIndex stays 0.
        if (decimal.Zero <= maxValue && decimal.Zero >= minValue)
        {
            _intervals.Add(new Interval(minValue, maxValue));
        }
        else
        {
            // Absolute values are reordered so that, for example, -300..-150 is handled as
            // 150..300.
            minValue = Math.Min(oriMinValue, oriMaxValue);
            maxValue = Math.Max(oriMinValue, oriMaxValue);

            decimal remainder = minValue - decimal.Truncate(minValue);
            decimal remainder1 = maxValue - decimal.Truncate(maxValue);

            _intervals.Add(new Interval(minValue, maxValue));
            if (remainder > 0 || remainder1 > 0)
            {
                List<decimal> offsetList = new List<decimal>();
                List<decimal> offsetList1 = new List<decimal>();
                int iterator = 1;
                // Each pass takes an offset from each fractional part until both are used up, so
                // the offsets recorded in each list sum to that fraction.
                while (remainder > 0 || remainder1 > 0)
                {
                    decimal offset = NumberFieldsEditor.AdjustDecimalToDigits(remainder, iterator, false);
                    decimal offset1 = NumberFieldsEditor.AdjustDecimalToDigits(remainder1, iterator, false);
                    offsetList.Add(offset);
                    offsetList1.Add(offset1);
                    remainder -= offset;
                    remainder1 -= offset1;
                    iterator++;
                }

                // The offsets are subtracted in the reverse of the order they were produced,
                // adding an interval after each step. This leaves whole-number bounds for the
                // digit loop below.
                for (int i = offsetList.Count - 1; i >= 0; i--)
                {
                    minValue -= offsetList[i];
                    maxValue -= offsetList1[i];
                    _intervals.Add(new Interval(minValue, maxValue));
                }
            }

            minValue = decimal.Truncate(minValue);
            maxValue = decimal.Truncate(maxValue);
            // Dividing by ten drops the last integer digit. The loop stops once either bound
            // reaches zero, so the last interval added has at least one zero bound.
            while (minValue > 0 && maxValue > 0)
            {
                minValue = decimal.Truncate(minValue / 10);
                maxValue = decimal.Truncate(maxValue / 10);
                _intervals.Add(new Interval(minValue, maxValue));
            }

            _currentIndex = _intervals.Count - 1;
        }
    }

    public bool Contains(decimal value)
    {
        // Zero is accepted whatever the bounds are.
        if (value == decimal.Zero)
        {
            return true;
        }

        if (_signState == RangeSign.Positive && value < 0)
        {
            return false;
        }

        if (_signState == RangeSign.Negative && value > 0)
        {
            return false;
        }

        decimal oriValue = value;
        // The intervals of a range that excludes zero hold absolute values, so the value is
        // compared the same way.
        if (decimal.Zero > _maxValue ||
            decimal.Zero < _minValue)
        {
            value = Math.Abs(value);
        }

        // The search runs from the cached index down to 0, then covers the remaining indexes from
        // the end. A match moves the cache, so later calls start where the last one succeeded.
        for (int i = _currentIndex; i >= 0; i--)
        {
            Interval range = _intervals[i];
            if (range.Accepts(value))
            {
                _currentIndex = i;
                return true;
            }
        }

        for (int i = _intervals.Count - 1; i > _currentIndex; i--)
        {
            Interval range = _intervals[i];
            if (range.Accepts(value))
            {
                _currentIndex = i;
                return true;
            }
        }

        // If no interval matches, the original signed value is checked directly against the real
        // bounds.
        return oriValue >= _minValue && oriValue <= _maxValue;
    }

    public bool Contains(decimal value, out bool lessThanMinValue, out bool biggerThanMaxValue)
    {
        if (value == decimal.Zero)
        {
            lessThanMinValue = false;
            biggerThanMaxValue = false;
            return true;
        }

        // A value whose sign is opposite to an all-positive or all-negative range is reported as
        // below or above the range without searching.
        if (_signState == RangeSign.Positive && value < 0)
        {
            lessThanMinValue = true;
            biggerThanMaxValue = false;
            return false;
        }

        if (_signState == RangeSign.Negative && value > 0)
        {
            lessThanMinValue = false;
            biggerThanMaxValue = true;
            return false;
        }

        decimal oriValue = value;
        if (decimal.Zero > _maxValue ||
            decimal.Zero < _minValue)
        {
            value = Math.Abs(value);
        }

        for (int i = _currentIndex; i >= 0; i--)
        {
            Interval range = _intervals[i];
            if (range.Accepts(value))
            {
                _currentIndex = i;
                lessThanMinValue = false;
                biggerThanMaxValue = false;
                return true;
            }
        }

        for (int i = _intervals.Count - 1; i > _currentIndex; i--)
        {
            Interval range = _intervals[i];
            if (range.Accepts(value))
            {
                _currentIndex = i;
                lessThanMinValue = false;
                biggerThanMaxValue = false;
                return true;
            }
        }

        // The flags compare the signed value with the real bounds, so at most one of them is true.
        lessThanMinValue = oriValue < _minValue;
        biggerThanMaxValue = oriValue > _maxValue;

        return !lessThanMinValue && !biggerThanMaxValue;
    }

    private class Interval
    {
        public Interval(decimal minValue, decimal maxValue)
        {
            _minValue = minValue;
            _maxValue = maxValue;
        }

        private int MaxDecimalCount
        {
            get
            {
                // -1 marks the count as not yet computed. It is computed once from both limits and
                // reused.
                if (_maxDecimalCount == -1)
                {
                    _maxDecimalCount = Math.Max(GetDecimalCount(_minValue), GetDecimalCount(_maxValue));
                }
                return _maxDecimalCount;
            }
        }

        public bool Accepts(decimal value)
        {
            // Whole numbers are checked only against the limits, with no decimal-place test.
            if (decimal.Truncate(value) - value == decimal.Zero)
            {
                return IsInRange(value);
            }

            int decimalCount = GetDecimalCount(value);
            return decimalCount <= MaxDecimalCount && IsInRange(value);
        }

        private bool IsInRange(decimal value)
        {
            if (value > _maxValue ||
                value < _minValue)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Counts fractional digits by shifting the fraction left one digit at a time. For example,
        /// 2.125 leaves 0.125, then 0.25, then 0.5, then 0, which gives 3.
        /// </summary>
        private static int GetDecimalCount(decimal value)
        {
            decimal remainder = value - decimal.Truncate(value);
            if (remainder == decimal.Zero)
            {
                return 0;
            }

            int decimalCount = 0;

            while (remainder != decimal.Zero)
            {
                remainder *= 10;
                remainder -= decimal.Truncate(remainder);
                decimalCount++;
            }

            return decimalCount;
        }

        private decimal _minValue;
        private decimal _maxValue;
        private int _maxDecimalCount = -1;
    }

    private enum RangeSign
    {
        Positive,
        Negative,
        Mixed
    }

    private decimal _minValue;
    private decimal _maxValue;
    private List<Interval> _intervals = new List<Interval>();
    /// <summary>
    /// Holds -1 only until the constructor calls RebuildIntervals.
    /// </summary>
    private int _currentIndex = -1;
    private RangeSign _signState = RangeSign.Mixed;
}
