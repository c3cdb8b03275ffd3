using GrapeCity.Windows.Text;

/// <summary>
/// The segment document is the holder of the editor's alternate text (the watermark shown while
/// nothing is typed); a change of that text redraws the document.
/// </summary>
internal partial class FieldEditHost : IAlternateTextHolder
{
    private EditorSegment _alternateText;

    public EditorSegment AlternateText
    {
        get { return _alternateText; }
    }

    public bool HasAlternateText
    {
        get { return _alternateText != null; }
    }

    /// <summary>
    /// The alternate text shows in place of the segments while one is set: the manager sets
    /// one only while no segment holds typed text.
    /// </summary>
    public bool ShowsAlternateText
    {
        get { return HasAlternateText; }
    }

    public bool IsAlternateTextShown
    {
        get { return ShowsAlternateText; }
    }

    public void SetAlternateText(EditorSegment alternateText)
    {
        if (alternateText == null)
        {
            throw new System.ArgumentNullException("alternateText");
        }
        if (_alternateText != alternateText)
        {
            _alternateText = alternateText;
            UpdateAlternateView();
        }
    }

    public void ClearAlternateText()
    {
        if (_alternateText != null)
        {
            _alternateText = null;
            UpdateAlternateView();
        }
    }

    internal void UpdateAlternateView()
    {
        UpdateDisplayedText();
    }

    /// <summary>
    /// Puts the segments' text together again and reports it.
    /// </summary>
    internal void RefreshText()
    {
        UpdateDisplayedText();
    }

    /// <summary>
    /// After segment settings change the caret goes back to its default place.
    /// </summary>
    internal void ClearSegmentsActionFlags()
    {
        MoveToDefaultSelection();
    }

    internal SegmentCollection SegmentList
    {
        get { return _segments; }
    }

    /// <summary>
    /// Empty when no editable segment holds text, Full when all of them are full, else Part.
    /// </summary>
    public SegmentStatus Status
    {
        get
        {
            bool any = false;
            bool allEmpty = true;
            bool allFull = true;
            foreach (ISegment segment in _segments)
            {
                if (!FocusableSegmentCondition.Matches(segment))
                {
                    continue;
                }
                any = true;
                SegmentStatus status = segment.Status;
                if (status != SegmentStatus.Empty)
                {
                    allEmpty = false;
                }
                if (status != SegmentStatus.Full)
                {
                    allFull = false;
                }
            }
            if (!any || allEmpty)
            {
                return SegmentStatus.Empty;
            }
            return allFull ? SegmentStatus.Full : SegmentStatus.Part;
        }
    }
}

internal static class SegmentCollectionExtensions
{
    /// <summary>
    /// The first segment of the given type, or null.
    /// </summary>
    public static T GetSegmentOfType<T>(this SegmentCollection segments) where T : class, ISegment
    {
        foreach (ISegment segment in segments)
        {
            T result = segment as T;
            if (result != null)
            {
                return result;
            }
        }
        return null;
    }
}
