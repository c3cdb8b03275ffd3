/*
 * Date variant of the pattern text editor: it formats with the GcDateTime display fields and no
 * sign, and offers its alternate text only while the owner holds no value.
 */
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class DateTextEditor : FormatTextEditor
{
    public DateTextEditor(DateFieldsEditor editor)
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
            if (ParsedValue != null)
            {
                if (Owner.UiScope is GcDateTime gcDateTime)
                {
                    // When a pattern is parsed but the UI scope is not a GcDateTime, the result is
                    // empty text rather than the base text.
                    return ParsedValue.Format(Owner, SignState.None, gcDateTime.DisplayFields, true);
                }
                return string.Empty;
            }
            return base.DisplayText;
        }
    }

    /// <summary>
    /// A present value always means no activation; otherwise the base rule applies, which needs
    /// non-empty text and no input text.
    /// </summary>
    public override bool NeedsActivation()
    {
        if (Owner.Value.HasValue)
        {
            return false;
        }
        return base.NeedsActivation();
    }
}
