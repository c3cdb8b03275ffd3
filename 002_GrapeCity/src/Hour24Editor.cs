using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System.ComponentModel;


/// <summary>Provides specialized <see cref="DateTimeEntity" /> functionality used to edit a 24-hour clock.</summary>
internal class Hour24Editor : DateEntityBase
{
    /// <summary>
    /// Snapshot that also holds the 1-24 counting flag, which the base snapshot does not store.
    /// </summary>
    private class Hour24State : Snapshot
    {
        public bool Use24HourClock;

        public Hour24State(Hour24Editor editor)
            : base(editor)
        {
            Use24HourClock = editor._use24HourClock;
        }
    }

    /// <summary>
    /// Type id under which the owner registers this segment; HourEditor looks it up first, before
    /// the 12-hour one.
    /// </summary>
    public static int _TypeId = 40;

    private bool _use24HourClock;
    /// <summary>Constructs the <see cref="Hour24Editor" /> object.</summary>
    /// <param name="owner">The segment that is used to display the 24-hour clock.</param>
    public Hour24Editor(DateTimeEditor owner)
        : base(owner)
    {
        ReloadState();
    }

    public override int TypeId => _TypeId;

    /// <summary>Represents the segment that is internally used to show the 24-hour clock.</summary>
    internal override DateModelField Field => this.Owner.InnerModel.HourField;

    /// <summary>Represents the segment that stores the day.</summary>
    internal override DateTimeEntity LinkedEntity => this.Owner.GetField(DayEditor._TypeId);

    /// <summary>Sets or retrieves whether to count by 1-24 or count by 0-23.</summary>
    public bool Use24HourClock
    {
        get
        {
            return _use24HourClock;
        }
        set
        {
            if (value != _use24HourClock)
            {
                BeginUpdate();
                _use24HourClock = value;
                RefreshEntity();
            }
        }
    }

    public override object SaveState()
    {
        return new Hour24State(this);
    }

    public override void RestoreState(object snapshot)
    {
        base.RestoreState(snapshot);
        if (snapshot is Hour24State state)
        {
            _use24HourClock = state.Use24HourClock;
        }
    }
    /// <summary>Returns the 24-hour clock when the value is specified in a Gregorian calendar.</summary>
    /// <param name="value">The value to convert. It is an index of the Gregorian calendar.</param>
    /// <returns>The value of the 24-hour.</returns>
    internal override int ConvertFromField(int value)
    {
        if (value == DateModelField.InvalidValue)
        {
            return Value;
        }
        if (value == DateModelField.UnsetValue)
        {
            return DateTimeEntity.UnsetValue;
        }
        // When counting 1-24, stored hour 0 is shown as 24.
        if (Use24HourClock && value == 0)
        {
            return 24;
        }
        return value;
    }

    /// <summary>Returns the clock for a 24-hour digital clock that is represented by the 24-hour clock segment.</summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>The clock time for a 24-hour digital clock.</returns>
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
        if (Use24HourClock)
        {
            // When counting 1-24, shown values 1 through 24 are valid and 0 is not; the modulo
            // below stores 24 as 0.
            if (value <= 0 || value > 24)
            {
                return DateModelField.InvalidValue;
            }
        }
        else if (value < 0 || value >= 24)
        {
            return DateModelField.InvalidValue;
        }
        return value % 24;
    }

    /// <summary>Gets the maximum value the 24-hour clock field can hold.</summary>
    /// <param name="validateMode">The mode for validating the value.</param>
    /// <returns>The maximum value of the 24-hour clock field.</returns>
    public override int GetMaxValueFor(ValidateMode validateMode)
    {
        switch (validateMode)
        {
            case ValidateMode.Contextual:
                if (!Use24HourClock)
                {
                    return this.Field.MaxValue;
                }
                // When counting 1-24, the range moves up by one; for example field bounds 0..23
                // become 1..24.
                return this.Field.MaxValue + 1;
            case ValidateMode.Absolute:
                if (!Use24HourClock)
                {
                    return this.Field.AbsoluteMaximum;
                }
                return this.Field.AbsoluteMaximum + 1;
            case ValidateMode.Default:
                return MaxDefault;
            default:
                throw new InvalidEnumArgumentException("validateMode", (int)validateMode, typeof(ValidateMode));
        }
    }
    /// <summary>Gets the minimum value the 24-hour clock field can hold.</summary>
    /// <param name="validateMode">The mode for validating the value.</param>
    /// <returns>The minimum value of the 24-hour field.</returns>
    public override int GetMinValueFor(ValidateMode validateMode)
    {
        switch (validateMode)
        {
            case ValidateMode.Contextual:
                if (!Use24HourClock)
                {
                    return this.Field.MinValue;
                }
                return this.Field.MinValue + 1;
            case ValidateMode.Absolute:
                if (!Use24HourClock)
                {
                    return this.Field.AbsoluteMinimum;
                }
                return this.Field.AbsoluteMinimum + 1;
            case ValidateMode.Default:
                return MinDefault;
            default:
                throw new InvalidEnumArgumentException("validateMode", (int)validateMode, typeof(ValidateMode));
        }
    }
    /// <summary>Sets the field to its largest hour.</summary>
    /// <param name="focusError">True to focus validation error; otherwise false.</param>
    public override void SetToMaximum(bool focusError)
    {
        // When counting 1-24, MaxValue is 24, which stands for hour 0, so the largest hour is
        // MaxValue - 1, that is 23.
        if (this.Use24HourClock && (this.ValidationMode == ValidateMode.Contextual || this.ValidationMode == ValidateMode.Absolute))
        {
            if (this.Scroll != null)
            {
                this.Scroll.MoveTo(this.MaxValue - 1);
                this.SetValueAndNotify(this.Scroll.Value, focusError);
            }
            else
            {
                this.SetValueAndNotify(this.MaxValue - 1, focusError);
            }
        }
        else
        {
            base.SetToMaximum(focusError);
        }
    }
    /// <summary>Sets the field to its smallest hour, which is shown as 24 when counting by 1-24.</summary>
    /// <param name="focusError">True to focus validation error; otherwise false.</param>
    public override void SetToMinimum(bool focusError)
    {
        if (this.Use24HourClock && (this.ValidationMode == ValidateMode.Contextual || this.ValidationMode == ValidateMode.Absolute))
        {
            if (this.Scroll != null)
            {
                // When counting 1-24, the smallest hour is hour 0, shown as 24, so the minimum
                // moves to MaxValue.
                this.Scroll.MoveTo(this.MaxValue);
                this.SetValueAndNotify(this.Scroll.Value, focusError);
            }
            else
            {
                this.SetValueAndNotify(this.MaxValue, focusError);
            }
        }
        else
        {
            base.SetToMinimum(focusError);
        }
    }

    /// <summary>Selects the largest hour.</summary>
    /// <param name="focusError">True to focus validation error; otherwise false.</param>
    public override void SelectMaximum(bool focusError)
    {
        if (this.Use24HourClock && (this.ValidationMode == ValidateMode.Contextual || this.ValidationMode == ValidateMode.Absolute))
        {
            this.SetValueAndNotify(this.MaxValue - 1, focusError);
        }
        else
        {
            base.SelectMaximum(focusError);
        }
    }

    /// <summary>Selects the smallest hour, which is shown as 24 when counting by 1-24.</summary>
    /// <param name="focusError">True to focus validation error; otherwise false.</param>
    public override void SelectMinimum(bool focusError)
    {
        if (this.Use24HourClock && (this.ValidationMode == ValidateMode.Contextual || this.ValidationMode == ValidateMode.Absolute))
        {
            this.SetValueAndNotify(this.MaxValue, focusError);
        }
        else
        {
            base.SelectMinimum(focusError);
        }
    }
}
