/// <summary>
/// Decides whether a new item may stand for an old one.
/// </summary>
internal interface ISegmentComparer
{
    bool Compare(object oldValue, object newValue);
}
