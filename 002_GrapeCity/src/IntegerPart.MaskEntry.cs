/*
 * Keeps the integer digits of a signed numeric editor as a raw string with leading zeros stripped
 * and left-padded to MinDigits. A null string means no value, and an empty one means zero. Because
 * Text is grouped, the editing methods translate caret offsets between the grouped text and the
 * raw digits. The digit budget is shared with the fraction part through the owner's total cap, and
 * SetDigitLimits clears the whole owner when the existing digits no longer fit. SaveState and
 * RestoreState copy the raw fields, including the separator and group sizes.
 */
using System;
using System.Threading;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using GrapeCity.Windows.Text;

/// <summary>
/// Integer digits of a signed numeric value. Digits are kept without separators; Text adds grouping
/// when prompts show or digits are held.
/// </summary>
internal sealed class IntegerPartSegment : AbstractSegment
{
    private SignedNumericEditor _owner;
    private int _minDigits;
    /// <summary>
    /// The separator and sizes default to the current thread culture at construction.
    /// </summary>
    private char _groupSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSeparator[0];
    private int[] _groupSizes = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberGroupSizes;
    private int _maxDigits = SignedNumericEditor.MaxTotalDigits;
    /// <summary>
    /// Null means no value, so Value is null and Status is Empty; the empty string is a value of
    /// zero.
    /// </summary>
    private string _digits = string.Empty;

    public IntegerPartSegment(SignedNumericEditor owner)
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
            if (this.Value.HasValue)
                return SegmentStatus.Full;
            return SegmentStatus.Empty;
        }
    }

    public override string Text
    {
        get
        {
            // Shown whenever a value exists or prompts are on; the owner's helper inserts
            // separators using the current sizes and separator.
            if (this.ShowPromptChar || this._digits != null)
                return SignedNumericEditor.InsertGroupSeparators(this.Digits, this.GroupSizes, this.GroupSeparator);
            return string.Empty;
        }
    }

    public char GroupSeparator
    {
        get
        {
            return this._groupSeparator;
        }
        set
        {
            if (value == this._groupSeparator)
                return;
            // The owner's helper checks the new separator against the digits, '+', '-' and the
            // decimal separator, and the setter throws when that check fails.
            if (!SignedNumericEditor.HasNoCommonChars("0123456789+-" + this.Owner.Separator.DecimalSeparator, value.ToString()))
                throw new ArgumentException("GroupSeparator is invalid.");
            this._groupSeparator = value;
        }
    }

    public int[] GroupSizes
    {
        get
        {
            // Returns a copy, so changing the returned array does not alter the segment.
            return (int[])this._groupSizes.Clone();
        }
        set
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            int[] sizes = (int[])value.Clone();
            for (int index = 0; index < sizes.Length; ++index)
            {
                // Each size must be from 1 to 9, except that the last may be 0: {3, 2, 0} passes,
                // while {0, 3} and {10} throw. The clone keeps later changes to the caller's array
                // out.
                if (sizes[index] < 1 && (index != sizes.Length - 1 || sizes[index] != 0))
                    throw new ArgumentException(SR.GetString("IntegerPartEntry.GroupSizes"));
                if (sizes[index] > 9)
                    throw new ArgumentException(SR.GetString("IntegerPartEntry.GroupSizes"));
            }
            this._groupSizes = sizes;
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
            // Same bounds as the fraction part's MinDigits, with the fraction part's MinDigits
            // taking the other share of the total cap.
            if (value < 0 || value > this.MaxDigits)
                throw new ArgumentOutOfRangeException(nameof(MinDigits), SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", nameof(MinDigits), value.ToString(), 0, this.MaxDigits));
            if (value > SignedNumericEditor.MaxTotalDigits - this.Owner.FractionPart.MinDigits)
                throw new ArgumentOutOfRangeException(nameof(MinDigits), SR.GetString("ArgumentOutOfRangeException.InvalidHighBoundArgument", nameof(MinDigits), value.ToString(), SignedNumericEditor.MaxTotalDigits - this.Owner.FractionPart.MinDigits));
            this.SetDigitLimits(value, this._maxDigits);
        }
    }

    public int MaxDigits
    {
        get
        {
            // Mirrors the fraction part: its actual digit count is subtracted when it has a value,
            // otherwise its MinDigits, and the result is then capped by _maxDigits.
            if (this.Owner.FractionPart.Value.HasValue)
                return Math.Min(SignedNumericEditor.MaxTotalDigits - this.Owner.FractionPart.Digits.Length, this._maxDigits);
            return Math.Min(SignedNumericEditor.MaxTotalDigits - this.Owner.FractionPart.MinDigits, this._maxDigits);
        }
        set
        {
            if (value == this._maxDigits)
                return;
            if (value < this.MinDigits || value > SignedNumericEditor.MaxTotalDigits)
                throw new ArgumentOutOfRangeException(nameof(MaxDigits), SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", nameof(MaxDigits), value.ToString(), this.MinDigits, SignedNumericEditor.MaxTotalDigits));

            // The integer and fraction maximums together must reach MinimumSegmentLength.
            if (value + this.Owner.FractionPart.MaxDigits < SignedNumericEditor.MinimumSegmentLength)
                throw new ArgumentOutOfRangeException(nameof(MaxDigits), SR.GetString("ArgumentOutOfRangeException.InvalidLowBoundArgument", nameof(MaxDigits), value.ToString(), SignedNumericEditor.MinimumSegmentLength - this.Owner.FractionPart.MaxDigits));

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
            if (this._digits == null)
                return string.Empty;
            return this._digits;
        }
        private set
        {
            // Null is kept as no value. Otherwise "007" becomes "7" and "12" with MinDigits 4
            // becomes "0012"; "000" strips to empty and is set back to "0" because the input was
            // not empty.
            if (value == null)
            {
                this._digits = null;
            }
            else
            {
                this._digits = value.TrimStart('0').PadLeft(this.MinDigits, '0');
                if (this._digits == string.Empty && value.Length > 0)
                    this._digits = "0";
            }
        }
    }

    public decimal? Value
    {
        get
        {
            // When TryParse fails, as it does on the empty string, the value reads as zero, not
            // null.
            if (this._digits == null)
                return new decimal?();
            decimal result;
            if (decimal.TryParse(this.Digits, out result))
                return new decimal?(result);
            return new decimal?(decimal.Zero);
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
    /// Works on the grouped Text and gets the raw digits back by stripping separators. It then puts
    /// the caret so that as many characters follow it as followed the removed range. With
    /// three-digit grouping, "1,234,567" and selection 2 to 5 leave "1,,567", digits "1567" and
    /// Text "1,567"; the tail ",567" has 4 characters, so the caret lands at 1.
    /// </summary>
    internal OperationResult RemoveSelection(bool force)
    {
        if (this.SelectionStart == this.SelectionEnd)
            return OperationResult.Success;
        string text = this.Text;
        int num1 = Math.Min(this.SelectionStart, this.SelectionEnd);
        int num2 = Math.Abs(this.SelectionEnd - this.SelectionStart);
        string digits = text.Remove(num1, num2).Replace(this.GroupSeparator.ToString(), string.Empty);
        if (force)
            this._digits = digits;
        else
            this.Digits = digits;
        num1 = this.Text.Length - text.Substring(num1 + num2).Length;
        this.SetSelection(num1, num1);
        return OperationResult.Success;
    }

    internal void Refresh()
    {
        this.Digits = this.Digits;
    }

    /// <summary>
    /// Sets no value (null digits) and moves the caret to 0.
    /// </summary>
    public override void Clear()
    {
        this.Digits = null;
        this.SetSelection(0, 0);
    }

    /// <summary>
    /// Non-digits fail, and text longer than MaxDigits also fails instead of being cut. Null stores
    /// zero, and the caret goes to the end of the grouped Text.
    /// </summary>
    public override OperationResult SetText(ref string text)
    {
        if (!this.AreAllDigits(text))
            return OperationResult.Fail;
        if (text != null && text.Length > this.MaxDigits)
            return OperationResult.Fail;
        this.Digits = text ?? string.Empty;
        text = string.Empty;
        int length = this.Text.Length;
        this.SetSelection(length, length);
        return OperationResult.Success;
    }

    internal OperationResult InsertDigits(ref string text, bool overtype)
    {
        if (string.IsNullOrEmpty(text))
            return OperationResult.Success;
        if (!this.AreAllDigits(text))
            return (OperationResult)(int.MinValue + 1);
        OperationResult operationResult = OperationResult.Success;
        string text1 = this.Text;
        int selectionEnd = this.SelectionEnd;
        // Converts the grouped caret offset to a raw digit index by counting the characters before
        // it that are not separators.
        int num1 = text1.Substring(0, selectionEnd).Replace(this.GroupSeparator.ToString(), string.Empty).Length;
        // The room is MaxDigits minus the digits after the caret minus the significant digits
        // before it, because leading zeros get stripped. With MaxDigits 5, digits "0012" and raw
        // index 2, this gives 5 - 2 - 0 = 3.
        int num2 = this.MaxDigits - this.Digits.Substring(num1).Length - this.Digits.Substring(0, num1).TrimStart('0').Length;
        // With the owner's flag set, a single typed digit before the end replaces the digit at the
        // caret and gets one extra slot.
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
            {
                string digits = this.Digits.Remove(num1, 1).Insert(num1, str);
                this.Digits = digits;
                // The caret steps over a separator at the old position, then over the new digit
                // only if the digit count held. Replacing the '1' of "12" with '0' yields "2", so
                // the caret does not advance there. Finally it skips a following separator.
                if (text1[selectionEnd] == this.GroupSeparator)
                    ++selectionEnd;
                if (digits.Length == this.Digits.Length)
                    ++selectionEnd;
                if (selectionEnd < text1.Length && text1[selectionEnd] == this.GroupSeparator)
                    ++selectionEnd;
                this.SetSelection(selectionEnd, selectionEnd);
            }
            else
            {
                this.Digits = this.Digits.Insert(num1, str);
                // If the grouped text did not change, as when typing '0' before "5" strips back to
                // "5", and the owner's caret is collapsed in segment index 1, this code is
                // returned without moving the caret.
                if (this.Text == text1 && this.Owner.SelectionStart == this.Owner.SelectionEnd && this.Owner.SelectionEnd.SegmentIndex == 1)
                    return (OperationResult)(int.MinValue + 1);
                // Otherwise the caret keeps its previous grouped offset.
                this.SetSelection(selectionEnd, selectionEnd);
            }
        }
        else
            return (OperationResult)(int.MinValue + 2);
        return operationResult;
    }

    public void SetDigitLimits(int minDigits, int maxDigits)
    {
        this._maxDigits = maxDigits;
        if (this._digits != null)
        {
            // Too many significant digits for the new max clears the whole owner, while
            // overflowing leading zeros are just dropped. With max 4, "00123" becomes "123" and
            // "12345" clears.
            if (this.Digits.TrimStart('0').Length > maxDigits)
                this.Owner.Clear();
            else if (this.Digits.Length > maxDigits)
                this.Digits = this.Digits.TrimStart('0');
        }
        this._minDigits = minDigits;
        // A missing value stays null instead of being padded.
        if (this._digits != null)
            this._digits = this.Digits.TrimStart('0').PadLeft(this.MinDigits, '0');
    }

    public override object SaveState()
    {
        return new IntegerPartSegment.IntegerPartSegmentState(this);
    }

    public override void RestoreState(object segment)
    {
        base.RestoreState(segment);
        // Other state types are ignored after the base restore.
        if (segment is IntegerPartSegment.IntegerPartSegmentState state)
        {
            this._groupSeparator = state.GroupSeparator;
            this._groupSizes = state.GroupSizes;
            this._minDigits = state._minDigits;
            this._maxDigits = state._maxDigits;
            this._digits = state.DigitsText;
        }
    }

    private class IntegerPartSegmentState : AbstractSegment.SegmentState
    {
        public char GroupSeparator;
        public int[] GroupSizes;
        public int _minDigits;
        public int _maxDigits;
        public string DigitsText;

        public IntegerPartSegmentState(IntegerPartSegment target)
          : base(target)
        {
            this.GroupSeparator = target._groupSeparator;
            this.GroupSizes = target._groupSizes;
            this._minDigits = target._minDigits;
            this._maxDigits = target._maxDigits;
            this.DigitsText = target._digits;
        }
    }
}
