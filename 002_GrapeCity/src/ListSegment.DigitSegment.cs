using System;

/// <summary>
/// The <see cref="IDigitSegment"/> side of the list segment, over its item values.
/// </summary>
internal partial class ListSegment
{
    Action<int> IDigitSegment.ValueCommitted
    {
        get { return ValueChanged; }
        set { ValueChanged = value; }
    }

    void IDigitSegment.ShowValue(int value)
    {
        SelectValue(value);
    }

    void IDigitSegment.MoveTo(int value)
    {
        SelectClamped(value);
    }
}
