/// <summary>
/// A number display segment that formats its text through a filler pattern parsed by
/// PatternFillerField.Parse2. It declines activation while the owning editor holds a value, and
/// defers to the base behavior when there is no value.
/// </summary>
internal class PlainNumberField : FormattedSegment
{
    public PlainNumberField(NumberFieldsEditor owner) : base(owner)
    {
    }

    internal new NumberFieldsEditor Owner => base.Owner as NumberFieldsEditor;

    /// <inheritdoc/>
    public override string DisplayText => this.Formatter != null ? this.Formatter.Format(this.Owner, this.Owner.SignState, this.Owner.Fields, false) : base.DisplayText;

    /// <inheritdoc/>
    public override bool NeedsActivation()
    {
        if (this.Owner.Value.HasValue)
        {
            return false;
        }
        return base.NeedsActivation();
    }

    /// <inheritdoc/>
    protected override PatternFormatter CreateFormatter(string pattern)
    {
        return PatternFillerField.Parse2(pattern);
    }

}
