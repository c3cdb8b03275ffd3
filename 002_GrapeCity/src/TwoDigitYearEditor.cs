using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System;
using System.ComponentModel;

/// <summary>Provides specialized <see cref="DateTimeEntity" /> functionality used to edit a year.</summary>
internal class TwoDigitYearEditor : IntegerEntityBase
{
    /// <summary>
    /// Snapshot of the digit mode and year bounds, so RestoreState can bring back the state that
    /// the base snapshot does not hold.
    /// </summary>
    private class TwoDigitYearState : Snapshot
    {
        public int MaxYear;

        public int MinYear;

        public YearDigitType DigitType;

        public int TwoDigitYearMax;

        public TwoDigitYearState(TwoDigitYearEditor editor)
            : base(editor)
        {
            MaxYear = editor._maxYear;
            MinYear = editor._minYear;
            DigitType = editor._digitType;
            TwoDigitYearMax = editor._twoDigitYearMax;
        }
    }

    /// <summary>
    /// Type id under which the owner registers this segment; MonthEditor looks this id up first to
    /// find its linked year.
    /// </summary>
    public static int _TypeId = 12;

    private YearDigitType _digitType;

    private int _maxYear = DateTime.MaxValue.Year;

    private int _minYear = DateTime.MinValue.Year;

    private int _twoDigitYearMax = CalendarProvider.YearCalendar.TwoDigitYearMax;
    /// <summary>Constructs the <see cref="TwoDigitYearEditor" /> object.</summary>
    /// <param name="owner">The segment that is used to display the year.</param>
    public TwoDigitYearEditor(DateTimeEditor owner)
        : base(owner)
    {
        // Building this editor resets the owner's calendar type and date range to the full span
        // supported by the year calendar.
        owner.CalendarType = typeof(FiscalCalendarBase);
        owner.MaxValue = CalendarProvider.YearCalendar.MaxSupportedDateTime;
        owner.MinValue = CalendarProvider.YearCalendar.MinSupportedDateTime;
        _maxYear = CalendarProvider.YearCalendar.GetMaxYear(owner.InnerModel.DateValue);
        _minYear = CalendarProvider.YearCalendar.GetMinYear(owner.InnerModel.DateValue);
        ReloadState();
    }

    /// <summary>Releases the unmanaged resources used and optionally releases the managed resources.</summary>
    /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
        // Only two-digit mode narrows the owner range, so on dispose that 100-year window is
        // widened back to the supported span.
        if (disposing && this.Owner != null && _digitType == YearDigitType.TwoDigitYear)
        {
            this.Owner.MaxValue = CalendarProvider.YearCalendar.MaxSupportedDateTime;
            this.Owner.MinValue = CalendarProvider.YearCalendar.MinSupportedDateTime;
        }
        base.Dispose(disposing);
    }

    public override int TypeId => _TypeId;

    /// <summary>Sets or retrieves whether the two-digit year or the four-digit year is used when it is edited.</summary>
    public YearDigitType DigitType
    {
        get
        {
            return _digitType;
        }
        set
        {
            if (value != _digitType)
            {
                BeginUpdate();
                _digitType = value;
                if (_digitType == YearDigitType.FourDigitYear)
                {
                    this.Owner.MaxValue = CalendarProvider.YearCalendar.MaxSupportedDateTime;
                    this.Owner.MinValue = CalendarProvider.YearCalendar.MinSupportedDateTime;
                }
                else
                {
                    // Two-digit mode limits the owner to the 100 years ending at TwoDigitYearMax;
                    // for example 2049 gives 1950-01-01 through the last tick of 2049.
                    this.Owner.MaxValue = TwoDigitYearMax < 9999 ? new DateTime(TwoDigitYearMax + 1, 1, 1).AddTicks(-1L) : DateTime.MaxValue;
                    // Below year 100 the window start would be year 0 or less, so
                    // DateTime.MinValue is used.
                    this.Owner.MinValue = TwoDigitYearMax >= 100 ? new DateTime(TwoDigitYearMax - 99, 1, 1) : DateTime.MinValue;
                }
                RefreshEntity();
            }
        }
    }

    /// <summary>Gets or sets the last year of the 100-year range that two-digit years are mapped to.</summary>
    public int TwoDigitYearMax
    {
        get
        {
            return _twoDigitYearMax;
        }
        set
        {
            // Lower bound 99 keeps TwoDigitYearMax - 99 at year 0 or more; 9999 is the last year a
            // DateTime can hold.
            if (value < 99 || value > 9999)
            {
                throw new ArgumentOutOfRangeException("TwoDigitYearMax", SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", "TwoDigitYearMax", value.ToString(), 99, 9999));
            }
            if (value != _twoDigitYearMax)
            {
                BeginUpdate();
                _twoDigitYearMax = value;
                if (DigitType == YearDigitType.TwoDigitYear)
                {
                    // The range is first widened to the full span and only then narrowed, so the
                    // new window is not clipped against the old one.
                    this.Owner.MaxValue = CalendarProvider.YearCalendar.MaxSupportedDateTime;
                    this.Owner.MinValue = CalendarProvider.YearCalendar.MinSupportedDateTime;
                    this.Owner.MaxValue = TwoDigitYearMax < 9999 ? new DateTime(TwoDigitYearMax + 1, 1, 1).AddTicks(-1L) : DateTime.MaxValue;
                    this.Owner.MinValue = TwoDigitYearMax >= 100 ? new DateTime(TwoDigitYearMax - 99, 1, 1) : DateTime.MinValue;
                }
                RefreshEntity();
            }
        }
    }

    /// <summary>Gets the year field maximum value.</summary>
    public override int MaxDefault
    {
        get
        {
            if (DigitType != YearDigitType.FourDigitYear)
            {
                return 99;
            }
            return 9999;
        }
    }

    /// <summary>Represents the segment that is internally used to show the year.</summary>
    internal override DateModelField Field => this.Owner.InnerModel.YearField;

    /// <summary>The year has no linked segment.</summary>
    internal override DateTimeEntity LinkedEntity => null;
    /// <summary>Returns the year value of the current segment when the value specified in a Gregorian calendar.</summary>
    /// <param name="value">The value to convert. It is an index of the Gregorian calendar.</param>
    /// <returns>The year value of the current segment.</returns>
    internal override int ConvertFromField(int value)
    {
        if (value == DateModelField.UnsetValue)
        {
            return DateTimeEntity.UnsetValue;
        }
        if (value == DateModelField.InvalidValue)
        {
            return Value;
        }
        if (DigitType != YearDigitType.FourDigitYear)
        {
            // Two-digit mode shows only the last two digits; for example 1987 is shown as 87.
            return value % 100;
        }
        return value;
    }

    /// <summary>Returns the year value of the Gregorian calendar specified by the current segment.</summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>The year value of the Gregorian calendar.</returns>
    internal override int ConvertToField(int value)
    {
        if (value == DateTimeEntity.UnsetValue)
        {
            return DateModelField.UnsetValue;
        }
        if (value == DateTimeEntity.InvalidValue)
        {
            return DateModelField.InvalidValue;
        }
        if (DigitType == YearDigitType.TwoDigitYear)
        {
            // A two-digit value is mapped into the window that ends at TwoDigitYearMax; with 2049,
            // 50 gives 1950 and 49 gives 2049.
            return CalendarProvider.YearCalendar.ToFourDigitYear(value, TwoDigitYearMax);
        }
        return value;
    }

    /// <summary>Gets the maximum value the year field can hold.</summary>
    /// <param name="validateMode">The mode for validating the value.</param>
    /// <returns>The maximum value of the year field.</returns>
    public override int GetMaxValueFor(ValidateMode validateMode)
    {
        switch (validateMode)
        {
            case ValidateMode.Contextual:
                if (DigitType == YearDigitType.TwoDigitYear)
                {
                    // The contextual maximum is the last two digits of the max year; for example
                    // 9999 gives 99.
                    return _maxYear % 100;
                }
                return _maxYear;
            case ValidateMode.Absolute:
                if (DigitType == YearDigitType.TwoDigitYear)
                {
                    return Field.AbsoluteMaximum % 100;
                }
                return Field.AbsoluteMaximum;
            case ValidateMode.Default:
                return MaxDefault;
            default:
                throw new InvalidEnumArgumentException("validateMode", (int)validateMode, typeof(ValidateMode));
        }
    }

    /// <summary>Gets the minimum value the year field can hold.</summary>
    /// <param name="validateMode">The mode for validating the value.</param>
    /// <returns>The minimum value of the year field.</returns>
    public override int GetMinValueFor(ValidateMode validateMode)
    {
        switch (validateMode)
        {
            case ValidateMode.Contextual:
                if (DigitType == YearDigitType.TwoDigitYear)
                {
                    return 0;
                }
                return _minYear;
            case ValidateMode.Absolute:
                if (DigitType == YearDigitType.TwoDigitYear)
                {
                    return 0;
                }
                return Field.AbsoluteMinimum;
            case ValidateMode.Default:
                if (DigitType == YearDigitType.TwoDigitYear)
                {
                    return 0;
                }
                return MinDefault;
            default:
                throw new InvalidEnumArgumentException("validateMode", (int)validateMode, typeof(ValidateMode));
        }
    }
    /// <summary>Increases or decreases the year field value.</summary>
    /// <param name="amount">The amount to increase or decrease.</param>
    /// <param name="focusError">True to focus validation error; otherwise false.</param>
    /// <returns>True if the operation is successful; otherwise false.</returns>
    internal override bool AdvanceWrapping(int amount, bool focusError)
    {
        // At the owner's limit, stepping further fails, and the children are reset or cleared only
        // when focusError asks for the error to be shown.
        if (amount > 0 && this.Owner.IsAtMaximum)
        {
            if (focusError)
            {
                this.Owner.ResetChildren(true);
            }
            return false;
        }
        if (amount < 0 && this.Owner.IsAtMinimum)
        {
            if (focusError)
            {
                this.Owner.ClearChildren(true);
            }
            return false;
        }
        // Summed as long, so Value + amount cannot overflow int before the bounds check.
        long num = Value + amount;
        // Going past a bound does not wrap: the step fails and the children are cleared (above the
        // max) or reset (below the min).
        if (num > MaxValue)
        {
            this.Owner.ClearChildren(true);
            return false;
        }
        if (num < MinValue)
        {
            this.Owner.ResetChildren(true);
            return false;
        }
        SetValue((int)num);
        return true;
    }

    public override object SaveState()
    {
        return new TwoDigitYearState(this);
    }

    public override void RestoreState(object snapshot)
    {
        base.RestoreState(snapshot);
        if (snapshot is TwoDigitYearState state)
        {
            _maxYear = state.MaxYear;
            _minYear = state.MinYear;
            _digitType = state.DigitType;
            _twoDigitYearMax = state.TwoDigitYearMax;
        }
    }
}
