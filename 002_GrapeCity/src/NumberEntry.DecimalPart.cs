/*
 * Holds the decimal point between the integer and fraction parts of a signed numeric editor; its
 * text is either the separator character or empty. Visibility comes from DecimalPointShown, which
 * combines a stored flag with the fraction part's limits and the integer part's value. The
 * fraction part sets that flag as digits are typed or cleared. Input is accepted only when it
 * starts with the separator.
 */
using System;
using System.Threading;
using GrapeCity.Windows.Text;

internal sealed partial class DecimalSeparatorSegment : AbstractSegment
{
    private SignedNumericEditor _owner;
    private bool _showDecimalSeparator;
    /// <summary>
    /// Defaults to the current thread culture at construction.
    /// </summary>
    private char _decimalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];

    public DecimalSeparatorSegment(SignedNumericEditor owner)
    {
        this._owner = owner ?? throw new ArgumentNullException(nameof(owner));
    }

    public SignedNumericEditor Owner
    {
        get
        {
            return this._owner;
        }
    }

    public override int MinimumLength
    {
        get
        {
            return 0;
        }
    }

    public override int MaximumLength
    {
        get
        {
            return 1;
        }
    }

    public override int CurrentLength
    {
        get
        {
            return this.Text.Length;
        }
    }

    public override SegmentStatus Status
    {
        get
        {
            // Full whenever the integer part has a value.
            if (this.Owner.IntegerPart.Value.HasValue)
                return SegmentStatus.Full;
            return SegmentStatus.Empty;
        }
    }

    public override string Text
    {
        get
        {
            if (this.ShowPromptChar)
            {
                if (!this.DecimalPointShown)
                    return string.Empty;
                return this.DecimalSeparator.ToString();
            }
            return this.DecimalPointShown ? this.DecimalSeparator.ToString() : string.Empty;
        }
    }

    public char DecimalSeparator
    {
        get
        {
            return this._decimalSeparator;
        }
        set
        {
            if (value == this._decimalSeparator)
                return;
            // '\0' and any character that fails the owner's check against digits and signs throw.
            // Taking the group separator's character resets the group separator to '\0'.
            if (value == '\0' || !SignedNumericEditor.HasNoCommonChars("0123456789+-", value.ToString()))
                throw new ArgumentException("DecimalSeparator is invalid.");
            this._decimalSeparator = value;
            if (value != this.Owner.IntegerPart.GroupSeparator)
                return;
            this.Owner.IntegerPart.GroupSeparator = '\0';
        }
    }

    public bool DecimalPointShown
    {
        get
        {
            // The point is hidden whenever the fraction part can hold no digits. It is forced on
            // when the integer part has a value and the fraction part requires digits; otherwise
            // the stored flag decides. With fraction MinDigits 2 and integer value 5, it shows
            // even if the flag is false.
            if (this.Owner.FractionPart.MaxDigits <= 0)
                return false;
            if (this.Owner.IntegerPart.Value.HasValue && this.Owner.FractionPart.MinDigits > 0)
                return true;
            return this._showDecimalSeparator;
        }
        set
        {
            // Only the flag is stored; the getter's rules can override it.
            this._showDecimalSeparator = value;
        }
    }

    public override OperationResult Insert(ref string text)
    {
        return this.InsertSeparator(ref text, false);
    }

    public override OperationResult Replace2(ref string text)
    {
        OperationResult operationResult1 = OperationResult.Success;
        // Removal runs only for a non-empty selection, and the insert that follows ignores
        // overtype.
        if (this.SelectionStart != this.SelectionEnd)
            operationResult1 |= this.Remove();
        OperationResult operationResult2 = operationResult1 | this.InsertSeparator(ref text, true);
        return operationResult2;
    }

    public override OperationResult Remove()
    {
        // The point is hidden only while the fraction part shows no text; the caret returns to 0
        // either way.
        if (string.IsNullOrEmpty(this.Owner.FractionPart.Text))
            this.DecimalPointShown = false;
        this.SetSelection(0, 0);
        return OperationResult.Success;
    }

    public override void Clear()
    {
        this.DecimalPointShown = false;
        this.SetSelection(0, 0);
    }

    public override OperationResult SetText(ref string text)
    {
        // Empty input hides the point, input that is exactly the separator shows it and is
        // consumed, and anything else fails.
        if (string.IsNullOrEmpty(text))
        {
            this.DecimalPointShown = false;
            this.SetSelection(0, 0);
            return OperationResult.Success;
        }
        if (text.Length == 1 && text[0] == this.DecimalSeparator)
        {
            this.DecimalPointShown = true;
            text = string.Empty;
            this.SetSelection(0, 0);
            return OperationResult.Success;
        }
        return OperationResult.Fail;
    }

    internal OperationResult InsertSeparator(ref string text, bool overtype)
    {
        if (string.IsNullOrEmpty(text))
            return OperationResult.Success;
        // Only the first character is consumed and the rest is left in text; any other first
        // character fails.
        if (text[0] == this.DecimalSeparator)
        {
            this.DecimalPointShown = true;
            text = text.Substring(1);
            this.SetSelection(0, 0);
            return OperationResult.Success;
        }
        return OperationResult.Fail;
    }

    public override object SaveState()
    {
        return new DecimalSeparatorSegment.DecimalSeparatorSegmentState(this);
    }

    public override void RestoreState(object segment)
    {
        base.RestoreState(segment);
        // Other state types are ignored, and the raw flag is restored rather than the computed
        // visibility.
        if (!(segment is DecimalSeparatorSegment.DecimalSeparatorSegmentState state))
            return;
        this._decimalSeparator = state.DecimalSeparator;
        this._showDecimalSeparator = state.DecimalPointShown;
    }

    private class DecimalSeparatorSegmentState : AbstractSegment.SegmentState
    {
        public char DecimalSeparator;
        public bool DecimalPointShown;

        public DecimalSeparatorSegmentState(DecimalSeparatorSegment target)
          : base(target)
        {
            this.DecimalSeparator = target._decimalSeparator;
            this.DecimalPointShown = target._showDecimalSeparator;
        }
    }
}
