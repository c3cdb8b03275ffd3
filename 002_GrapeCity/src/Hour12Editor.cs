using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System.ComponentModel;

/// <summary>Provides specialized <see cref="DateTimeEntity" /> functionality used to edit the clock of a 12-hour system.</summary>
internal class Hour12Editor : DateEntityBase
{
    /// <summary>
    /// Snapshot that also holds the 12-hour mode, which the base snapshot does not store.
    /// </summary>
    private class Hour12State : Snapshot
    {
        public Hour12Mode HourMode = Hour12Mode.Hour0As12;

        public Hour12State(Hour12Editor editor)
            : base(editor)
        {
            HourMode = editor._hourMode;
        }
    }

    /// <summary>
    /// Type id under which the owner registers this segment; AmPmEditor and HourEditor look it up.
    /// </summary>
    public static int _TypeId = 42;

    private Hour12Mode _hourMode = Hour12Mode.Hour0As12;
    /// <summary>Constructs the <see cref="Hour12Editor" /> object.</summary>
    /// <param name="owner">The outer segment.</param>
    public Hour12Editor(DateTimeEditor owner)
        : base(owner)
    {
        // Reading AmPm creates a hidden AM-PM segment when none is registered, so an hour from 0
        // to 11 can still be placed in AM or PM.
        if (AmPm != null)
        {
            if (AmPm.IsHidden && Field != null)
            {
                // Over a hidden AM-PM segment, the hour field takes carries and does not pass them
                // on; this is the opposite of the flags AmPmEditor sets.
                Field.AcceptsCarry = true;
                Field.PropagatesCarry = false;
            }
            ReloadState();
        }
    }

    /// <summary>Releases the unmanaged resources used and optionally releases the managed resources.</summary>
    /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing && this.Owner != null)
        {
            DateTimeEntity entity = this.Owner.GetField(AmPmEditor._TypeId);
            if (entity != null)
            {
                if (entity.IsHidden)
                {
                    // A hidden AM-PM segment belongs to this editor, so it is disposed here; a
                    // visible one keeps the field with the other carry flags.
                    entity.Dispose();
                }
                else if (Field != null)
                {
                    Field.AcceptsCarry = false;
                    Field.PropagatesCarry = true;
                }
            }
        }
    }

    public override int TypeId => _TypeId;

    /// <summary>Represents the segment that is internally used to show the hour.</summary>
    internal override DateModelField Field => this.Owner.InnerModel.HourField;

    /// <summary>Represents the segment that stores the AM-PM value.</summary>
    internal override DateTimeEntity LinkedEntity => this.Owner.GetField(AmPmEditor._TypeId);

    /// <summary>Gets or sets the hour setting mode in a 12-hour clock.</summary>
    public Hour12Mode HourMode
    {
        get
        {
            return _hourMode;
        }
        set
        {
            if (value != _hourMode)
            {
                BeginUpdate();
                _hourMode = value;
                RefreshEntity();
            }
        }
    }

    /// <summary>Returns the AM-PM segment of the owner, creating a hidden one when the owner has none.</summary>
    private AmPmEditor AmPm
    {
        get
        {
            // Each call without a registered AM-PM segment builds a new hidden AmPmEditor.
            DateTimeEntity entity = this.Owner.GetField(AmPmEditor._TypeId);
            if (entity == null)
            {
                entity = new AmPmEditor(this.Owner);
                entity.IsHidden = true;
            }
            return entity as AmPmEditor;
        }
    }

    /// <summary>Increases or decreases the hour field value.</summary>
    /// <param name="amount">The amount to increase or decrease.</param>
    /// <param name="focusError">True to focus validation error; otherwise false.</param>
    /// <returns>True if the operation is successful; otherwise false.</returns>
    internal override bool AdvanceField(int amount, bool focusError)
    {
        // With no visible AM-PM segment the hour wraps on its own, because nothing shown can take
        // the carry across noon.
        if (AmPm.IsHidden)
        {
            return AdvanceWrapping(amount, focusError);
        }
        return base.AdvanceField(amount, focusError);
    }

    /// <summary>Returns the hour value when the value specified in a Gregorian calendar.</summary>
    /// <param name="value">The value to convert. It is an index of the Gregorian calendar.</param>
    /// <returns>The hour value of the current segment.</returns>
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
        // The stored hour is taken mod 12; in Hour0As12 mode a result of 0 is shown as 12, for
        // example field 12 gives 12 PM and field 0 gives 12 AM.
        int num = value % 12;
        if (num == 0 && HourMode == Hour12Mode.Hour0As12)
        {
            return 12;
        }
        return num;
    }

    /// <summary>Returns the hour of a 24-hour clock that is represented by the 12-hour clock segment and the AM-PM segment.</summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>The hour of the 24-hour clock.</returns>
    internal override int ConvertToField(int value)
    {
        AmPmEditor amPm = AmPm;
        // Only when both the hour and the AM-PM value are unset is the field unset; if just one of
        // them is missing, the field is invalid.
        if (amPm.Value == DateTimeEntity.UnsetValue && value == DateTimeEntity.UnsetValue)
        {
            return DateModelField.UnsetValue;
        }
        if (amPm.Value == DateTimeEntity.InvalidValue || amPm.Value == DateTimeEntity.UnsetValue || value == DateTimeEntity.InvalidValue || value == DateTimeEntity.UnsetValue)
        {
            return DateModelField.InvalidValue;
        }
        if (HourMode == Hour12Mode.Hour0As12)
        {
            // Hour0As12 accepts 1 through 12; the other mode accepts 0 through 11.
            if (value <= 0 || value > 12)
            {
                return DateModelField.InvalidValue;
            }
        }
        else if (value < 0 || value >= 12)
        {
            return DateModelField.InvalidValue;
        }
        // 12 becomes 0 through the modulo; for example 12 with PM (1) gives 12, and 3 with PM
        // gives 15.
        return amPm.Value * 12 + value % 12;
    }

    /// <summary>Gets the maximum value in the 12-clock field can hold based on the mode you have set.</summary>
    /// <param name="validateMode">The mode for validating the value.</param>
    /// <returns>The maximum value of the 12-hour clock field.</returns>
    public override int GetMaxValueFor(ValidateMode validateMode)
    {
        switch (validateMode)
        {
            case ValidateMode.Contextual:
                if (HourMode != Hour12Mode.Hour0As12)
                {
                    return this.Field.MaxValue % 12;
                }
                // In Hour0As12 mode the range moves up by one so that 12 can be shown; field max
                // 23 gives 11 + 1 = 12.
                return this.Field.MaxValue % 12 + 1;
            case ValidateMode.Absolute:
                if (HourMode != Hour12Mode.Hour0As12)
                {
                    return this.Field.AbsoluteMaximum % 12;
                }
                return this.Field.AbsoluteMaximum % 12 + 1;
            case ValidateMode.Default:
                return MaxDefault;
            default:
                throw new InvalidEnumArgumentException("validateMode", (int)validateMode, typeof(ValidateMode));
        }
    }

    /// <summary>Gets the minimum value in the 12-clock field can hold based on the mode you have set.</summary>
    /// <param name="validateMode">The mode for validating the value.</param>
    /// <returns>The minimum value of the 12-hour clock field.</returns>
    public override int GetMinValueFor(ValidateMode validateMode)
    {
        switch (validateMode)
        {
            case ValidateMode.Contextual:
                if (HourMode != Hour12Mode.Hour0As12)
                {
                    return this.Field.MinValue;
                }
                // In Hour0As12 mode the minimum moves up by one, because hour 0 is shown as 12 and
                // not as 0.
                return this.Field.MinValue + 1;
            case ValidateMode.Absolute:
                if (HourMode != Hour12Mode.Hour0As12)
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
        // In Hour0As12 mode MaxValue is 12, which stands for hour 0, so the largest hour is
        // MaxValue - 1, that is 11.
        if (HourMode == Hour12Mode.Hour0As12 && (this.ValidationMode == ValidateMode.Contextual || this.ValidationMode == ValidateMode.Absolute))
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

    /// <summary>Sets the field to its smallest hour, which is shown as 12 when hour 0 is shown as 12.</summary>
    /// <param name="focusError">True to focus validation error; otherwise false.</param>
    public override void SetToMinimum(bool focusError)
    {
        if (HourMode == Hour12Mode.Hour0As12 && (this.ValidationMode == ValidateMode.Contextual || this.ValidationMode == ValidateMode.Absolute))
        {
            if (this.Scroll != null)
            {
                // The smallest hour is hour 0, which is shown as 12, so the minimum moves to
                // MaxValue.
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
        if (HourMode == Hour12Mode.Hour0As12 && (this.ValidationMode == ValidateMode.Contextual || this.ValidationMode == ValidateMode.Absolute))
        {
            this.SetValueAndNotify(this.MaxValue - 1, focusError);
        }
        else
        {
            base.SelectMaximum(focusError);
        }
    }

    /// <summary>Selects the smallest hour, which is shown as 12 when hour 0 is shown as 12.</summary>
    /// <param name="focusError">True to focus validation error; otherwise false.</param>
    public override void SelectMinimum(bool focusError)
    {
        if (HourMode == Hour12Mode.Hour0As12 && (this.ValidationMode == ValidateMode.Contextual || this.ValidationMode == ValidateMode.Absolute))
        {
            this.SetValueAndNotify(this.MaxValue, focusError);
        }
        else
        {
            base.SelectMinimum(focusError);
        }
    }

    public override object SaveState()
    {
        return new Hour12State(this);
    }

    public override void RestoreState(object snapshot)
    {
        base.RestoreState(snapshot);
        if (snapshot is Hour12State state)
        {
            _hourMode = state.HourMode;
        }
    }
}
