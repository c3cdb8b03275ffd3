/*
 * Builds and applies the general alternate-text formatter used by FormattedSegment. Parse
 * tokenizes a pattern and chooses literal mode, or filling mode when one brace-delimited filling
 * string is present. Format then either returns the literal text, or replaces each inputable field
 * with a run of the filler character while copying literal and sign segments. Unlike the date
 * formatter it has no owner and no bracket fields mode, and it renders sign segments from a
 * SignState.
 */
using System;
using System.Text;
using GrapeCity.Windows.Views;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class PatternFormatter
{
    public static PatternFormatter Parse(string text)
    {
        // Null or empty gives null, which FormattedSegment treats as having no formatter.
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }

        PatternTokenizer.TokenList results = PatternTokens.Grammar.Parse(text);
        PatternTokenizer.FormatToken fillingResult = null;
        // A second filling token throws FormatException; the single brace content is used whole as
        // filling text.
        for (int i = 0; i < results.Count; i++)
        {
            if (results[i].Kind == PatternTokens.FillingKey)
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
            return new PatternFormatter(ContentMode.Filling, fillingResult.Text);
        }

        // Without braces, the first token's text is the literal output.
        return new PatternFormatter(ContentMode.Literal, results[0].Text);
    }

    private ContentMode _mode = ContentMode.Literal;

    /// <summary>
    /// Protected so subclasses can create formatters with a chosen mode and text; null text becomes
    /// empty.
    /// </summary>
    protected PatternFormatter(ContentMode mode, string text)
    {
        _mode = mode;
        _text = text == null ? string.Empty : text;
    }

    protected ContentMode Mode { get { return _mode; } }

    private string _text;
    protected string Content { get { return _text; } }

    /// <summary>
    /// useFields picks the source: true expects DisplayField items in obj, false pads obj as
    /// editing fields. textElement supplies fallback fields only when useFields is true and obj is
    /// an empty FieldCollection.
    /// </summary>
    public virtual string Format(FieldsEditor textElement, SignState signState, object obj, bool useFields)
    {
        if (_mode == ContentMode.Literal || string.IsNullOrEmpty(_text))
        {
            return _text;
        }
        // Only the first character of the filling text is used as filler.
        char filler = _text[0];
        FieldCollection fields = obj as FieldCollection;
        // With useFields set and obj not a FieldCollection, the result falls through to an empty
        // string.
        if (useFields)
        {
            if (fields != null)
            {
                if (fields.Count > 0)
                {
                    return FormatDisplayFields(fields, signState, filler);
                }
                else
                {
                    return FormatFields(textElement.Fields, signState, filler);
                }
            }
        }
        else
        {
            // A null or non-FieldCollection obj reaches FormatFields as null and gives an empty
            // string.
            return FormatFields(fields, signState, filler);
        }
        return string.Empty;
    }

    /// <summary>
    /// Fields showing a value become filler as long as their text, and others such as separators
    /// are copied. E.g. value fields "12" and "345" around "-" with filler '#' give "##-###".
    /// </summary>
    private string FormatDisplayFields(FieldCollection fields, SignState signState, char filler)
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        foreach (GrapeCity.Wpf.SpreadSheet.CellType.Editors.DisplayField field in fields)
        {
            if (field.ShowsValue)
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

    private string FormatFields(FieldCollection fields, SignState signState, char filler)
    {
        StringBuilder builder = new StringBuilder();
        if (fields != null)
        {
            foreach (GrapeCity.Wpf.SpreadSheet.CellType.Editors.Field field in fields)
            {
                if (field.IsInputable)
                {
                    // Width is max(MinimumLength, CurrentLength), so an empty field with
                    // MinimumLength 3 still yields three fillers. The segment must be an
                    // AbstractSegment.
                    builder.Append(new string(filler, Math.Max(((GrapeCity.Windows.Text.AbstractSegment)field.Segment).MinimumLength, field.Segment.CurrentLength)));
                }
                else
                {
                    // A sign segment writes the positive or negative pattern for the given state,
                    // and nothing for any other state; continue skips the literal cast below.
                    SignSegment signSegment = field.Segment as SignSegment;
                    if (signSegment != null)
                    {
                        switch (signState)
                        {
                            case SignState.Positive:
                                builder.Append(signSegment.PositivePattern);
                                break;
                            case SignState.Negative:
                                builder.Append(signSegment.NegativePattern);
                                break;
                        }
                        continue;
                    }
                    // Any other non-inputable field must carry a LiteralSegment.
                    builder.Append(((LiteralSegment)field.Segment).LiteralText);
                }
            }
        }
        return builder.ToString();
    }

    internal class PatternTokens
    {
        private static PatternTokenizer grammar;

        public static PatternTokenizer Grammar
        {
            get
            {
                if (grammar == null)
                {
                    grammar = new PatternTokenizer('\\', PatternTokenizer.DoubleQuotationMarkTokenKey);
                    // Brace content is a single flat token, unlike the nested rule in the date
                    // grammar.
                    grammar.Add(new TokenRule(FillingKey, new SimpleDelimitedRule('\\', '{', '}', false)));
                }

                return grammar;
            }
        }

        public static object FillingKey = "FillingString";
    }

    internal enum ContentMode
    {
        Filling = 0,
        Literal = 1,
    }
}
