namespace GrapeCity.Windows.Text
{
    /// <summary>
    /// How much of a segment is filled.
    /// </summary>
    public enum SegmentStatus
    {
        Empty,
        Part,
        Full,
    }
}
