/*
 * An editable segment that shows and accepts the text for a zero value, optionally with a sign.
 * Setting Text parses it into a filler pattern. DisplayText renders that pattern with the owner's
 * sign and fields, and TryAccept compares input against it.
 */
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class ZeroSignField : EditableSegment
{
    private PatternFillerField _pattern;

    public ZeroSignField(NumberFieldsEditor owner) : base(owner)
    {
    }

    internal new NumberFieldsEditor Owner => base.Owner as NumberFieldsEditor;

    /// <inheritdoc/>
    public override string DisplayText => this._pattern != null ? this._pattern.Format(this.Owner, this.Owner.SignState, this.Owner.HasFieldsCollection() ? this.Owner.Fields : null, false) : base.DisplayText;

    /// <inheritdoc/>
    public sealed override bool NeedsActivation()
    {
        // Activation is wanted only when the segment has text and the owner's value is exactly
        // zero. A missing value counts as no.
        if (string.IsNullOrEmpty(Text))
        {
            return false;
        }
        return this.Owner.Value.HasValue ? this.Owner.Value.Value == decimal.Zero : false;
    }
    /// <inheritdoc/>
    public sealed override bool TryAccept(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return false;
        }

        // Without a pattern, only the current display text is accepted. It sets the value to zero
        // and leaves the sign as it is.
        if (this._pattern == null)
        {
            if (value == DisplayText)
            {
                this.Owner.NumberSegments.SetValue(0, false);
                return true;
            }
        }
        else
        {
            // The positive rendering is tried first unless the owner allows only negative values.
            // The negative rendering is tried next unless only positive values are allowed. If
            // both render the same, positive wins.
            if (this.Owner.ValueSign != ValueSignControl.Negative
                && value == this._pattern.Format(this.Owner, SignState.Positive, this.Owner.Fields, false))
            {
                this.Owner.NumberSegments.SetValue(0, false);
                this.Owner.NumberSegments.SetSign(SignState.Positive);
                return true;
            }
            if (this.Owner.ValueSign != ValueSignControl.Positive
                && value == this._pattern.Format(this.Owner, SignState.Negative, this.Owner.Fields, false))
            {
                this.Owner.NumberSegments.SetValue(0, false);
                this.Owner.NumberSegments.SetSign(SignState.Negative);
                return true;
            }
        }
        return false;
    }
    /// <inheritdoc/>
    protected override void OnTextSet(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            this._pattern = null;
        }
        else
        {
            this._pattern = PatternFillerField.Parse2(text);
        }
        base.OnTextSet(text);
    }

}
