using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

/// <summary>Provides specialized <see cref="DateTimeEntity" /> functionality used to edit the AM-PM segment of a 12-hour clock.</summary>
internal class AmPmEditor : DateEntityBase
{
    /// <summary>
    /// Type id under which the owner registers this segment; Hour12Editor links to it.
    /// </summary>
    public static int _TypeId = 41;
    /// <summary>Constructs the <see cref="AmPmEditor" /> object.</summary>
    /// <param name="owner">The outer segment.</param>
    public AmPmEditor(DateTimeEditor owner)
        : base(owner)
    {
        // Reading Hour12 creates a hidden 12-hour segment when none is registered, so the AM-PM
        // value can always be joined with an hour.
        if (Hour12 != null)
        {
            if (Hour12.IsHidden && Field != null)
            {
                // Over a hidden 12-hour segment, the shared hour field passes carries on and does
                // not take them.
                Field.AcceptsCarry = false;
                Field.PropagatesCarry = true;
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
            DateTimeEntity entity = this.Owner.GetField(Hour12Editor._TypeId);
            if (entity != null)
            {
                if (entity.IsHidden)
                {
                    // A hidden 12-hour segment belongs to this editor, so it is disposed with it;
                    // a visible one keeps the field with flags the other way round.
                    entity.Dispose();
                }
                else if (Field != null)
                {
                    Field.AcceptsCarry = true;
                    Field.PropagatesCarry = false;
                }
            }
        }
    }

    public override int TypeId => _TypeId;

    /// <summary>Represents the segment that is internally used to show the AM-PM segment.</summary>
    internal override DateModelField Field => this.Owner.InnerModel.HourField;

    /// <summary>Represents the segment that stores the day.</summary>
    internal override DateTimeEntity LinkedEntity => this.Owner.GetField(DayEditor._TypeId);

    /// <summary>Returns the 12-hour clock segment of the owner, creating a hidden one when the owner has none.</summary>
    private Hour12Editor Hour12
    {
        get
        {
            // Each call without a registered 12-hour segment builds a new hidden Hour12Editor.
            DateTimeEntity entity = this.Owner.GetField(Hour12Editor._TypeId);
            if (entity == null)
            {
                entity = new Hour12Editor(this.Owner);
                entity.IsHidden = true;
            }
            return entity as Hour12Editor;
        }
    }

    /// <summary>Increases or decreases the value in a segment based on a specified amount.</summary>
    /// <param name="amount">The amount to increase or decrease the value.</param>
    /// <param name="focusError">True to focus validation error; otherwise false.</param>
    /// <returns>True if the operation is successful; otherwise false.</returns>
    internal override bool AdvanceField(int amount, bool focusError)
    {
        // An unset or invalid hour, or a non-contextual mode, falls back to plain wrapping;
        // otherwise the hour field moves by 12 per step.
        if (Field.Value == DateModelField.UnsetValue || Field.Value == DateModelField.InvalidValue || this.ValidationMode != ValidateMode.Contextual)
        {
            AdvanceWrapping(amount, focusError);
        }
        else
        {
            Field.Add(amount * 12, focusError);
        }
        // Returns true on both paths, even when the wrapping step fails.
        return true;
    }

    /// <summary>Returns the AM-PM value when the value is specified in a Gregorian calendar.</summary>
    /// <param name="value">The value to convert. It is an index of the Gregorian calendar.</param>
    /// <returns>The AM-PM value of the current segment.</returns>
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
        // Hours 0-11 give 0 (AM) and 12-23 give 1 (PM).
        return value / 12;
    }

    /// <summary>Returns the hour of a 24-hour clock that is represented by the AM-PM segment and the 12-hour clock.</summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>The hour of the 24-hour clock.</returns>
    internal override int ConvertToField(int value)
    {
        Hour12Editor hour12 = Hour12;
        // Only when both the hour and the AM-PM value are unset is the field unset; if just one of
        // them is missing, the field is invalid.
        if (hour12.Value == DateTimeEntity.UnsetValue && value == DateTimeEntity.UnsetValue)
        {
            return DateModelField.UnsetValue;
        }
        if (hour12.Value == DateTimeEntity.InvalidValue || hour12.Value == DateTimeEntity.UnsetValue || value == DateTimeEntity.InvalidValue || value == DateTimeEntity.UnsetValue)
        {
            return DateModelField.InvalidValue;
        }
        int num = hour12.Value;
        // In Hour0As12 mode the shown 12 stands for hour 0, so 12 PM gives 0 + 12 * 1 = 12 and 12
        // AM gives 0.
        if (hour12.HourMode == Hour12Mode.Hour0As12 && hour12.Value == 12)
        {
            num = 0;
        }
        return num + 12 * value;
    }

    /// <summary>Gets the maximum value the AM-PM field can hold.</summary>
    /// <param name="validateMode">The mode for validating the value.</param>
    /// <returns>The maximum value of the AM-PM field.</returns>
    public override int GetMaxValueFor(ValidateMode validateMode)
    {
        return 1;
    }

    /// <summary>Gets the minimum value the AM-PM field can hold.</summary>
    /// <param name="validateMode">The mode for validating the value.</param>
    /// <returns>The minimum value of the AM-PM field.</returns>
    public override int GetMinValueFor(ValidateMode validateMode)
    {
        return 0;
    }

    /// <summary>Increases or decreases the AM-PM value.</summary>
    /// <param name="amount">The amount to increase or decrease.</param>
    /// <param name="focusError">True to focus validation error; otherwise false.</param>
    public override void Move(int amount, bool focusError)
    {
        // Any step, whatever its size, moves just one position, because there are only two values.
        base.Move((amount > 0) ? 1 : (-1), focusError);
    }
}
