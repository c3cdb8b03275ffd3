/*
 * Editor segment whose text is a date pattern. Setting the text parses it into a
 * DatePatternFormatter, which then formats the owner with the GcDateTime display fields; with no
 * pattern, it falls back to the base display text. It asks to become the active alternate text
 * only when its text is non-empty and the owner's display controller reports that an era must be
 * shown.
 */
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class DateFormatTextEditor : ManagedTextEditor
{
    private DatePatternFormatter? _formatter;

    public DateFormatTextEditor(DateFieldsEditor editor)
        : base(editor)
    {
    }

    internal new DateFieldsEditor Owner
    {
        get
        {
            return (base.Owner as DateFieldsEditor)!;
        }
    }

    public override string DisplayText
    {
        get
        {
            if (_formatter != null)
            {
                return _formatter.Format(Owner, (Owner.UiScope as GcDateTime)!.DisplayFields);
            }
            return base.DisplayText;
        }
    }

    protected override void RefreshAlternateText(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            _formatter = null;
        }
        else
        {
            _formatter = DatePatternFormatter.Parse(value, Owner);
        }
        base.RefreshAlternateText(value);
    }

    public sealed override bool NeedsActivation()
    {
        if (string.IsNullOrEmpty(Text))
        {
            return false;
        }
        return (Owner.DisplayController as DateDisplayController)!.NeedsEraDisplay;
    }
}
