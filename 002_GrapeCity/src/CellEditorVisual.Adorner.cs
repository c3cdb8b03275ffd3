using System.Windows.Media;

/// <summary>
/// The composition window of the input container is drawn over the field being typed in.
/// </summary>
internal abstract partial class CellEditorVisual
{
    private VisualBrushAdorner compositionAdorner;

    /// <summary>
    /// Shows the visual (the IME composition) over this element; null removes it.
    /// </summary>
    // Short name the date editor redraws a field's visual through.
    internal void _wb()
    {
        Refresh();
    }

    internal void SetAdorner(Visual visual)
    {
        if (visual == null)
        {
            if (this.compositionAdorner != null)
            {
                this.compositionAdorner.SetBrushVisual(null);
            }
            return;
        }
        if (this.compositionAdorner == null)
        {
            this.compositionAdorner = new VisualBrushAdorner(this);
        }
        this.compositionAdorner.SetBrushVisual(visual);
    }
}
