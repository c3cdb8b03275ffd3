/// <summary>
/// Segment holding a number that can be stepped.
/// </summary>
internal interface IDigitSegment
{
}
