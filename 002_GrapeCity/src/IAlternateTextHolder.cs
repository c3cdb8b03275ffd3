/// <summary>
/// Something that can show a placeholder segment in place of its own text: the holder of the
/// alternate text that SegmentAlternateTextManager picks among its segments.
/// </summary>
internal interface IAlternateTextHolder
{
    EditorSegment AlternateText { get; }

    bool HasAlternateText { get; }

    void SetAlternateText(EditorSegment alternateText);

    void ClearAlternateText();

    /// <summary>
    /// Whether the alternate text is the one on show.
    /// </summary>
    bool IsAlternateTextShown => HasAlternateText;
}
