using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
/// <summary>Provides specialized <see cref="DateTimeEntity" /> functionality used to edit the second-clock.</summary>
internal class MinuteEditor : DateEntityBase
{
    /// <summary>
    /// Type id under which the owner registers this segment; MillisecondEditor links to it.
    /// Although named for minutes, it edits the second field.
    /// </summary>
    public static int _TypeId = 60;
    /// <summary>Constructs the <see cref="MinuteEditor" /> object.</summary>
    /// <param name="owner">The outer segment.</param>
    public MinuteEditor(DateTimeEditor owner)
        : base(owner)
    {
        ReloadState();
    }

    public override int TypeId => _TypeId;

    /// <summary>Represents the segment that is internally used to show the second.</summary>
    internal override DateModelField Field => this.Owner.InnerModel.SecondField;

    /// <summary>Represents the segment that stores the minute-clock.</summary>
    internal override DateTimeEntity LinkedEntity => this.Owner.GetField(HourEditor._TypeId);

    /// <summary>Returns the second value when the value specified in a Gregorian calendar.</summary>
    /// <param name="value">The value to convert. It is an index of the Gregorian calendar.</param>
    /// <returns>The second value of the current segment.</returns>
    internal override int ConvertFromField(int value)
    {
        // An invalid field keeps the current entity value; other values are passed on unchanged.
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

    /// <summary>Returns the second value that is stored for the second segment.</summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>The stored second value.</returns>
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
