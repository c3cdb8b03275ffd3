using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
/// <summary>Provides specialized <see cref="DateTimeEntity" /> functionality used to edit milliseconds.</summary>
internal class MillisecondEditor : DateEntityBase
{
    /// <summary>
    /// Type id under which the owner registers the millisecond segment.
    /// </summary>
    public static int _TypeId = 70;
    /// <summary>Constructs the <see cref="MillisecondEditor" /> object.</summary>
    /// <param name="owner">The outer segment.</param>
    public MillisecondEditor(DateTimeEditor owner)
        : base(owner)
    {
        ReloadState();
    }

    public override int TypeId => _TypeId;

    /// <summary>Represents the segment that is internally used to show milliseconds.</summary>
    internal override DateModelField Field => this.Owner.InnerModel.MillisecondField;

    /// <summary>Represents the segment that stores seconds.</summary>
    internal override DateTimeEntity LinkedEntity => this.Owner.GetField(MinuteEditor._TypeId);

    /// <summary>Gets the maximum value the milliseconds field can hold.</summary>
    public override int MaxDefault => 999;

    /// <summary>Returns the millisecond value when the value specified in a Gregorian calendar.</summary>
    /// <param name="value">The value to convert. It is an index of the Gregorian calendar.</param>
    /// <returns>The millisecond value of the current segment.</returns>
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

    /// <summary>Returns the millisecond value that is stored for the milliseconds segment.</summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>The stored millisecond value.</returns>
    internal override int ConvertToField(int value)
    {
        // Only the unset and invalid markers are mapped; any other value is passed on with no
        // range check.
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
