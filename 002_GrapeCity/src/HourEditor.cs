using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
/// <summary>Provides specialized <see cref="DateTimeEntity" /> functionality used to edit the minute-clock.</summary>
internal class HourEditor : DateEntityBase
{
    /// <summary>
    /// Type id under which the owner registers this segment; MinuteEditor links to it. Although
    /// named for hours, it edits the minute field.
    /// </summary>
    public static int _TypeId = 50;
    /// <summary>Constructs the <see cref="HourEditor" /> object.</summary>
    /// <param name="owner">The outer segment.</param>
    public HourEditor(DateTimeEditor owner)
        : base(owner)
    {
        ReloadState();
    }

    public override int TypeId => _TypeId;

    /// <summary>Represents the segment that is internally used to show the minute.</summary>
    internal override DateModelField Field => this.Owner.InnerModel.MinuteField;

    /// <summary>Represents the segment that stores the 12-hour clock or 24-hour clock.</summary>
    internal override DateTimeEntity LinkedEntity
    {
        get
        {
            // A 24-hour segment takes precedence over a 12-hour one as the field that takes this
            // segment's carry.
            if (this.Owner.GetField(Hour24Editor._TypeId) != null)
            {
                return this.Owner.GetField(Hour24Editor._TypeId);
            }
            return this.Owner.GetField(Hour12Editor._TypeId);
        }
    }

    /// <summary>Returns the minute value when the value specified in a Gregorian calendar.</summary>
    /// <param name="value">The value to convert. It is an index of the Gregorian calendar.</param>
    /// <returns>The minute value of the current segment.</returns>
    internal override int ConvertFromField(int value)
    {
        if (value == DateModelField.InvalidValue)
        {
            return Value;
        }
        // Only the unset and invalid markers are mapped; any other value is passed on with no
        // range check.
        if (value == DateModelField.UnsetValue)
        {
            return DateTimeEntity.UnsetValue;
        }
        return value;
    }

    /// <summary>Returns the minute value that is stored for the minute segment.</summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>The stored minute value.</returns>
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
}
