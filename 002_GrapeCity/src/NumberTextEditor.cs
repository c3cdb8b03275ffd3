/*
 * Number variant of the pattern text editor. It parses its pattern with PatternFillerField.Parse2,
 * formats with the owner's sign state and the GcNumber display fields, and offers alternate text
 * only while the owner holds no value.
 */
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class NumberTextEditor : FormatTextEditor
{
    public NumberTextEditor(NumberFieldsEditor editor)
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
            if (ParsedValue != null)
            {
                if (Owner.UiScope is GcNumber gcNumber)
                {
                    return ParsedValue.Format(Owner, Owner.SignState, gcNumber.DisplayFields, true);
                }
                // When a pattern is parsed but the UI scope is not a GcNumber, the result is empty
                // text.
                return string.Empty;
            }
            return base.DisplayText;
        }
    }

    public override bool NeedsActivation()
    {
        // A present value always means no activation; otherwise the base rule of non-empty text
        // and no input text applies.
        if (Owner.Value.HasValue)
        {
            return false;
        }
        return base.NeedsActivation();
    }

    protected override PatternFormatter? ParseValue(string formatSolution)
    {
        return PatternFillerField.Parse2(formatSolution);
    }
}
