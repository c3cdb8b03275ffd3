using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System;

/// <summary>Provides specialized <see cref="DateTimeEntity" /> functionality used to edit a year that is counted within an era.</summary>
internal class YearEditor : IntegerEntityBase
{
    /// <summary>
    /// Type id under which the owner registers and looks up this segment; other editors find the
    /// year segment through GetField with this number.
    /// </summary>
    public static int _TypeId = 11;

    public static int MinBound = 0;

    /// <summary>
    /// Largest year that fits in the era year digit count; for example three digits gives 10^3 - 1
    /// = 999.
    /// </summary>
    public static int MaxBound = (int)(Math.Pow(10.0, CalendarProvider.YearDigits) - 1.0);
    /// <summary>Constructs the <see cref="YearEditor" /> object.</summary>
    /// <param name="owner">The segment that is used to display the year.</param>
    public YearEditor(DateTimeEditor owner)
        : base(owner)
    {
        // Reading Era creates a hidden era segment when the owner has none, so a year can always
        // be mapped to a Gregorian year.
        if (Era != null)
        {
            // With a hidden era the year field takes carries but does not pass them on; Dispose
            // reverses these flags when a visible era stays.
            if (Era.IsHidden && Field != null)
            {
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
            // The hidden era was created by this editor, so it is disposed here; a visible era
            // stays and the year field gets back its default carry flags.
            DateTimeEntity entity = this.Owner.GetField(EraEntity._TypeId);
            if (entity != null)
            {
                if (entity.IsHidden)
                {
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
    /// <summary>Represents the segment that is internally used to show the year.</summary>
    internal override DateModelField Field => this.Owner.InnerModel.YearField;
    /// <summary>Represents the segment that stores the era.</summary>
    internal override DateTimeEntity LinkedEntity => this.Owner.GetField(EraEntity._TypeId);
    /// <summary>Returns the era segment of the owner, creating a hidden one when the owner has none.</summary>
    private EraEntity Era
    {
        get
        {
            // Each call without a registered era builds a new hidden EraEntity, so repeated reads
            // do not return the same instance.
            DateTimeEntity entity = this.Owner.GetField(EraEntity._TypeId);
            if (entity == null)
            {
                entity = new EraEntity(this.Owner);
                entity.IsHidden = true;
            }
            return entity as EraEntity;
        }
    }

    /// <summary>Represents the current year in the era calendar.</summary>
    public override int FieldValue => CalendarProvider.EraCalendar.GetYear(this.Owner.DateValue);

    /// <summary>Gets the year field maximum value.</summary>
    public override int MaxDefault => MaxBound;

    /// <summary>Gets the year field minimum value.</summary>
    public override int MinDefault => MinBound;
    /// <summary>Increases or decreases the year field value.</summary>
    /// <param name="amount">The amount to increase or decrease.</param>
    /// <param name="focusError">True to focus validation error; otherwise false.</param>
    /// <returns>True if the operation is successful; otherwise false.</returns>
    internal override bool AdvanceField(int amount, bool focusError)
    {
        // With no visible era the year wraps on its own, because there is no era segment to take
        // the carry.
        if (Era.IsHidden)
        {
            return AdvanceWrapping(amount, focusError);
        }
        return base.AdvanceField(amount, focusError);
    }

    /// <summary>Sets the year within the era.</summary>
    /// <param name="value">The year to set.</param>
    /// <param name="focusError">True to focus validation error; otherwise false.</param>
    public override void SetValueAndNotify(int value, bool focusError)
    {
        // Every path is wrapped in PrepareUpdate and CommitUpdate, including the one where the
        // value is unchanged, so the owner always gets a commit.
        this.Owner.PrepareUpdate();
        if (value != Value)
        {
            // A value outside the range is kept as InvalidValue and not clamped, so the field
            // shows it as an error.
            Value = IsValidValue(value) ? value : DateTimeEntity.InvalidValue;
            // In contextual mode the era recomputes the linked fields, because the same era year
            // can map to another Gregorian year once the era bounds are applied.
            if (this.ValidationMode == ValidateMode.Contextual)
            {
                Era.UpdateEraFields(Era.Value);
            }
            else
            {
                Field.AssignValue(ReadValueForField(), false);
            }
        }
        this.Owner.CommitUpdate(focusError);
    }

    /// <summary>Returns the year within the era for a year of the Gregorian calendar.</summary>
    /// <param name="value">The value to convert. It is an index of the Gregorian calendar.</param>
    /// <returns>The year within the era.</returns>
    internal override int ConvertFromField(int value)
    {
        if (value == DateModelField.UnsetValue)
        {
            return DateTimeEntity.UnsetValue;
        }
        if (value == DateModelField.InvalidValue)
        {
            // An invalid field keeps the current entity value, so the year the user typed is not
            // lost.
            return Value;
        }
        EraEntity era = Era;
        // With no usable era, the Gregorian year cannot be mapped to an era year, so the current
        // value stays.
        if (era.Value == DateTimeEntity.UnsetValue || era.Value == DateTimeEntity.InvalidValue)
        {
            return Value;
        }
        try
        {
            EraInfo eraInfo = CalendarProvider.EraCalendar.GetEraInfo(era.Value);
            if (eraInfo != null)
            {
                // Era years start at 1; for example, Gregorian 2020 in an era that starts in 2019
                // gives 2020 - 2019 + 1 = 2.
                return value - eraInfo.StartDate.Year + 1;
            }
            return DateTimeEntity.UnsetValue;
        }
        catch (ArgumentOutOfRangeException)
        {
            return DateTimeEntity.UnsetValue;
        }
    }

    /// <summary>Returns the year value of the Gregorian calendar for a year within the era.</summary>
    /// <param name="value">The value to convert. It is a year within the era.</param>
    /// <returns>The year value of the Gregorian calendar.</returns>
    internal override int ConvertToField(int value)
    {
        EraEntity era = Era;
        // Only when both the era and the year are unset is the field unset; if just one of them is
        // missing, the field is invalid.
        if (era.Value == DateTimeEntity.UnsetValue && value == DateTimeEntity.UnsetValue)
        {
            return DateModelField.UnsetValue;
        }
        if (era.Value == DateTimeEntity.InvalidValue || era.Value == DateTimeEntity.UnsetValue || value == DateTimeEntity.InvalidValue || value == DateTimeEntity.UnsetValue)
        {
            return DateModelField.InvalidValue;
        }
        try
        {
            // Values out of range for the era raise ArgumentOutOfRangeException, which is turned
            // into InvalidValue and not passed on.
            return CalendarProvider.EraCalendar.ToGregorianYear(value, era.Value, false);
        }
        catch (ArgumentOutOfRangeException)
        {
            return DateModelField.InvalidValue;
        }
    }

    /// <summary>Gets the maximum value the year field can hold within the era.</summary>
    /// <param name="validateMode">The mode for validating the value.</param>
    /// <returns>The maximum value of the year field within the era.</returns>
    public override int GetMaxValueFor(ValidateMode validateMode)
    {
        switch (validateMode)
        {
            // The contextual bound depends on the chosen era; with no usable era, or an era the
            // calendar rejects, it falls back to MaxDefault.
            case ValidateMode.Contextual:
                try
                {
                    EraEntity era = Era;
                    if (era.Value == DateTimeEntity.UnsetValue || era.Value == DateTimeEntity.InvalidValue)
                    {
                        return MaxDefault;
                    }
                    return CalendarProvider.EraCalendar.GetMaxYearInEra(era.Value);
                }
                catch (ArgumentOutOfRangeException)
                {
                    return MaxDefault;
                }
            case ValidateMode.Absolute:
            case ValidateMode.Default:
                return MaxDefault;
            default:
                return MaxDefault;
        }
    }

    /// <summary>Gets the minimum value the year field can hold within the era.</summary>
    /// <param name="validateMode">The mode for validating the value.</param>
    /// <returns>The minimum value of the year field within the era.</returns>
    public override int GetMinValueFor(ValidateMode validateMode)
    {
        switch (validateMode)
        {
            // The contextual minimum falls back to the field's absolute minimum, not MinDefault,
            // when the era cannot be resolved.
            case ValidateMode.Contextual:
                try
                {
                    EraEntity era = Era;
                    if (era.Value == DateTimeEntity.UnsetValue || era.Value == DateTimeEntity.InvalidValue)
                    {
                        return Field.AbsoluteMinimum;
                    }
                    return CalendarProvider.EraCalendar.GetMinYearInEra(era.Value);
                }
                catch (ArgumentOutOfRangeException)
                {
                    return Field.AbsoluteMinimum;
                }
            case ValidateMode.Default:
                return MinDefault;
            case ValidateMode.Absolute:
                return Field.AbsoluteMinimum;
            default:
                return MinDefault;
        }
    }
}
