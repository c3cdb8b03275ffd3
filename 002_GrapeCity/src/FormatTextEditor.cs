/*
 * Text segment whose text is a format pattern. Setting the text parses it into a PatternFormatter
 * through the virtual ParseValue, and DisplayText then formats the owner with the owner's fields.
 * Without a parsed pattern, it falls back to the base display text.
 */
using GrapeCity.Windows.Views;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class FormatTextEditor : ManagedTextEditor
{
    private PatternFormatter? _formatter;

    public FormatTextEditor(FieldsEditor editor)
        : base(editor)
    {
    }

    public override string DisplayText
    {
        get
        {
            if (ParsedValue != null)
            {
                return ParsedValue.Format(Owner, SignState.None, Owner.Fields, false);
            }
            return base.DisplayText;
        }
    }

    protected PatternFormatter? ParsedValue => _formatter;

    /// <summary>
    /// Active only while the pattern text is non-empty and the owner has no input text.
    /// </summary>
    public override bool NeedsActivation()
    {
        if (string.IsNullOrEmpty(Text))
        {
            return false;
        }
        return !Owner.HasInputText;
    }

    protected override void RefreshAlternateText(string value)
    {
        // An empty or null pattern drops the formatter so DisplayText uses the base text. The
        // formatter is replaced before the base call reselects the active segment.
        if (string.IsNullOrEmpty(value))
        {
            _formatter = null;
        }
        else
        {
            _formatter = ParseValue(value);
        }
        base.RefreshAlternateText(value);
    }

    protected virtual PatternFormatter? ParseValue(string formatSolution)
    {
        return PatternFormatter.Parse(formatSolution);
    }
}
