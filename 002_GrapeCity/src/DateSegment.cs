/*
 * Segments for the date fields editor. DateSegment formats its text as a date pattern through
 * DatePatternFormatter and never accepts typed text. DateValueSegment stays inactive once the
 * editor holds a value.
 */
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class DateSegment : EditableSegment
{
    private DatePatternFormatter _formatter;

    public DateSegment(DateFieldsEditor owner) : base(owner) { }

    internal new DateFieldsEditor Owner { get { return base.Owner as DateFieldsEditor; } }

    public override string DisplayText
    {
        get
        {
            // The formatter is rebuilt in OnTextSet on every text change, so DisplayText follows
            // the latest pattern.
            if (_formatter != null)
            {
                return _formatter.Format(Owner, Owner.Fields);
            }
            return base.DisplayText;
        }
    }

    protected override void OnTextSet(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            _formatter = null;
        }
        else
        {
            // Parse can throw; EditableSegment.Text catches that, restores the old text and
            // reports a FormatException.
            _formatter = DatePatternFormatter.Parse(text, Owner);
        }
        base.OnTextSet(text);
    }

    public sealed override bool NeedsActivation()
    {
        if (string.IsNullOrEmpty(Text))
        {
            return false;
        }
        // With non-empty text, activation follows the editor value holder's NeedsEraDisplay flag.
        return Owner.ValueHolder.NeedsEraDisplay;
    }

    public sealed override bool TryAccept(string text)
    {
        return false;
    }
}

internal class DateValueSegment : FormattedSegment
{
    public DateValueSegment(DateFieldsEditor owner) : base(owner) { }

    public override bool NeedsActivation()
    {
        // A date value already present keeps this segment inactive. Otherwise the FormattedSegment
        // rule applies: the text must be non-empty and the editor must have no input text.
        if (((DateFieldsEditor)Owner).Value.HasValue)
        {
            return false;
        }
        return base.NeedsActivation();
    }
}
