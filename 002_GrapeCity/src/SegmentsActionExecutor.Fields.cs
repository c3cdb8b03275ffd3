/// <summary>
/// What the fields editors ask of the executor beyond running operations: the spin flag and
/// update brackets.
/// </summary>
internal partial class SegmentActionExecutor
{
    private bool _isSpin;

    /// <summary>
    /// Set while an up or down key spins the value, so the operation counts as a spin step
    /// rather than caret movement; the editor clears it afterwards.
    /// </summary>
    public bool IsSpin
    {
        get { return _isSpin; }
        set { _isSpin = value; }
    }

    /// <summary>
    /// Opens an update: changes up to the matching EndUpdate raise their events once.
    /// </summary>
    public GrapeCity.Windows.Text.OperationContext BeginUpdate()
    {
        return BeginChange();
    }

    public GrapeCity.Windows.Text.OperationContext EndUpdate(GrapeCity.Windows.Text.OperationContext context)
    {
        return EndChange(context);
    }
}
