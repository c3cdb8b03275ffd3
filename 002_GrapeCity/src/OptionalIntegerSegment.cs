/*
 * Lets an IntegerSegment be made optional. While IsRequired is true every overridden member defers
 * to the base behaviour. While it is false the field is always right aligned, has no minimum
 * length, shows only the entered digits without prompt padding, and accepts a partial entry as a
 * value. Editing in the optional mode works on the displayed text: digits are accepted while the
 * number stays within MaxValue and could still reach MinValue, and the rest of the input is left
 * for the caller. IsRequired is saved and restored with the other segment state.
 */
using GrapeCity.Windows.Text;
using System;
using System.Globalization;
using System.Text;

internal class OptionalIntegerSegment : IntegerSegment {

    /// <summary>
    /// Starts true, so a new segment behaves like a plain IntegerSegment.
    /// </summary>
    private bool _isRequired = true;

    public OptionalIntegerSegment(int digits, int minValue, int MaxValue) : base(digits, minValue, MaxValue) {
    }

    public bool IsRequired {
        get { return this._isRequired; }
        set {
            if (this._isRequired == value)
                return;
            this._isRequired = value;
            // Switching back to required pads an in-range partial entry to full width with its
            // number kept, e.g. 5 in a 2-digit field becomes 05. ValueChanged is raised after any
            // change of the flag.
            if (value && this.CurrentLength > 0 && this.CurrentValue >= this.MinValue && this.CurrentValue <= this.MaxValue)
                this.FilledLength = this.Digits;
            RaiseValueChanged();
        }
    }

    public override bool IsRightAligned {
        get {
            if (this.IsRequired == false)
                return true;
            return base.IsRightAligned;
        }
        set {
            base.IsRightAligned = value;
        }
    }

    /// <summary>
    /// Because the optional minimum is 0, Status reports Full as soon as one digit is entered.
    /// </summary>
    public override int MinimumLength {
        get {
            if (IsRequired)
                return base.MinimumLength;
            return 0;
        }
    }

    /// <summary>
    /// Reports the field as over when appending another digit would exceed MaxValue, e.g. with
    /// MaxValue 12 and value 2, since 20 is above 12. This check applies in both modes.
    /// </summary>
    public override bool IsOver {
        get {
            if (CurrentValue * 10 > this.MaxValue)
                return true;
            return base.IsOver;
        }
    }

    public override string Text {
        get {
            if (IsRequired) {
                return base.Text;
            }
            if (CurrentLength == 0)
                return string.Empty;
            else
                return CurrentValue.ToString("D" + CurrentLength.ToString());
        }
    }

    /// <summary>
    /// In the optional mode a partial entry is a value in its own right, and is InvalidValue only
    /// when it lies outside the limits.
    /// </summary>
    public override int Value {
        get {
            if (IsRequired) {
                return base.Value;
            }
            if (CurrentLength == 0)
                return IntegerSegment.EmptyValue;
            if (this.CurrentValue < this.MinValue || this.CurrentValue > this.MaxValue)
                return IntegerSegment.InvalidValue;
            return this.CurrentValue;
        }
    }

    /// <summary>
    /// In the optional mode, reads leading digits up to Digits and stops at the first non-digit or
    /// at a digit that would push the value above MaxValue. Only the digits read are removed from
    /// text, and the call never fails. With Digits 2, MaxValue 12 and text 345, it keeps 3 and
    /// leaves 45.
    /// </summary>
    public override OperationResult SetText(ref string text) {
        if (IsRequired) {
            return base.SetText(ref text);
        }
        if (string.IsNullOrEmpty(text)) {
            this.CurrentValue = 0;
            this.FilledLength = 0;
            this.SetSelection(0, 0);
            RaiseValueChanged();
            return OperationResult.Success;
        } else {
            string srcValue = text.Substring(0, text.Length > this.Digits ? this.Digits : text.Length);
            int val = 0;
            int i = 0;
            for (i = 0; i < srcValue.Length; i++) {
                if (IsDigit(srcValue[i]) == false)
                    break;
                int new_val = val * 10 + DigitValue(srcValue[i]);
                if (new_val > MaxValue) break;
                else val = new_val;
            }
            text = text.Remove(0, i);
            this.CurrentValue = val;
            this.FilledLength = i;
            this.SetSelection(0, 0);
            RaiseValueChanged();
            return OperationResult.Success;
        }
    }

    /// <summary>
    /// Optional-mode edit on the displayed text. The selection is clamped to Length and removed,
    /// the text before it is extended with digits from OriginalText, and the text after it is
    /// re-appended while it stays in range. Returns false when input was given and nothing could be
    /// accepted.
    /// </summary>
    protected override bool ApplyEdit(ref int position, ref int length, StringBuilder OriginalText, out bool Input_InvalidChar) {
        if (IsRequired) {
            return base.ApplyEdit(ref position, ref length, OriginalText, out Input_InvalidChar);
        }
        int _minValue = MinValue;
        int _maxValue = MaxValue;
        int _digits = Digits;
        int parsedValue = 0;
        bool Input_Success = true;
        Input_InvalidChar = false;
        if (length < 0) {
            position += length;
            length = -length;
        }
        int textLength = Length;
        if (position >= textLength) {
            position = textLength;
            length = 0;
        } else {
            position = Math.Max(0, position);
            length = Math.Min(textLength - position, length);
        }
        int SelectionStart = position;
        int SelectionLength = length;

        if ((SelectionLength == 0) && (SelectionStart >= Digits))
            return true;
        string value = Text.Remove(SelectionStart, SelectionLength);
        int srcLength = value.Length;
        // rShift marks a caret at the end of the remaining text. There, once a digit precedes the
        // caret, a character that does not fit stops the loop without being consumed, so it stays
        // in OriginalText for the caller.
        bool rShift = (SelectionStart >= value.Length);
        int maxNonZero = 1;
        string maxStr = value.Substring(SelectionStart);
        value = value.Substring(0, SelectionStart);
        if (OriginalText != null) {
            Input_Success = false;
            while ((SelectionStart < _digits) && (OriginalText.Length > 0)) {
                char vChar = OriginalText[0];
                if (IsDigit(vChar) == false) {
                    if (rShift && SelectionStart >= maxNonZero)
                        break;
                    OriginalText.Remove(0, 1);
                    Input_InvalidChar = true;
                    continue;
                }
                string v = value + vChar;
                parsedValue = int.Parse(v, System.Globalization.CultureInfo.CurrentCulture);
                if (_maxValue < parsedValue) {
                    if (rShift && SelectionStart >= maxNonZero) {
                        Input_Success = true;
                        break;
                    }
                    Input_InvalidChar = true; break;
                } else if (_minValue > parsedValue) {
                    // A prefix below MinValue is kept if adding between one and the remaining
                    // number of digits could still bring it into range. With limits 10..12 and 2
                    // digits, the prefix 1 passes, because 10 scaled down by one place is 1.
                    bool is_illegal = true;
                    for (int i = 1; i <= _digits - v.Length; i++) {
                        if (IsInRange(_minValue, _maxValue, parsedValue, i)) {
                            is_illegal = false;
                            break;
                        }
                    }
                    if (is_illegal) {
                        if (rShift && SelectionStart >= maxNonZero) {
                            Input_Success = true;
                            break;
                        }
                        Input_InvalidChar = true; break;
                    }
                }
                OriginalText.Remove(0, 1);
                value = v;
                SelectionStart++;
                Input_Success = true;
                srcLength = value.Length;
            }
        }
        if (!Input_Success) return false;
        position = SelectionStart;
        length = 0;
        // The text after the old selection is re-appended one character at a time. It stops at the
        // first character that would go over MaxValue, or that would leave a full-width value
        // outside the limits.
        if (parsedValue <= _maxValue) {
            while ((SelectionStart < _digits) && (maxStr.Length > 0)) {
                char vChar = maxStr[0];
                maxStr = maxStr.Remove(0, 1);
                string v = value + vChar;
                parsedValue = int.Parse(v, System.Globalization.CultureInfo.CurrentCulture);
                if ((v.Length >= _digits && (_minValue > parsedValue || _maxValue < parsedValue)) || (_maxValue < parsedValue))
                    break;
                value = v;
                SelectionStart++;
                srcLength = value.Length;
            }
        }

        this.FilledLength = srcLength;
        // Prefixing 0 lets an empty result parse as 0.
        this.CurrentValue = int.Parse("0" + value, CultureInfo.CurrentCulture);
        return Input_Success;
    }

    /// <summary>
    /// For right-aligned required segments, the selection start is clipped to where the entered
    /// digits begin, so prompt padding on the left is never returned. Optional segments have no
    /// padding and return SelectedText directly.
    /// </summary>
    public override string GetSelectedText() {
        if (!IsRightAligned) {
            return base.GetSelectedText();
        }
        if (!this.IsRequired) {
            return this.SelectedText;
        }
        string text = this.Text;
        if (!string.IsNullOrEmpty(text)) {
            int end = Math.Max(this.SelectionStart, this.SelectionEnd);
            int start = Math.Min(this.SelectionStart, this.SelectionEnd);
            start = Math.Max(start, text.Length - this.CurrentLength);
            int length = Math.Abs((int)(start - end));
            if (length > 0) {
                return text.Substring(start, length);
            }
        }
        return string.Empty;
    }

    public override object SaveState() {
        return new OptionalState(this);
    }

    public override void RestoreState(object Info) {
        // The base state is restored first. IsRequired is applied only from an OptionalState.
        base.RestoreState(Info);
        OptionalState info = Info as OptionalState;
        if (info != null) {
            this._isRequired = info.IsRequired;
        }
    }

    protected class OptionalState : IntegerSegment.State {

        public bool IsRequired;

        public OptionalState(OptionalIntegerSegment segment) : base(segment) {
            this.IsRequired = segment._isRequired;
        }
    }
}
