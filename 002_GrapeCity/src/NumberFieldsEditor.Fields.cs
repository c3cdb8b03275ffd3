/// <summary>
/// The names the number fields ask the editor by.
/// </summary>
internal partial class NumberFieldsEditor
{
    /// <summary>
    /// Whether the integer part of the value fits the integer digits.
    /// </summary>
    internal bool CanAcceptValue(decimal value)
    {
        return FitsIntegerDigits(value);
    }

    internal bool _rk(decimal value)
    {
        return FitsIntegerDigits(value);
    }

    internal bool HasFieldsCollection()
    {
        return HasFields;
    }

    /// <summary>
    /// Whether the fields show their placeholders (the committed value while typing).
    /// </summary>
    internal bool IsShowPlaceholder
    {
        get { return FieldsActive; }
    }

    /// <summary>
    /// What draws the fields' text.
    /// </summary>
    internal NumberFieldsEditor TextHost
    {
        get { return this; }
    }

    internal void Invalidate()
    {
        Refresh();
    }

    /// <summary>
    /// The number document holds its own five segments (signs, integer part, separator,
    /// fraction part) at fixed places, which the number fields show; the fields never replace them.
    /// </summary>
    internal override void SyncSegmentsWithFields()
    {
    }
}
