using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System;


/// <summary>Provides specialized <see cref="DateTimeEntity" /> functionality used to edit a month.</summary>
internal class MonthEditor : IntegerEntityBase
{
    /// <summary>
    /// Type id under which the owner registers the month segment; DayEditor links to it through
    /// this number.
    /// </summary>
    public static int _TypeId = 20;

    private MonthPattern _pattern = MonthPattern.Number;
    /// <summary>Constructs the <see cref="MonthEditor" /> object.</summary>
    /// <param name="owner">The segment that is used to display the month.</param>
    /// <param name="pattern">The month pattern.</param>
    public MonthEditor(DateTimeEditor owner, MonthPattern pattern)
        : base(owner)
    {
        _pattern = pattern;
        ReloadState();
    }

    /// <summary>Sets or retrieves the month editor pattern.</summary>
    public MonthPattern Pattern
    {
        get
        {
            return _pattern;
        }
        set
        {
            if (_pattern != value)
            {
                BeginUpdate();
                _pattern = value;
                RefreshEntity();
            }
        }
    }

    public override int TypeId => _TypeId;

    /// <summary>Represents the segment that is internally used to show the month.</summary>
    internal override DateModelField Field => this.Owner.InnerModel.MonthField;

    /// <summary>Represents the segment that stores the year.</summary>
    internal override DateTimeEntity LinkedEntity
    {
        get
        {
            // A two-digit year segment takes precedence over an era year segment as the field that
            // takes the month's carry.
            if (this.Owner.GetField(TwoDigitYearEditor._TypeId) != null)
            {
                return this.Owner.GetField(TwoDigitYearEditor._TypeId);
            }
            return this.Owner.GetField(YearEditor._TypeId);
        }
    }
    /// <summary>Returns the month value of the current segment when the value specified in a Gregorian calendar.</summary>
    /// <param name="value">The value to convert. It is an index of the Gregorian calendar.</param>
    /// <returns>The month value of the current segment.</returns>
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

    /// <summary>Returns the month value of the Gregorian calendar specified by the current segment.</summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>The month value of the Gregorian calendar.</returns>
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

    /// <summary>Gets the maximum value the month field can hold.</summary>
    /// <param name="validateMode">The mode for validating the value.</param>
    /// <returns>The maximum value of the month field.</returns>
    public override int GetMaxValueFor(ValidateMode validateMode)
    {
        // For the Japanese calendar, in the last year of the owner range the month is capped at
        // that end date's month.
        if (this.ValidationMode == ValidateMode.Contextual && this.Owner.CalendarType == typeof(JapaneseCalendar) && this.Owner.MaxValue.Year == this.Owner.InnerModel.YearField.Value)
        {
            return this.Owner.MaxValue.Month;
        }
        // Non-numeric patterns use the year field's absolute bounds.
        if (Pattern != MonthPattern.Number)
        {
            return AsYearField.AbsoluteMaximum;
        }
        return base.GetMaxValueFor(validateMode);
    }

    /// <summary>Gets the minimum value the month field can hold.</summary>
    /// <param name="validateMode">The mode for validating the value.</param>
    /// <returns>The minimum value of the month field.</returns>
    public override int GetMinValueFor(ValidateMode validateMode)
    {
        // For the Japanese calendar, in the first year of the owner range the month starts at that
        // start date's month.
        if (this.ValidationMode == ValidateMode.Contextual && this.Owner.CalendarType == typeof(JapaneseCalendar) && this.Owner.MinValue.Year == this.Owner.InnerModel.YearField.Value)
        {
            return this.Owner.MinValue.Month;
        }
        if (Pattern != MonthPattern.Number)
        {
            return AsYearField.AbsoluteMinimum;
        }
        return base.GetMinValueFor(validateMode);
    }
    /// <summary>Keeps the field value within its range when the field state changes.</summary>
    /// <param name="sender">The event source.</param>
    /// <param name="e">The event arguments.</param>
    protected override void OnFieldStateChanged(object sender, System.EventArgs e)
    {
        int num = this.Field.Value;
        if (num == DateModelField.InvalidValue)
        {
            // An invalid field value is rebuilt from the entity so it can still be clamped.
            num = ReadValueForField();
        }
        // Clamping only happens in contextual mode, so in other modes an out-of-range month stays
        // as it is.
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
