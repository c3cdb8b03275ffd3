/// <summary>
/// Picks segments (or other items) out of a collection.
/// </summary>
internal interface ISegmentFilter
{
    bool Matches(object value);
}
