/*
 * Segment that supplies alternate text for a number editor whose value is exactly zero. Its text
 * is parsed with PatternFillerField.Parse2, and the result formats the value with the owner's sign
 * state and the GcNumber display fields. It asks for activation only when it has text and the
 * value is present and equal to zero. A null value or any non-zero value leaves selection to other
 * segments.
 */
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class ZeroAwareNumberEditor : ManagedTextEditor
{
    private PatternFillerField? _formatter;

    public ZeroAwareNumberEditor(NumberFieldsEditor editor)
        : base(editor)
    {
    }

    internal new NumberFieldsEditor Owner
    {
        get
        {
            return (base.Owner as NumberFieldsEditor)!;
        }
    }

    public override string DisplayText
    {
        get
        {
            if (_formatter != null)
            {
                if (Owner.UiScope is GcNumber gcNumber)
                {
                    return _formatter.Format(Owner, Owner.SignState, gcNumber.DisplayFields, true);
                }
                return string.Empty;
            }
            return base.DisplayText;
        }
    }

    protected sealed override void RefreshAlternateText(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            _formatter = null;
        }
        else
        {
            _formatter = PatternFillerField.Parse2(value);
        }
        base.RefreshAlternateText(value);
    }

    public sealed override bool NeedsActivation()
    {
        if (string.IsNullOrEmpty(Text))
        {
            return false;
        }
        if (Owner.Value.HasValue)
        {
            // Decimal equality ignores scale, so 0.00m also equals decimal.Zero and activates this
            // segment.
            return Owner.Value.Value == decimal.Zero;
        }
        return false;
    }
}
