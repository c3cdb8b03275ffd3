/*
 * Filters that accept only visible ISegment values. The editable variant also rejects a
 * ReadOnlyChoiceText marked ReadOnly, and the non-empty variant also rejects literal and decimal
 * separator segments of zero length. Any value that is not an ISegment, including null, does not
 * match.
 */
using GrapeCity.Windows.Text;

internal class VisibleEditableFilter : ISegmentFilter
{
    public VisibleEditableFilter()
    { }

    public bool Matches(object value)
    {
        ISegment segment = value as ISegment;
        if (segment == null)
            return false;

        ReadOnlyChoiceText es = segment as ReadOnlyChoiceText;
        // Segments other than ReadOnlyChoiceText count as editable whenever they are visible.
        if (es == null)
            return segment.Visible;

        return segment.Visible && (! es.ReadOnly);
    }
}

internal class VisibleFilter : ISegmentFilter
{
    public VisibleFilter()
    { }

    public bool Matches(object value)
    {
        ISegment segment = value as ISegment;
        if (segment == null)
            return false;

        return segment.Visible;
    }
}


internal class VisibleNonEmptyFilter : ISegmentFilter
{
    public VisibleNonEmptyFilter()
    { }

    public bool Matches(object value)
    {
        ISegment segment = value as ISegment;
        if (segment == null)
            return false;

        if (segment is LiteralSegment)
        {
            if (((LiteralSegment)segment).Length == 0)
                return false;
        }

        if (segment is DecimalSeparatorSegment)
        {
            if (((DecimalSeparatorSegment)segment).Length == 0)
                return false;
        }

        return segment.Visible;
    }
}
