using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System;
using System.ComponentModel;

/// <summary>Provides specialized <see cref="DateTimeEntity" /> functionality used to edit a day.</summary>
internal class DayEditor : IntegerEntityBase
{
    /// <summary>
    /// Type id under which the owner registers the day segment; both hour editors link to it.
    /// </summary>
    public static int _TypeId = 30;
    /// <summary>Constructs the <see cref="DayEditor" /> object.</summary>
    /// <param name="owner">The segment that is used to display the day.</param>
    public DayEditor(DateTimeEditor owner)
        : base(owner)
    {
        ReloadState();
    }

    public override int TypeId => _TypeId;

    /// <summary>Represents the segment that is internally used to show the day.</summary>
    internal override DateModelField Field => this.Owner.InnerModel.DayField;

    /// <summary>Represents the segment that stores the month.</summary>
    internal override DateTimeEntity LinkedEntity => this.Owner.GetField(MonthEditor._TypeId);

    /// <summary>Gets the maximum value the day field can hold.</summary>
    /// <param name="validateMode">The mode for validating the value.</param>
    /// <returns>The maximum value of the day field.</returns>
    public override int GetMaxValueFor(ValidateMode validateMode)
    {
        switch (validateMode)
        {
            case ValidateMode.Contextual:
                // For the Japanese calendar, in the year and month where the owner range ends, the
                // day is capped at that end date's day.
                if (this.Owner.CalendarType == typeof(JapaneseCalendar))
                {
                    if (this.Owner.MaxValue.Year == this.Owner.InnerModel.YearField.Value && this.Owner.MaxValue.Month == this.Owner.InnerModel.MonthField.Value)
                    {
                        return this.Owner.MaxValue.Day;
                    }
                }
                return this.Field.MaxValue;
            case ValidateMode.Absolute:
                // Absolute mode uses DateTime.MaxValue.Day, which is 31.
                return DateTime.MaxValue.Day;
            case ValidateMode.Default:
                return MaxDefault;
            default:
                throw new InvalidEnumArgumentException("validateMode", (int)validateMode, typeof(ValidateMode));
        }
    }
    /// <summary>Gets the minimum value the day field can hold.</summary>
    /// <param name="validateMode">The mode for validating the value.</param>
    /// <returns>The minimum value of the day field.</returns>
    public override int GetMinValueFor(ValidateMode validateMode)
    {
        switch (validateMode)
        {
            case ValidateMode.Contextual:
                // For the Japanese calendar, in the year and month where the owner range starts,
                // the day starts at that start date's day.
                if (this.Owner.CalendarType == typeof(JapaneseCalendar))
                {
                    if (this.Owner.MinValue.Year == this.Owner.InnerModel.YearField.Value && this.Owner.MinValue.Month == this.Owner.InnerModel.MonthField.Value)
                    {
                        return this.Owner.MinValue.Day;
                    }
                }
                return this.Field.MinValue;
            case ValidateMode.Absolute:
                return DateTime.MinValue.Day;
            case ValidateMode.Default:
                return MinDefault;
            default:
                throw new InvalidEnumArgumentException("validateMode", (int)validateMode, typeof(ValidateMode));
        }
    }

    /// <summary>Returns the day value of the current segment when the value specified in a Gregorian calendar.</summary>
    /// <param name="value">The value to convert. It is an index of the Gregorian calendar.</param>
    /// <returns>The day value of the current segment.</returns>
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
        return value;
    }

    /// <summary>Returns the day value of the Gregorian calendar specified by the current segment.</summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>The day value of the Gregorian calendar.</returns>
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
        return value;
    }
    /// <summary>Keeps the field value within its range when the field state changes.</summary>
    /// <param name="sender">The event source.</param>
    /// <param name="e">The event arguments.</param>
    protected override void OnFieldStateChanged(object sender, EventArgs e)
    {
        int num = this.Field.Value;
        if (num == DateModelField.InvalidValue)
        {
            // An invalid field value is rebuilt from the entity so it can still be clamped.
            num = ReadValueForField();
        }
        // Only contextual mode clamps, for example the day 31 goes down to 30 once the field max
        // is 30.
        if (this.ValidationMode == ValidateMode.Contextual && num != DateModelField.UnsetValue && num != DateModelField.InvalidValue)
        {
            if (num > this.Field.MaxValue)
            {
                num = this.Field.MaxValue;
            }
            else if (num < this.Field.MinValue)
            {
                num = this.Field.MinValue;
            }
        }
        // The value is written back only when it changed, so writing it does not raise another
        // state change for no reason.
        if (num != this.Field.Value)
        {
            this.Field.AssignValue(num, false);
        }
    }
}
