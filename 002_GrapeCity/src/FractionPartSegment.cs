/*
 * Stores the fractional digits of a signed numeric editor as a plain digit string, right-padded
 * with zeros to MinDigits. The digit budget is shared with the owner's integer part: MaxDigits
 * subtracts the integer digits from the editor's total cap. Typing or clearing digits switches the
 * owner's decimal point on or off. Edits arrive through Insert, Replace2, Remove and SetText,
 * which validate digits, move the caret and return an OperationResult. SaveState and RestoreState
 * copy the raw fields without normalising them again.
 */
using System;
using System.Threading;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using GrapeCity.Windows.Text;

internal sealed class FractionPartSegment : AbstractSegment
{
    private SignedNumericEditor _owner;
    private int _minDigits;
    private int _maxDigits = SignedNumericEditor.MaxTotalDigits;
    private string _digits = string.Empty;

    public FractionPartSegment(SignedNumericEditor owner)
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
            return int.MaxValue;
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
            // Full whenever the integer part has a value, whatever the fraction digits are.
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
                return this.Digits;
            return this.Digits;
        }
    }

    public int MinDigits
    {
        get
        {
            return this._minDigits;
        }
        set
        {
            if (value == this._minDigits)
                return;
            // MinDigits must fit under MaxDigits and leave room for the integer part's MinDigits
            // within the total cap. With a cap of 10 and an integer MinDigits of 4, any value
            // above 6 throws.
            if (value < 0 || value > this.MaxDigits)
                throw new ArgumentOutOfRangeException(nameof(MinDigits), SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", nameof(MinDigits), value.ToString(), 0, this.MaxDigits));
            if (value > SignedNumericEditor.MaxTotalDigits - this.Owner.IntegerPart.MinDigits)
                throw new ArgumentOutOfRangeException(nameof(MinDigits), SR.GetString("ArgumentOutOfRangeException.InvalidHighBoundArgument", nameof(MinDigits), value.ToString(), SignedNumericEditor.MaxTotalDigits - this.Owner.IntegerPart.MinDigits));
            this.SetDigitLimits(value, this._maxDigits);
        }
    }

    public int MaxDigits
    {
        get
        {
            // When the integer part holds a value, its actual digit count is subtracted; otherwise
            // its MinDigits is. With a cap of 10, integer digits "1234" and _maxDigits 8, the
            // result is Min(6, 8) = 6.
            if (this.Owner.IntegerPart.Value.HasValue)
                return Math.Min(SignedNumericEditor.MaxTotalDigits - this.Owner.IntegerPart.Digits.Length, this._maxDigits);
            return Math.Min(SignedNumericEditor.MaxTotalDigits - this.Owner.IntegerPart.MinDigits, this._maxDigits);
        }
        set
        {
            if (value == this._maxDigits)
                return;
            // The setter checks only against MinDigits and the total cap; the shared budget is
            // applied by the getter.
            if (value < this.MinDigits || value > SignedNumericEditor.MaxTotalDigits)
                throw new ArgumentOutOfRangeException(nameof(MaxDigits), SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", nameof(MaxDigits), value.ToString(), this.MinDigits, SignedNumericEditor.MaxTotalDigits));

            this.SetDigitLimits(this._minDigits, value);
        }
    }

    internal int MaxDigitsCap
    {
        get
        {
            return this._maxDigits;
        }
    }

    internal int MinDigitsValue
    {
        get
        {
            return this._minDigits;
        }
    }

    public string Digits
    {
        get
        {
            // While the decimal point is hidden the digits read as empty, so Text, CurrentLength
            // and Value all see no fraction.
            if (this.Owner.Separator.DecimalPointShown)
                return this._digits;
            return string.Empty;
        }
        private set
        {
            if (value == null)
                value = string.Empty;
            // Null becomes empty, and short input is padded: "5" with MinDigits 3 is stored as
            // "500".
            this._digits = value.PadRight(this.MinDigits, '0');
        }
    }

    public decimal? Value
    {
        get
        {
            decimal result;
            // Parses the current culture's separator followed by the digits, so "25" becomes 0.25.
            // With no digits, the parse of the lone separator fails, which gives zero when the
            // integer part has a value and null otherwise.
            char decimalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
            if (decimal.TryParse(decimalSeparator.ToString() + this.Digits, out result))
                return new decimal?(result);
            return this.Owner.IntegerPart.Value.HasValue ? new decimal?(decimal.Zero) : new decimal?();
        }
    }

    private bool AreAllDigits(string value)
    {
        if (string.IsNullOrEmpty(value))
            return true;
        foreach (char ch in value)
        {
            if (ch < '0' || '9' < ch)
                return false;
        }
        return true;
    }

    public override OperationResult Insert(ref string text)
    {
        return this.InsertDigits(ref text, false);
    }

    public override OperationResult Replace2(ref string text)
    {
        OperationResult operationResult = this.Remove();
        operationResult |= this.InsertDigits(ref text, true);
        return operationResult;
    }
    
    public override OperationResult Remove()
    {
        return this.RemoveSelection(false);
    }

    /// <summary>
    /// Removes the selected range of Text, whichever way the selection runs, and collapses the
    /// caret at its start: digits "12345" with selection 3 to 1 become "145", caret 1. With force,
    /// the raw result is stored without MinDigits padding; otherwise the setter pads it.
    /// </summary>
    internal OperationResult RemoveSelection(bool force)
    {
        if (this.SelectionStart == this.SelectionEnd)
            return OperationResult.Success;
        string text = this.Text;
        int num1 = Math.Min(this.SelectionStart, this.SelectionEnd);
        int num2 = Math.Abs(this.SelectionEnd - this.SelectionStart);
        string digits = text.Remove(num1, num2);
        if (force)
            this._digits = digits;
        else
            this.Digits = digits;
        this.SetSelection(num1, num1);
        return OperationResult.Success;
    }

    internal void Refresh()
    {
        // Reassigns through the setter to apply MinDigits padding again. With the decimal point
        // hidden the getter yields empty, so only the padding is stored.
        this.Digits = this.Digits;
    }
    
    public override void Clear()
    {
        // The digits become the MinDigits padding, and the decimal point is hidden.
        this.Digits = null;
        this.Owner.Separator.DecimalPointShown = false;
        this.SetSelection(0, 0);
    }

    /// <summary>
    /// Non-digits fail, while text longer than MaxDigits is cut instead of rejected. The text is
    /// consumed and the caret goes to 0.
    /// </summary>
    public override OperationResult SetText(ref string text)
    {
        if (!this.AreAllDigits(text))
            return OperationResult.Fail;
        if (text == null)
            text = string.Empty;
        else if (text.Length > this.MaxDigits)
            text = text.Substring(0, this.MaxDigits);
        this.Digits = text;
        text = string.Empty;
        this.SetSelection(0, 0);
        return OperationResult.Success;
    }

    /// <summary>
    /// Inserts at the caret with room equal to MaxDigits minus the caret offset, then cuts the
    /// result to MaxDigits. With MaxDigits 4, digits "12", caret 2 and input "789", the room is 2:
    /// digits become "1278", the caret moves to 4, and "9" stays in text with HasUnprocessedInput
    /// set.
    /// </summary>
    internal OperationResult InsertDigits(ref string text, bool overtype)
    {
        if (string.IsNullOrEmpty(text))
            return OperationResult.Success;
        // Non-digit input returns this code and the no-room case returns a different one; neither
        // changes the digits.
        if (!this.AreAllDigits(text))
            return (OperationResult)(int.MinValue + 1);
        OperationResult operationResult = OperationResult.Success;
        int num1 = this.SelectionEnd;
        // Any digit input switches the decimal point on, even when no room is left.
        this.Owner.Separator.DecimalPointShown = true;
        int num2 = this.MaxDigits - num1;
        // When the owner's flag is set, a single typed digit before the end replaces the digit at
        // the caret and gets one extra slot. With MaxDigits 4, digits "1234", caret 1 and input
        // "9", the result is "1934" with the caret at 2.
        bool flag = this._owner._preservIntegerLengthAfterInputDecimalSep && !overtype && text.Length == 1 && num1 < this.Digits.Length;
        if (flag)
            ++num2;
        if (num2 > 0)
        {
            string str = text;
            if (text.Length > num2)
            {
                str = text.Substring(0, num2);
                operationResult |= OperationResult.HasUnprocessedInput;
                text = text.Substring(num2);
            }
            else
                text = string.Empty;
            if (flag)
                this.Digits = this.Digits.Remove(num1, 1).Insert(num1, str);
            else
                this.Digits = this.Digits.Insert(num1, str);
            if (this.Digits.Length > this.MaxDigits)
                this.Digits = this.Digits.Substring(0, this.MaxDigits);
            num1 += str.Length;
            this.SetSelection(num1, num1);
        }
        else
            return (OperationResult)(int.MinValue + 2);
        return operationResult;
    }

    /// <summary>
    /// Applies new limits in order: store the max and shrink digits that exceed it, then store the
    /// min, drop trailing zeros and pad again, then decide the decimal point. On an owner with a
    /// value, excess digits are handled by rounding the whole value away from zero through
    /// SetValue, so 1.235 with max 2 becomes 1.24; without a value they are cut.
    /// </summary>
    public void SetDigitLimits(int minDigits, int maxDigits)
    {
        this._maxDigits = maxDigits;
        if (this.Digits.Length > maxDigits)
        {
            if (this.Owner.Value.HasValue)
                this.Owner.SetValue(new decimal?(decimal.Round(this.Owner.Value.Value, maxDigits, MidpointRounding.AwayFromZero)), false);
            else
                this.Digits = this.Digits.Substring(0, maxDigits);
        }
        this._minDigits = minDigits;
        this._digits = this.Digits.TrimEnd('0').PadRight(this.MinDigits, '0');
        // The point is forced on when digits are required and the owner has a value; otherwise it
        // is hidden only if no digits remain.
        if (minDigits > 0)
        {
            if (this.Owner.Value.HasValue)
            {
                this.Owner.Separator.DecimalPointShown = true;
                return;
            }
        }
        if (this.Digits.Length > 0)
            return;
        this.Owner.Separator.DecimalPointShown = false;
    }
    
    public override object SaveState()
    {
        return new FractionPartSegment.FractionPartSegmentState(this);
    }

    public override void RestoreState(object segment)
    {
        base.RestoreState(segment);
        if (!(segment is FractionPartSegment.FractionPartSegmentState state))
            return;
        this._minDigits = state._minDigits;
        this._maxDigits = state._maxDigits;
        this._digits = state.DigitsText;
    }

    private class FractionPartSegmentState : AbstractSegment.SegmentState
    {
        public int _minDigits;
        public int _maxDigits;
        public string DigitsText;

        public FractionPartSegmentState(FractionPartSegment target)
          : base(target)
        {
            this._minDigits = target._minDigits;
            this._maxDigits = target._maxDigits;
            this.DigitsText = target._digits;
        }
    }
}
