/// <summary>
/// Whether the decimal point is on show.
/// </summary>
internal sealed partial class DecimalSeparatorSegment
{
    public bool IsShown
    {
        get { return DecimalPointShown; }
    }
}
