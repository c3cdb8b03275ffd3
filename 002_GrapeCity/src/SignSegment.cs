/*
 * A literal segment whose text is chosen by a sign state: the positive pattern, the negative
 * pattern, or empty for any other state. Because the inherited Insert reads the overridden
 * LiteralText, typing is matched against the pattern for the current sign. The selection getters
 * are clamped to Length, since switching the sign can shorten the text. SetText only checks the
 * input against the current pattern and never changes the sign, and the saved state adds the sign
 * and both patterns.
 */
using System;
using GrapeCity.Windows.Text;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

/// <summary>
/// The sign segment.
/// </summary>
internal class SignSegment : LiteralSegment
{
    SignState _sign;
    string _negativePattern = string.Empty;
    string _positivePattern = string.Empty;

    public SignSegment(string positivePattern, string negativePattern, SignState defaultSign)
    {
        // Both patterns are required here, though the pattern setters later accept null as empty.
        if (positivePattern == null)
        {
            throw new ArgumentNullException("positivePattern");
        }
        if (negativePattern == null)
        {
            throw new ArgumentNullException("negativePattern");
        }

        _positivePattern = positivePattern;
        _negativePattern = negativePattern;
        _sign = defaultSign;
    }

    public override int SelectionStart
    {
        get
        {
            // Clamped so that a caret placed in a longer pattern doesn't lie past the end after
            // the sign changes to a shorter one.
            return Math.Min(base.SelectionStart, Length);
        }
    }

    public override int SelectionEnd
    {
        get
        {
            return Math.Min(base.SelectionEnd, Length);
        }
    }

    public string NegativePattern
    {
        get { return _negativePattern; }
        set { _negativePattern = value == null ? string.Empty : value; }
    }

    public string PositivePattern
    {
        get { return _positivePattern; }
        set { _positivePattern = value == null ? string.Empty : value; }
    }

    public SignState Sign
    {
        get { return _sign; }
        set
        {
            _sign = value;
        }
    }


    /// <summary>
    /// Gets a literal text of the segment.
    /// </summary>
    public override string LiteralText
    {
        get
        {
            // Any state other than Positive or Negative shows no text.
            switch (Sign)
            {
                case SignState.Positive:
                    return PositivePattern;
                case SignState.Negative:
                    return NegativePattern;
            }
            return string.Empty;
        }
        set
        {
            // Maps text back to a sign: empty text gives None even if a pattern is empty, text
            // equal to both patterns gives Positive, and any other text throws. Example: with
            // patterns "" and "-", setting "-" gives Negative and setting "" gives None.
            if (value == null || value.Length <= (0))
            {
                _sign = SignState.None;
            }
            else if (value == PositivePattern)
            {
                _sign = SignState.Positive;
            }
            else if (value == NegativePattern)
            {
                Sign = SignState.Negative;
            }
            else
            {
                throw new ArgumentException("Invalid value");
            }
        }
    }

    public override int MaximumLength
    {
        get
        {
            // Length bounds span both patterns so the mask leaves room for either sign; for
            // example, "" and "-" give a minimum of 0 and a maximum of 1.
            if (PositivePattern.Length <= NegativePattern.Length) return NegativePattern.Length;
            return PositivePattern.Length;
        }
    }

    public override int MinimumLength
    {
        get
        {
            if (PositivePattern.Length >= NegativePattern.Length) return NegativePattern.Length;
            return PositivePattern.Length;
        }
    }
    public override OperationResult SetText(ref string a)
    {
        if (a == null) return OperationResult.Success;
        // Unlike the base SetText, input that doesn't start with the current pattern fails instead
        // of adding HasInvalid, and a prefix of the pattern is not accepted; with no sign the
        // pattern is empty and nothing is consumed.
        if (a.StartsWith(LiteralText))
        {
            a = a.Substring(LiteralText.Length);
            return OperationResult.Success;
        }
        return OperationResult.Fail;
    }

    /// <summary>
    /// Returns a memo that stores the internal state.
    /// </summary>
    /// <returns></returns>
    public override object SaveState()
    {
        return new SignedState(this);
    }

    /// <summary>
    /// Restores the internal state.
    /// </summary>
    /// <param name="memo"></param>
    public override void RestoreState(object memo)
    {
        base.RestoreState(memo);
        SignedState save = memo as SignedState;
        if (save != null)
        {
            // The base restore brings back the inherited literal field, but the displayed text
            // comes from these sign and pattern fields.
            _sign = save.SignState;
            _positivePattern = save.PositivePattern;
            _negativePattern = save.NegativePattern;
        }
    }



    /// <summary>
    /// It is the class having snapshot of SignSegment.
    /// </summary>
    protected class SignedState : LiteralSegment.LiteralState
    {
        public SignState SignState;
        public string PositivePattern;
        public string NegativePattern;
        public SignedState(SignSegment a)
            : base(a)
        {
            SignState = a._sign;
            PositivePattern = a._positivePattern;
            NegativePattern = a._negativePattern;
        }
    }
}
