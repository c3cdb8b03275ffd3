using System;

/// <summary>
/// The <see cref="IDigitSegment"/> side of the integer segment, over its raw value.
/// </summary>
internal partial class IntegerSegment
{
    Action<int> IDigitSegment.ValueCommitted
    {
        get { return ValueChanged; }
        set { ValueChanged = value; }
    }

    void IDigitSegment.ShowValue(int value)
    {
        SetRawValue(value);
    }

    void IDigitSegment.SelectValue(int value)
    {
        SetRawValue(value);
    }

    void IDigitSegment.MoveTo(int value)
    {
        SetRawValue(Math.Min(Math.Max(value, MinValue), MaxValue));
    }
}
