using GrapeCity.Windows.Text;

/// <summary>
/// Caret positions one character, one segment or the whole text away, over the visible segments.
/// </summary>
internal static class CursorNavigator
{
    private static readonly ISegmentFilter VisibleCondition = new VisibleFilter();

    /// <summary>
    /// One character after the position; at the end of a segment, one character into the next
    /// visible segment that has text. The position itself when there is nothing after it.
    /// </summary>
    public static CharPosition GetNextPosition(ActionTarget target, CharPosition position)
    {
        SegmentCollection fields = target.Fields;
        if (position.SegmentIndex < 0 || position.SegmentIndex >= fields.Count)
        {
            return position;
        }

        if (position.Offset < fields[position.SegmentIndex].Length)
        {
            return new CharPosition(position.SegmentIndex, position.Offset + 1);
        }

        for (int i = position.SegmentIndex + 1; i < fields.Count; i++)
        {
            if (fields[i].Visible && fields[i].Length > 0)
            {
                return new CharPosition(i, 1);
            }
        }

        return position;
    }

    /// <summary>
    /// One character before the position; at the start of a segment, one character back from the
    /// end of the previous visible segment that has text.
    /// </summary>
    public static CharPosition GetPreviousPosition(ActionTarget target, CharPosition position)
    {
        SegmentCollection fields = target.Fields;
        if (position.SegmentIndex < 0 || position.SegmentIndex >= fields.Count)
        {
            return position;
        }

        if (position.Offset > 0)
        {
            return new CharPosition(position.SegmentIndex, position.Offset - 1);
        }

        for (int i = position.SegmentIndex - 1; i >= 0; i--)
        {
            if (fields[i].Visible && fields[i].Length > 0)
            {
                return new CharPosition(i, fields[i].Length - 1);
            }
        }

        return position;
    }

    /// <summary>
    /// The start of the segment the position is in, or of the previous matching segment when it
    /// already is at a start.
    /// </summary>
    public static CharPosition GetPreviousSegmentStart(ActionTarget target, CharPosition position)
    {
        if (position.Offset > 0)
        {
            return new CharPosition(position.SegmentIndex, 0);
        }

        int index = target.Fields.FindLastIndexOfSegment<ISegment>(position.SegmentIndex - 1, FieldEditHost.FocusableSegmentCondition);
        return index == -1 ? position : new CharPosition(index, 0);
    }

    /// <summary>
    /// The end of the segment the position is in, or of the next matching segment when it already
    /// is at an end.
    /// </summary>
    public static CharPosition GetNextSegmentEnd(ActionTarget target, CharPosition position)
    {
        SegmentCollection fields = target.Fields;
        if (position.SegmentIndex >= 0 && position.SegmentIndex < fields.Count && position.Offset < fields[position.SegmentIndex].Length)
        {
            return new CharPosition(position.SegmentIndex, fields[position.SegmentIndex].Length);
        }

        int index = fields.FindIndexOfSegment<ISegment>(position.SegmentIndex + 1, FieldEditHost.FocusableSegmentCondition);
        return index == -1 ? position : new CharPosition(index, fields[index].Length);
    }

    /// <summary>
    /// The start of the first visible (or focusable, when editableOnly) segment.
    /// </summary>
    public static CharPosition GetFirstPosition(ActionTarget target, bool visibleOnly, bool editableOnly)
    {
        int index = target.Fields.FindIndexOfSegment<ISegment>(0, GetCondition(visibleOnly, editableOnly));
        return index == -1 ? new CharPosition(0, 0) : new CharPosition(index, 0);
    }

    /// <summary>
    /// The end of the last visible (or focusable, when editableOnly) segment.
    /// </summary>
    public static CharPosition GetLastPosition(ActionTarget target, bool visibleOnly, bool editableOnly)
    {
        SegmentCollection fields = target.Fields;
        int index = fields.FindLastIndexOfSegment<ISegment>(fields.Count - 1, GetCondition(visibleOnly, editableOnly));
        return index == -1 ? new CharPosition(0, 0) : new CharPosition(index, fields[index].Length);
    }

    private static ISegmentFilter GetCondition(bool visibleOnly, bool editableOnly)
    {
        if (editableOnly)
        {
            return FieldEditHost.FocusableSegmentCondition;
        }

        return visibleOnly ? VisibleCondition : null;
    }
}
