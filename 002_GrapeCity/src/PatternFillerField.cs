/*
 * Renders a number pattern either as fixed literal text or as a mask that draws every digit place
 * with one filler character. Parse2 picks the mode from the tokenized pattern. Format builds the
 * mask from a non-empty NumberDisplayFieldCollection when one is passed. Otherwise it asks the
 * editor's number segments.
 */
using System;
using System.Text;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class PatternFillerField : PatternFormatter
{
    /// <summary>
    /// Returns null for a null or empty pattern and throws FormatException if more than one filling
    /// token appears. Otherwise it keeps the filling token's text. With no filling token, only the
    /// first token's text is kept, as a literal.
    /// </summary>
    public static PatternFillerField Parse2(string pattern)
    {
        if (string.IsNullOrEmpty(pattern))
        {
            return null;
        }
        PatternTokenizer.TokenList tokens = PatternFormatter.PatternTokens.Grammar.Parse(pattern);
        PatternTokenizer.FormatToken filling = null;
        for (int i = 0; i < tokens.Count; i++)
        {
            if ((tokens[i].Kind == PatternFormatter.PatternTokens.FillingKey))
            {
                if (filling == null)
                {
                    filling = tokens[i];
                }
                else
                {
                    throw new FormatException("Have more filling sting in the pattern.");
                }
            }
        }
        if (filling != null)
        {
            return new PatternFillerField(PatternFormatter.ContentMode.Filling, filling.Text);
        }
        return new PatternFillerField(PatternFormatter.ContentMode.Literal, tokens[0].Text);
    }

    protected PatternFillerField(PatternFormatter.ContentMode mode, string content) : base(mode, content)
    {

    }
    public override string Format(GrapeCity.Windows.Views.FieldsEditor editor, SignState sign, object fields, bool isEditing)
    {
        if (this.Mode == PatternFormatter.ContentMode.Literal || string.IsNullOrEmpty(Content))
        {
            return Content;
        }
        // Only the first character of the filling content is used as the filler.
        char filler = Content[0];
        StringBuilder result = new StringBuilder();


        NumberDisplayFieldCollection collection = fields as NumberDisplayFieldCollection;
        if (collection != null && collection.Count > 0)
        {
            foreach (NumberDisplayField field in collection)
            {
                NumberIntegerPartDisplayField integerPart = field as NumberIntegerPartDisplayField;
                if (integerPart != null)
                {
                    // Integer digits are drawn at their minimum count with the field's group
                    // separators. Decimal digits are drawn at their maximum count, so MaxDigits 2
                    // with filler '*' gives "**".
                    result.Append(SignedNumericEditor.InsertGroupSeparators(new string(filler, integerPart.MinDigits), integerPart.GroupSizeValues, integerPart.GroupSeparator));
                    continue;
                }
                NumberDecimalPartDisplayField decimalPart = field as NumberDecimalPartDisplayField;
                if (decimalPart != null)
                {
                    result.Append(new string(filler, decimalPart.MaxDigits));
                    continue;
                }
                NumberDecimalSeparatorDisplayField separator = field as NumberDecimalSeparatorDisplayField;
                if (separator != null)
                {
                    result.Append(separator.DecimalSeparator);
                    continue;
                }
                // Any other field contributes its own text unchanged.
                result.Append(field.Text);
            }
        }
        else
        {
            // Without a field collection, the editor must be a NumberFieldsEditor, whose segments
            // format the filler for the given sign.
            result.Append(((NumberFieldsEditor)editor).NumberSegments.FormatValue(filler, sign));
        }
        return result.ToString();
    }
}
