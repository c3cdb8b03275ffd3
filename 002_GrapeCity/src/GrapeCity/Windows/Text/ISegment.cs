namespace GrapeCity.Windows.Text
{
    /// <summary>
    /// One editable piece of segmented text.
    /// </summary>
    internal interface ISegment
    {
        bool Visible { get; set; }
    }
}
