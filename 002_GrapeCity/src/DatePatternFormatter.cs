/*
 * Turns an alternate-text pattern for a date editor into a formatter and renders it. Parse
 * tokenizes the pattern with the DateTokens grammars, which are built on first use. It then picks
 * one of three modes: literal text, a filler character repeated for each field, or a bracketed
 * fields template, and keeps the chosen text. Format later uses that mode to build the display
 * string from the editor's date fields or display fields. The owner passed to Parse is used only
 * by Fields mode, which hands the text to the owner's date display controller.
 */
using System;
using System.Text;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class DatePatternFormatter
{
    private DateFieldsEditor _owner;

    private DateFieldsEditor Owner { get { return _owner; } }

    /// <summary>
    /// Passes a null owner, so the result suits Literal and Filling modes, whose Format does not
    /// touch Owner.
    /// </summary>
    public static DatePatternFormatter Parse(string text)
    {
        return Parse(text, null);
    }

    /// <summary>
    /// Converts alternate text pattern to a formatter.
    /// </summary>
    /// <param name="text">Alternate text expression to be converted.</param>
    /// <param name="owner">Editor whose date fields are formatted.</param>
    /// <returns>Converted formatter.</returns>
    public static DatePatternFormatter Parse(string text, DateFieldsEditor owner)
    {
        // A null or empty pattern yields no formatter; DateSegment then falls back to its plain
        // display text.
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }

        // The top-level grammar, with backslash as escape, separates literal pieces from
        // brace-delimited filling tokens whose content is parsed further by FieldGrammar.
        PatternTokenizer.TokenList results = DateTokens.Grammar.Parse(text);
        PatternTokenizer.FormatToken fillingResult = null;
        // At most one filling token is allowed, so a pattern with two brace groups throws
        // FormatException.
        for (int i = 0; i < results.Count; i++)
        {
            if (results[i].Kind == DateTokens.FillingKey)
            {
                if (fillingResult == null)
                {
                    fillingResult = results[i];
                }
                else
                {
                    throw new FormatException("Have more filling sting in the pattern.");
                }
            }
        }

        if (fillingResult != null)
        {
            // An empty brace pair gives a Filling formatter with empty text, which Format returns
            // as an empty string.
            if (string.IsNullOrEmpty(fillingResult.Text))
            {

                return new DatePatternFormatter(DateContentMode.Filling, string.Empty, owner);
            }

            // The brace content is parsed again with FieldGrammar, which recognises square-bracket
            // field groups.
            results = DateTokens.FieldGrammar.Parse(fillingResult.Text);

            // Only one bracket group may appear inside the braces; a second throws
            // ArgumentException rather than FormatException.
            bool found = false;
            for (int i = 0; i < results.Count; i++)
            {
                if (results[i].Kind == DateTokens.FieldsKey)
                {
                    if (found)
                    {
                        throw new ArgumentException("Invalid format.");
                    }

                    found = true;
                }
            }

            if (found)
            {
                // When a bracket group exists, only the first token decides the mode. If that
                // token is the group, its text becomes a Fields template; otherwise the first
                // token's text is used as filling text.
                if (results[0].Kind == DateTokens.FieldsKey)
                {
                    return new DatePatternFormatter(DateContentMode.Fields, results[0].Text, owner);
                }
                else
                {
                    return new DatePatternFormatter(DateContentMode.Filling, results[0].Text, owner);
                }
            }

            // With no bracket group, the whole brace content is the filling text, and Format uses
            // its first character as the filler.
            return new DatePatternFormatter(DateContentMode.Filling, fillingResult.Text, owner);
        }

        // With no braces anywhere the pattern is literal, and the first token's text is shown as
        // is.
        return new DatePatternFormatter(DateContentMode.Literal, results[0].Text, owner);
    }

    private DateContentMode _mode = DateContentMode.Literal;

    private DatePatternFormatter(DateContentMode mode, string text, DateFieldsEditor owner)
    {
        _owner = owner;
        _mode = mode;
        // Null text is stored as empty, so Format never sees null.
        _text = text == null ? string.Empty : text;
    }

    private string _text;

    /// <summary>
    /// textElement is used only when obj is an empty DateDisplayFieldCollection, as the source of
    /// fallback fields.
    /// </summary>
    public string Format(DateFieldsEditor textElement, object obj)
    {
        // Literal text, and any empty text, is returned unchanged whatever obj is.
        if (_mode == DateContentMode.Literal || string.IsNullOrEmpty(_text))
        {
            return _text;
        }
        if (_mode == DateContentMode.Fields)
        {
            // Fields mode ignores obj and hands the template to the owner's display controller,
            // which must be a DateDisplayController.
            return (Owner.DisplayController as DateDisplayController).ApplyDateText(_text);
        }
        // Only the first character of the filling text is used; e.g. text "*_" gives filler '*'.
        char filler = _text[0];
        // Raw editing fields are tried first, then display fields; any other obj, including null,
        // yields an empty string.
        DateFieldCollection dateFields = obj as DateFieldCollection;
        if (dateFields != null)
        {
            return FormatFields(dateFields, filler);
        }
        DateDisplayFieldCollection dateDisplayFields = obj as DateDisplayFieldCollection;
        if (dateDisplayFields != null)
        {
            // An empty display collection falls back to the editor's own fields, cast to
            // DateFieldCollection.
            if (dateDisplayFields.Count > 0)
            {
                return FormatDisplayFields(dateDisplayFields, filler);
            }
            else
            {
                return FormatFields((DateFieldCollection)textElement.Fields, filler);
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Holder fields become a run of filler as long as their current text, and other fields are
    /// copied as is. E.g. holder "abcd", literal "/", holder "xy" with filler '_' give "____/__".
    /// </summary>
    private string FormatDisplayFields(DateDisplayFieldCollection dateDisplayFields, char filler)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        foreach (DateDisplayField field in dateDisplayFields)
        {
            if (field.IsHolder)
            {
                builder.Append(new string(filler, field.Text.Length));
            }
            else
            {
                builder.Append(field.Text);
            }
        }

        return builder.ToString();
    }

    /// <summary>
    /// Inputable fields become filler repeated max(MinimumLength, CurrentLength) times, so an empty
    /// field still reserves its minimum width; e.g. MinimumLength 2 and CurrentLength 0 give "__".
    /// Non-inputable fields must carry a LiteralSegment, whose text is copied.
    /// </summary>
    private string FormatFields(DateFieldCollection dateFields, char filler)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        foreach (DateField field in dateFields)
        {
            if (field.IsInputable)
            {
                builder.Append(new string(filler, Math.Max(field.Segment.MinimumLength, field.Segment.CurrentLength)));
            }
            else
            {
                builder.Append(((LiteralSegment)field.Segment).LiteralText);
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Holds both grammars as static fields created on first use. Grammar's brace rule embeds
    /// FieldGrammar, so building Grammar also builds FieldGrammar.
    /// </summary>
    internal class DateTokens
    {
        public static PatternTokenizer Grammar
        {
            get
            {
                if (grammar == null)
                {
                    grammar = new PatternTokenizer('\\', PatternTokenizer.DoubleQuotationMarkTokenKey);
                    grammar.Add(new TokenRule(FillingKey, new NestedDelimitedRule('\\', '{', '}', FieldGrammar)));
                }

                return grammar;
            }
        }

        public static PatternTokenizer FieldGrammar
        {
            get
            {
                if (fieldGrammar == null)
                {
                    // Inside a bracket group, single-quoted text with backslash escapes is
                    // literal, and any other content must not contain '{' or '}', or the rule
                    // reports the given message.
                    PatternTokenizer literalTextParser = new PatternTokenizer();
                    literalTextParser.Add(new TokenRule(PatternTokenizer.DoubleQuotationMarkTokenKey, new SimpleDelimitedRule('\\', '\'', '\'', false)));
                    literalTextParser.Add(new TokenRule(PatternTokenizer.NonDoubleQuotationMarkTokenKey, new ProhibitedContentRule(new string[] { "{", "}" }, "Should not contains '{' or '}' between the '[' and ']'.")));

                    fieldGrammar = new PatternTokenizer('\\', PatternTokenizer.DoubleQuotationMarkTokenKey);
                    fieldGrammar.Add(new TokenRule(FieldsKey, new NestedDelimitedRule('\\', '[', ']', literalTextParser)));
                }

                return fieldGrammar;
            }
        }

        /// <summary>
        /// These keys are captured by the token rules when the grammars are built, and Parse
        /// compares each token's Kind against them.
        /// </summary>
        public static object FillingKey = "FillingString";
        public static object FieldsKey = "FillingFields";

        private static PatternTokenizer grammar = null;
        private static PatternTokenizer fieldGrammar = null;
    }

    /// <summary>
    /// Filling pads fields with a filler character, Literal shows the text unchanged, and Fields
    /// passes a template to the display controller.
    /// </summary>
    internal enum DateContentMode
    {
        Filling = 0,
        Literal = 1,
        Fields = 2,
    }
}
