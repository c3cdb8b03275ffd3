using GrapeCity.Windows.Text;

/// <summary>
/// What an edit command works on: segmented text with a selection given as two CharPositions.
/// </summary>
internal abstract class ActionTarget
{
    public abstract SegmentCollection Fields { get; }

    public abstract string Text { get; }

    public int Length
    {
        get
        {
            return Text.Length;
        }
    }

    public abstract CharPosition SelectionStart { get; }

    public abstract CharPosition SelectionEnd { get; }

    public abstract bool IsReadOnly { get; protected set; }

    public abstract CharPosition DefaultSelection { get; }

    /// <summary>
    /// Sets the selection after bringing both ends into the text.
    /// </summary>
    public abstract void SetSelection(CharPosition start, CharPosition end);

    /// <summary>
    /// Sets the selection as given, and hands it on to the segments.
    /// </summary>
    internal void SetRawSelection(CharPosition start, CharPosition end)
    {
        SetRawSelection(start, end, true);
    }

    /// <summary>
    /// Sets the selection as given; the segments' own selections follow only when
    /// updateSegments is true.
    /// </summary>
    internal abstract void SetRawSelection(CharPosition start, CharPosition end, bool updateSegments);

    public abstract OperationResult Insert(ref string text);

    public abstract OperationResult Remove();

    public abstract OperationResult SetText(ref string text);

    public abstract void Clear();
}
