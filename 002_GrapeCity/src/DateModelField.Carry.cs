/// <summary>
/// Short names the date editor reads when it walks up the parts a carry passes through.
/// </summary>
abstract partial class DateModelField
{
    /// <summary>
    /// The part takes a carry from the part below it.
    /// </summary>
    internal bool _abs
    {
        get { return AcceptsCarry; }
    }

    /// <summary>
    /// The part hands a carry on to the part above it.
    /// </summary>
    internal bool _abt
    {
        get { return PropagatesCarry; }
    }
}
