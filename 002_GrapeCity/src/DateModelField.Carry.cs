/// <summary>
/// Read-only carry flags the date editor reads when it walks up the parts a carry passes through.
/// </summary>
abstract partial class DateModelField
{
    /// <summary>
    /// The part takes a carry from the part below it.
    /// </summary>
    internal bool TakesCarry
    {
        get { return AcceptsCarry; }
    }

    /// <summary>
    /// The part hands a carry on to the part above it.
    /// </summary>
    internal bool PassesCarry
    {
        get { return PropagatesCarry; }
    }
}
