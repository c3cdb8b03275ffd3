/*
 * Represents a fixed piece of text in a mask that typing passes over but cannot change. Its
 * lengths always equal the literal's length and it always reports itself full and over, so editing
 * only moves the caret. Insert consumes typed characters that match the literal from the caret
 * onward, and SetText strips the literal from the front of the input. Text is empty while
 * ShowPromptChar is off, and SaveState and RestoreState carry the literal along with the base
 * state.
 */
using System;
using System.Globalization;
using GrapeCity.Windows.Text;

/// <summary>
/// The literal text segment.
/// </summary>
internal class LiteralSegment : AbstractSegment
{
    /// <summary>
    /// Stored literal; subclasses may override LiteralText, so Insert and the lengths read the
    /// property, while SetText and the saved state use this field.
    /// </summary>
    string _literalText = string.Empty;
    public LiteralSegment()
    { }

    public LiteralSegment(string format)
    {
        // The constructor accepts any string, maps null to empty, and skips the line-break check
        // done by the setter.
        _literalText = format == null ? string.Empty : format;
    }


    /// <summary>
    /// Gets a literal text of the segment.
    /// </summary>
    public virtual string LiteralText
    {
        get { return _literalText; }
        set
        {
            // Null, or any character from ExcludedCharacters.LineBreaks, throws ArgumentException.
            if (value == null || value.IndexOfAny(ExcludedCharacters.LineBreaks.ToArray()) != -1)
            {
                throw new ArgumentException(String.Format("The literal text cannot be null or contains new line ({0})", value));
            }
            if (value != _literalText)
            {
                _literalText = value == null ? string.Empty : value;
                // A changed literal resets the caret to the start.
                SetSelection(0, 0);
            }
        }
    }

    public override int MinimumLength
    {
        get
        {
            return LiteralText.Length;
        }
    }

    public override int MaximumLength
    {
        get
        {
            return LiteralText.Length;
        }
    }

    public override int CurrentLength
    {
        get
        {
            return LiteralText.Length;
        }
    }

    public override bool IsOver
    {
        get
        {
            return true;
        }
    }

    public override SegmentStatus Status
    {
        get
        {
            return SegmentStatus.Full;
        }
    }

    public override string Text
    {
        get
        {
            // While prompt characters are hidden, the literal is not displayed, though the lengths
            // still count it.
            if (ShowPromptChar == false) return string.Empty;
            return LiteralText;
        }
    }



    public override OperationResult Insert(ref string text)
    {
        if (text != null && text.Length > 0)
        {
            // Compares only as many characters as remain in the literal after the caret. Example:
            // literal "/", caret 0 and text "/12" compare one character, move the caret to 1 and
            // leave "12"; at the end of the literal the length is 0, so any input succeeds without
            // being consumed.
            int len = LiteralText.Length - SelectionEnd < text.Length ? LiteralText.Length - SelectionEnd : text.Length;
            if (string.Compare(LiteralText, SelectionEnd, text, 0, len, AutoConvert, CultureInfo.InvariantCulture) != 0)
            {
                return OperationResult.Fail;
            }
            SetSelection(SelectionEnd + len, SelectionEnd + len);
            text = text.Substring(len);
        }
        return OperationResult.Success;
    }

    public override OperationResult Replace2(ref string a)
    {
        int start = SelectionStart <= SelectionEnd ? SelectionStart : SelectionEnd;
        SetSelection(start, start);
        return Insert(ref a);
    }

    public override OperationResult Remove()
    {
        // Literal text can't be deleted, so removing only collapses the selection to its lower
        // end.
        int start = SelectionStart <= SelectionEnd ? SelectionStart : SelectionEnd;
        SetSelection(start, start);
        return OperationResult.Success;
    }


    public override void Clear()
    {
        SetSelection(0, 0);
    }

    public override OperationResult SetText(ref string a)
    {
        if (a == null) return OperationResult.Success;
        OperationResult result = OperationResult.Success;
        // Input that starts with the literal has it consumed; input that is itself a prefix of the
        // literal, including an empty string, is consumed entirely; otherwise nothing is consumed
        // and HasInvalid is added to the result.
        if (a.StartsWith(_literalText))
        {
            a = a.Substring(_literalText.Length);
        }
        else if (_literalText.StartsWith(a))
        {
            a = string.Empty;
        }
        else
        {
            result |= OperationResult.HasInvalid;
        }
        return result;
    }

    /// <summary>
    /// Returns a memo that stores the internal state.
    /// </summary>
    /// <returns></returns>
    public override object SaveState()
    {
        return new LiteralState(this);
    }

    /// <summary>
    /// Restores the internal state.
    /// </summary>
    /// <param name="memo"></param>
    public override void RestoreState(object memo)
    {
        base.RestoreState(memo);
        LiteralState save = memo as LiteralState;
        if (save != null)
        {
            _literalText = save.LiteralText;
        }
    }



    /// <summary>
    /// It is the class having snapshot of LiteralSegment.
    /// </summary>
    protected class LiteralState : AbstractSegment.SegmentState
    {
        public string LiteralText;

        public LiteralState(LiteralSegment a)
            : base(a)
        {
            LiteralText = a._literalText;
        }


    }
}
