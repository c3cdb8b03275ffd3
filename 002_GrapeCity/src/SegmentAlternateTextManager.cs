/*
 * Chooses which editable segment an editor's alternate-text holder displays. Segments are checked
 * in collection order; the first whose NeedsActivation is true becomes the alternate text, and if
 * none does the alternate text is cleared. The manager subscribes to the owner's
 * SegmentsActionExecutor when constructed, so it re-evaluates after each successful operation that
 * changed or announced text. While the UI scope is active it only clears a segment that no longer
 * needs activation; while inactive it selects again.
 */
using System;
using GrapeCity.Windows.Text;
using GrapeCity.Windows.Views;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class SegmentAlternateTextManager
{
    private FieldsEditor _owner;
    private IAlternateTextHolder _alternateTextHolder;
    private NotifyCollection<EditableSegment> _segments = new NotifyCollection<EditableSegment>();

    public SegmentAlternateTextManager(
        FieldsEditor owner,
        IAlternateTextHolder alternateTextHolder
    )
    {
        if (owner == null) { throw new ArgumentNullException("owner"); }
        if (alternateTextHolder == null) { throw new ArgumentNullException("alternateTextHolder"); }

        _owner = owner;
        _alternateTextHolder = alternateTextHolder;
        _owner.SegmentsActionExecutor.OperationEnded += HandleSegmentsActionResultChanged;
    }
    public FieldsEditor Owner { get { return _owner; } }

    public EditorSegment ActiveSegment { get { return Holder.AlternateText; } }

    public IAlternateTextHolder Holder { get { return _alternateTextHolder; } }

    public NotifyCollection<EditableSegment> Segments { get { return _segments; } }

    public bool TryAccept(string text)
    {
        // Empty input counts as accepted without touching any segment.
        if (string.IsNullOrEmpty(text))
        {
            return true;
        }

        // The first segment that accepts wins, later ones are not tried, and the active segment is
        // then recomputed.
        foreach (var segment in Segments)
        {
            if (segment.TryAccept(text))
            {
                UpdateActiveSegment();
                return true;
            }
        }

        return false;
    }

    public void UpdateActiveSegment()
    {
        // The order of Segments sets priority among segments that need activation.
        foreach (var segment in Segments)
        {
            if (segment.NeedsActivation())
            {
                Holder.SetAlternateText(segment);
                return;
            }
        }

        Holder.ClearAlternateText();
    }

    private void HandleSegmentsActionResultChanged(object sender, OperationEventArgs e)
    {
        // Skips canceled or failed operations, and those that neither flagged text changing nor
        // changed the segments' text from OriginalText.
        if (!e.OperationContext.Canceled
            && (e.OperationContext.OperationResult & OperationResult.Fail) != OperationResult.Fail
            && (e.OperationContext.NotifyTextChanging || e.OperationContext.OriginalText != Owner.Segments.Text))
        {
            if (Owner.UiScope.IsActive)
            {
                // While active, this handler activates no new segment, so alternate text can
                // disappear here but not appear.
                if (Holder.HasAlternateText && !Holder.AlternateText.NeedsActivation())
                {
                    Holder.ClearAlternateText();
                    return;
                }
            }
            else
            {
                UpdateActiveSegment();
            }
        }
    }
}
