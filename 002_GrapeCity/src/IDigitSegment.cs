using System;

/// <summary>
/// Segment holding a number, which a date-time field drives: the field sets its range, shows or
/// selects values in it, and hears through ValueCommitted when the user changes it.
/// </summary>
internal interface IDigitSegment
{
    int Value { get; }

    Action<int> ValueCommitted { get; set; }

    void SetRange(int minValue, int maxValue);

    /// <summary>
    /// Shows the value without reporting it back.
    /// </summary>
    void ShowValue(int value);

    /// <summary>
    /// Takes the value as the segment's own, without reporting it back.
    /// </summary>
    void SelectValue(int value);

    /// <summary>
    /// Takes the value clamped into the segment's range.
    /// </summary>
    void MoveTo(int value);
}
