/*
 * Holds a fixed-width decimal digit field whose number is entered digit by digit and kept within
 * MinValue and MaxValue. Its state is a pair: FilledLength is the count of digits entered, and
 * CurrentValue is the number those digits spell. The field is full when FilledLength equals
 * Digits. SetText, Insert, Replace2 and Remove turn the caret and selection into digit positions
 * and send typing and deletion through ApplyEdit, which tests each prefix against the limits
 * scaled down to its length. In right alignment PromptChar padding sits on the left, and the caret
 * keeps its distance from the end across edits.
 */
using GrapeCity.Windows.Text;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System;
using System.Collections.Generic;
using System.Text;

internal partial class IntegerSegment : AbstractSegment, IDigitSegment {

    /// <summary>
    /// Returned by Value when no digit has been entered.
    /// </summary>
    public static readonly int EmptyValue = -1;

    /// <summary>
    /// Returned by Value when some, but not all, Digits positions are filled.
    /// </summary>
    public static readonly int InvalidValue = -2;

    #region private fields

    protected const int DecimalBase = 10;

    /// <summary>
    /// The number spelled by the first FilledLength digits. It starts at 0, and the constructor
    /// clamps it into the range.
    /// </summary>
    protected int CurrentValue = 0;

    private bool _isRightAligned;

    /// <summary>
    /// Count of digits entered so far, from 0 to Digits. Status, Text and Value are all derived
    /// from it.
    /// </summary>
    protected int FilledLength = 0;

    private int _digits = int.MaxValue;

    private int _maxValue = int.MaxValue;

    private int _minValue = int.MinValue;

    private System.Action<int> _valueChanged;

    #endregion

    #region constructor

    /// <summary>
    /// Starts the segment full: FilledLength is set to digits and the value 0 is clamped into
    /// [minValue, maxValue], so limits 1..12 give an initial value of 1 that Value returns at once.
    /// Throws for negative digits or for minValue greater than maxValue.
    /// </summary>
    public IntegerSegment(int digits, int minValue, int maxValue) {
        if (digits < 0)
            throw new ArgumentOutOfRangeException(
                "digits", SR.GetString("ArgumentOutOfRangeException.InvalidLowBoundArgument", "digits", digits.ToString(), 0));
        if (minValue > maxValue)
            throw new ArgumentException(SR.GetString("IntegerSegment.Limit"));
        this._digits = digits;
        this.FilledLength = digits;
        this._maxValue = maxValue;
        this._minValue = minValue;
        if (this.CurrentValue < this._minValue)
            this.CurrentValue = this._minValue;
        if (this.CurrentValue > this._maxValue)
            this.CurrentValue = this._maxValue;
    }

    #endregion

    #region virtual methods
    public int Digits {
        get { return _digits; }
    }

    public virtual bool IsRightAligned {
        get { return this._isRightAligned; }
        set {
            if (this._isRightAligned == value)
                return;
            this._isRightAligned = value;
        }
    }

    /// <summary>
    /// A right-aligned segment puts the default caret after the last character, where new digits
    /// are entered.
    /// </summary>
    public override int DefaultSelection {
        get {
            return this.IsRightAligned ? Length : base.DefaultSelection;
        }
    }

    protected bool IsDigit(char c) {
        return (c >= '0') && (c <= '9');
    }

    protected int DigitValue(char c) {
        return c - '0';
    }

    /// <summary>
    /// Core edit used by Insert, Replace2, Remove and SetRange. It deletes the digit range
    /// [position, position+length), types the digits taken from OriginalText at that point, then
    /// re-appends the digits that followed the selection while they still fit. Consumed characters
    /// are removed from OriginalText so the caller keeps the rest, and a null OriginalText means
    /// pure deletion. Returns false only when text was given but nothing was accepted. On success
    /// position holds the new caret and CurrentValue and FilledLength are rewritten.
    /// </summary>
    protected virtual bool ApplyEdit(ref int position, ref int length, StringBuilder OriginalText, out bool Input_InvalidChar) {
        int newMinValue = MinValue;
        int newMaxValue = MaxValue;
        int newDigits = Digits;
        int tempIntValue = 0;
        bool modified = false;

        Input_InvalidChar = false;
        // A negative length means the selection was made backwards, so it is turned into a start
        // and a positive length.
        if (length < 0) {
            position += length;
            length = -length;
        }
        int selectionStart = position;
        int selectionLength = length;

        // A bare caret at or beyond the last digit position has nothing to delete or fill; this
        // counts as success without touching the value.
        if ((selectionLength == 0) && (selectionStart >= this.Digits))
            return true;

        // minStr supplies fill digits for skipped positions. tempStr is the entered digits with
        // leading zeros, e.g. value 7 with FilledLength 2 gives "07".
        string minStr = (newDigits > 0) ? newMinValue.ToString("D" + newDigits.ToString()) : string.Empty;
        string tempStr = (FilledLength > 0) ? this.CurrentValue.ToString("D" + FilledLength.ToString()) : string.Empty;

        // The caret lies past the entered digits, so each skipped position is filled before
        // typing. A 0 digit is kept if the prefix still fits; otherwise the minimum's digit at
        // that position is added. With no text to type, the gap is left as it is.
        if (selectionStart > FilledLength) {
            if (OriginalText == null || OriginalText.Length == 0)
                return true;
            tempIntValue = this.CurrentValue;
            for (int i = FilledLength; i < selectionStart; i++) {
                int maxValue = tempIntValue * DecimalBase;
                if (!IsInRange(newMinValue, newMaxValue, maxValue, newDigits - i - 1))
                    maxValue += this.DigitValue(minStr[i]);
                tempIntValue = maxValue;
            }
        } else {
            // The caret is inside or at the end of the entered digits, so the prefix value is
            // rebuilt from the digits before the caret.
            tempIntValue = 0;
            for (int i = 0; i < selectionStart; i++)
                tempIntValue = tempIntValue * DecimalBase + this.DigitValue(tempStr[i]);
        }

        // tempStr now keeps only the digits after the selection, to be re-appended after the typed
        // input.
        if (selectionStart <= this.FilledLength) {
            if ((int)(selectionStart + selectionLength) < this.FilledLength)
                tempStr = tempStr.Substring(selectionStart + selectionLength);
            else
                tempStr = string.Empty;
        } else {
            tempStr = string.Empty;
        }

        if (OriginalText == null)
            modified = true;

        if (OriginalText != null) {
            // Stops once the last digit position is reached, leaving any further characters in
            // OriginalText for the caller.
            while ((selectionStart < newDigits) && (OriginalText.Length != 0)) {
                char inputChar = OriginalText[0];
                OriginalText.Remove(0, 1);
                if (IsDigit(inputChar) == false) {
                    // A non-digit is dropped. It is reported as invalid unless it is the
                    // PromptChar.
                    Input_InvalidChar = (inputChar != this.PromptChar);
                    continue;
                }
                int newValue = tempIntValue * DecimalBase + this.DigitValue(inputChar);
                // The prefix is compared with the limits cut down to the same number of digits, so
                // for Digits 2 and limits 1..12 the first digit must lie between 0 and 1.
                if (IsInRange(newMinValue, newMaxValue, newValue, (newDigits - selectionStart - 1)) == false) {
                    // With an empty prefix, an out-of-range first digit is moved right behind
                    // implicit leading zeros until it fits. In the 2-digit, 1..12 example, typing
                    // 5 tries position 1, where 5 lies in 1..12, so the value becomes 5 with both
                    // positions filled, shown as 05. If no position fits, the digit is rejected.
                    if (tempIntValue == 0) {
                        int i = selectionStart;
                        newValue = this.DigitValue(inputChar);
                        do {
                            i += 1;
                        } while ((i < newDigits) && (IsInRange(newMinValue, newMaxValue, newValue, (newDigits - i - 1)) == false));
                        if (i < newDigits) {
                            tempIntValue = newValue;
                            selectionStart = i + 1;
                            modified = true;
                        } else {
                            Input_InvalidChar = true;
                        }
                    } else {
                        // A digit that cannot extend a non-empty prefix is rejected, and the loop
                        // goes on with the next character.
                        Input_InvalidChar = true;
                    }
                } else {
                    tempIntValue = newValue;
                    selectionStart += 1;
                    modified = true;
                }
            }
        }

        // Nothing was typed or deleted, so the segment is left unchanged.
        if (modified == false)
            return false;
        position = selectionStart;
        length = 0;
        int i2 = 0;
        // Trailing digits are re-appended one by one. The first one that breaks the range, and
        // every one after it, is discarded.
        while ((selectionStart < newDigits) && (i2 < tempStr.Length)) {
            int val = (tempIntValue * DecimalBase) + this.DigitValue(tempStr[i2]);
            if (IsInRange(newMinValue, newMaxValue, val, (newDigits - selectionStart - 1)) == false)
                break;
            tempIntValue = val;
            selectionStart += 1;
            i2++;
        }
        this.CurrentValue = tempIntValue;
        this.FilledLength = selectionStart;
        return true;
    }

    /// <summary>
    /// True when num, as a prefix with digits positions still to come, can still grow into a value
    /// between minValue and maxValue. With digits 0 it is an ordinary inclusive range test.
    /// </summary>
    protected bool IsInRange(int minValue, int maxValue, int num, int digits) {
        return (ScaleDown(minValue, digits) <= num) && (ScaleDown(maxValue, digits) >= num);
    }

    /// <summary>
    /// Drops the last digits decimal places by integer division, e.g. ScaleDown(1234, 2) is 12.
    /// Zero and negative numbers are returned unchanged.
    /// </summary>
    protected int ScaleDown(int num, int digits) {
        int i = 0;
        while ((num > 0) && (i < digits)) {
            num = num / DecimalBase;
            i = i + 1;
        }
        return num;
    }

    public override int MinimumLength {
        get { return _digits; }
    }

    public override int MaximumLength {
        get { return _digits; }
    }

    public override int CurrentLength {
        get { return FilledLength; }
    }

    /// <summary>
    /// Empty with no digits, Part while fewer than MinimumLength digits are entered, and Full
    /// otherwise.
    /// </summary>
    public override SegmentStatus Status {
        get {
            if (CurrentLength == 0)
                return SegmentStatus.Empty;
            if (CurrentLength < MinimumLength)
                return SegmentStatus.Part;
            return SegmentStatus.Full;
        }
    }

    public override string Text {
        get {
            // Right-aligned text pads the entered digits with PromptChar on the left even when
            // ShowPromptChar is false. For Digits 4 and two entered digits 07, the text is two
            // prompt characters followed by 07.
            if (IsRightAligned) {
                if (CurrentLength == 0) {
                    if (ShowPromptChar == false)
                        return string.Empty;
                    return new string(PromptChar, MinimumLength);
                } else {
                    return CurrentValue.ToString("D" + CurrentLength.ToString()).PadLeft(MinimumLength, PromptChar);
                }
            } else {
                if (CurrentLength == 0) {
                    if (ShowPromptChar == false)
                        return string.Empty;
                    return new string(PromptChar, MinimumLength);
                } else {
                    // Left-aligned text omits the prompt padding when ShowPromptChar is false, so
                    // its length then equals CurrentLength.
                    if (ShowPromptChar == false)
                        return CurrentValue.ToString("D" + CurrentLength.ToString());
                    return CurrentValue.ToString("D" + CurrentLength.ToString()).PadRight(MinimumLength, PromptChar);
                }
            }
        }
    }

    /// <summary>
    /// Parses at most Digits leading characters of text into the segment and removes them from text
    /// for the caller. Prompt characters may only pad the end where alignment puts them. Any other
    /// non-digit, or a value outside the scaled range, fails without changing the segment.
    /// </summary>
    public override OperationResult SetText(ref string text) {
        if (string.IsNullOrEmpty(text)) {
            this.CurrentValue = 0;
            this.FilledLength = 0;
            if (IsRightAligned && Status != SegmentStatus.Full)
                this.SetSelection(Text.Length, Text.Length);
            else
                this.SetSelection(0, 0);
            this.RaiseValueChanged();
            return OperationResult.Success;
        }
        string srcValue = text.Substring(0, text.Length > this.Digits ? this.Digits : text.Length);
        if (IsRightAligned) {
            // Leading prompts of right-aligned input are moved to the end so the digit loop reads
            // digits first. With Digits 4, two prompts followed by 12 become 12 followed by two
            // prompts, giving value 12 and FilledLength 2.
            string value2 = srcValue.TrimStart(this.PromptChar);
            if (value2.IndexOf(this.PromptChar) != -1)
                return OperationResult.Fail;
            srcValue = value2.PadRight(srcValue.Length, this.PromptChar);
        } else {
            string value2 = srcValue.TrimEnd(PromptChar);
            if (value2.IndexOf(this.PromptChar) != -1)
                return OperationResult.Fail;
        }
        int val = 0;
        int i = 0;
        for (i = 0; i < srcValue.Length; i++) {
            if (this.IsDigit(srcValue[i])) {
                val = (val * DecimalBase) + this.DigitValue(srcValue[i]);
                continue;
            }
            // The first prompt ends the entered digits, and i is then the new FilledLength.
            if (srcValue[i] == this.PromptChar)
                break;
            return OperationResult.Fail;
        }
        if (IsInRange(this.MinValue, this.MaxValue, val, this.Digits - i) == false)
            return OperationResult.Fail;
        this.CurrentValue = val;
        this.FilledLength = i;
        text = text.Remove(0, srcValue.Length);
        // A partly filled right-aligned segment keeps the caret at the end of its text; otherwise
        // the caret goes to the start.
        if (IsRightAligned && Status != SegmentStatus.Full)
            this.SetSelection(Text.Length, Text.Length);
        else
            this.SetSelection(0, 0);
        this.RaiseValueChanged();
        return OperationResult.Success;
    }

    /// <summary>
    /// Types text at the caret through ApplyEdit and leaves the unused characters in text. Returns
    /// Fail when nothing was accepted, and HasInvalid when some characters were rejected.
    /// </summary>
    public override OperationResult Insert(ref string text) {
        if (string.IsNullOrEmpty(text))
            return OperationResult.Success;
        int val = Math.Min(this.SelectionStart, this.SelectionEnd);
        int pos = val;
        int length = 0;
        bool invalid;
        int back = 0;
        // In a partly filled right-aligned segment the text starts with prompt padding, so the
        // caret is turned into a digit index by counting the entered digits to its right. For
        // Digits 4, two entered digits and a caret at 3, back is 1 and pos is 1.
        if (IsRightAligned && Status != SegmentStatus.Full) {
            back = Math.Min(Text.Length - val, CurrentLength);
            pos = CurrentLength - back;
        }
        StringBuilder builder = new StringBuilder(text);
        if (!ApplyEdit(ref pos, ref length, builder, out invalid))
            return OperationResult.Fail;
        text = builder.ToString();
        // The caret is put back with the same number of digits to its right, measured from the end
        // of the new text.
        if (IsRightAligned && Status != SegmentStatus.Full) {
            back = Math.Min(back, CurrentLength);
            pos = Text.Length - back;
        }
        this.SetSelection(pos, pos);
        this.RaiseValueChanged();
        if (!invalid)
            return OperationResult.Success;
        return OperationResult.HasInvalid;
    }

    /// <summary>
    /// Replaces the selection with text, falling back to Remove for empty text. If nothing in text
    /// is accepted, the selection is still removed and Fail is returned.
    /// </summary>
    public override OperationResult Replace2(ref string text) {
        if (string.IsNullOrEmpty(text))
            return this.Remove();
        int val = Math.Min(this.SelectionStart, this.SelectionEnd);
        int val2 = Math.Max(this.SelectionStart, this.SelectionEnd);
        if (IsRightAligned && Status != SegmentStatus.Full) {
            // Both selection ends are shifted from text positions into digit positions by the
            // width of the prompt padding, and clamped at 0 when they fall inside it.
            val = Math.Max(0, val - Text.Length + CurrentLength);
            val2 = Math.Max(0, val2 - Text.Length + CurrentLength);
        }
        // Number of digits to the right of the selection, used to restore the caret after the
        // edit.
        int back = Math.Max(0, CurrentLength - val2);

        int pos = val;
        int length = val2 - val;
        bool invalid;
        StringBuilder builder = new StringBuilder(text);
        if (!ApplyEdit(ref pos, ref length, builder, out invalid)) {
            this.Remove();
            return OperationResult.Fail;
        }
        text = builder.ToString();
        if (IsRightAligned && Status != SegmentStatus.Full) {
            back = Math.Min(back, CurrentLength);
            pos = Text.Length - back;
        }
        this.SetSelection(pos, pos);
        this.RaiseValueChanged();
        if (!invalid)
            return OperationResult.Success;
        return OperationResult.HasInvalid;
    }

    /// <summary>
    /// Deletes the selected digits through ApplyEdit with no input. The digits after the selection
    /// close the gap if they still fit the range.
    /// </summary>
    public override OperationResult Remove() {
        int val = Math.Min(this.SelectionStart, this.SelectionEnd);
        int val2 = Math.Max(this.SelectionStart, this.SelectionEnd);
        if (IsRightAligned && Status != SegmentStatus.Full) {
            val = Math.Max(0, val - Text.Length + CurrentLength);
            val2 = Math.Max(0, val2 - Text.Length + CurrentLength);
        }
        int back = Math.Max(0, CurrentLength - val2);

        int pos = val;
        int length = val2 - val;
        bool invalid;
        if (!ApplyEdit(ref pos, ref length, null, out invalid))
            return OperationResult.Fail;
        if (IsRightAligned && Status != SegmentStatus.Full) {
            back = Math.Min(back, CurrentLength);
            pos = Text.Length - back;
        }
        this.SetSelection(pos, pos);
        this.RaiseValueChanged();
        if (!invalid)
            return OperationResult.Success;
        return OperationResult.HasInvalid;
    }

    public override void Clear() {
        this.CurrentValue = 0;
        this.FilledLength = 0;
        if (IsRightAligned && Status != SegmentStatus.Full)
            this.SetSelection(Text.Length, Text.Length);
        else
            this.SetSelection(0, 0);
        this.RaiseValueChanged();
    }

    /// <summary>
    /// The snapshot holds the value, fill length, digit count, limits and alignment on top of the
    /// base state.
    /// </summary>
    public override object SaveState() {
        return new State(this);
    }

    public override void RestoreState(object Info) {
        // The base state is restored first. The integer fields are applied only when Info is a
        // State, which includes an OptionalState.
        base.RestoreState(Info);
        State info = Info as State;
        if (info != null) {
            this.FilledLength = info.FilledLength;
            this._digits = info.DigitCount;
            this.CurrentValue = info.CurrentValue;
            this._maxValue = info._maxValue;
            this._minValue = info._minValue;
            this._isRightAligned = info.IsRightAligned;
        }
    }

    /// <summary>
    /// Gets the maximum value for the value of the segment.
    /// </summary>
    public int MaxValue {
        get { return this._maxValue; }
    }

    /// <summary>
    /// Gets the minimum value for the value of the segment.
    /// </summary>
    public int MinValue {
        get { return this._minValue; }
    }

    /// <summary>
    /// Gets the value of the segment.
    /// </summary>
    public virtual int Value {
        // Only a full segment yields its number. A partial one yields InvalidValue, and an empty
        // one yields EmptyValue.
        get {
            if (FilledLength == Digits)
                return CurrentValue;
            if (FilledLength != 0)
                return InvalidValue;
            return EmptyValue;
        }
    }

    public Action<int> ValueChanged {
        get { return _valueChanged; }
        set { _valueChanged = value; }
    }

    /// <summary>
    /// Completes a segment that is not yet full; a full segment is left as it is. An empty segment
    /// takes the absolute value of newValue, and a partial one keeps its number if it lies in range
    /// and otherwise also takes that absolute value. The result is clamped into [MinValue,
    /// MaxValue] and marked full, and ValueChanged is not raised.
    /// </summary>
    public virtual void SetAbsoluteValue(int newValue) {
        if (FilledLength == Digits)
            return;
        if (FilledLength == 0) {
            this.CurrentValue = Math.Abs(newValue);
        }
        int end = this.SelectionEnd;
        // The caret's distance from the end of the text is saved before filling, so a
        // right-aligned caret keeps that distance afterwards.
        int back = Math.Max(0, Text.Length - this.SelectionEnd);
        if (this.CurrentValue > this.MaxValue || this.CurrentValue < this.MinValue)
            this.CurrentValue = Math.Abs(newValue);
        this.CurrentValue = Math.Max(this.CurrentValue, this.MinValue);
        this.CurrentValue = Math.Min(this.CurrentValue, this.MaxValue);
        this.FilledLength = Digits;
        if (IsRightAligned) {
            back = Math.Min(back, Text.Length);
            end = Text.Length - back;
        }
        this.SetSelection(end, end);
    }

    /// <summary>
    /// Sets new limits and throws when minValue exceeds maxValue. A full value is clamped into the
    /// limits. A partial entry may be cleared and retyped through ApplyEdit from position 0, so its
    /// digits are checked again and those that no longer fit are dropped.
    /// </summary>
    public virtual void SetRange(int minValue, int maxValue) {
        if (minValue > maxValue)
            throw new ArgumentException(SR.GetString("IntegerSegment.Limit"));

        this._minValue = minValue;
        this._maxValue = maxValue;
        if (this.FilledLength == Digits) {
            if (this.CurrentValue < this.MinValue)
                this.CurrentValue = this.MinValue;
            if (this.CurrentValue > this.MaxValue)
                this.CurrentValue = this.MaxValue;
        } else if (this.FilledLength != 0) {
            if (IsInRange(this.MinValue, this.MaxValue, this.Value, this.Digits - this.FilledLength) == false) {
                StringBuilder builder = new StringBuilder(this.CurrentValue.ToString("D" + this.FilledLength.ToString()));
                if (builder.Length != 0) {
                    this.CurrentValue = 0;
                    this.FilledLength = 0;
                    int val = 0;
                    int val2 = 0;
                    bool val3;
                    this.ApplyEdit(ref val, ref val2, builder, out val3);
                }
            }
        }
    }

    /// <summary>
    /// Sets the max and min value of the segment. And set the digits.
    /// </summary>
    public virtual void SetDigitsAndRange(int digits, int minValue, int maxValue) {
        if (digits < 0)
            throw new ArgumentOutOfRangeException(
                "digits", SR.GetString("ArgumentOutOfRangeException.InvalidLowBoundArgument", "digits", digits.ToString(), 0));
        if (minValue > maxValue)
            throw new ArgumentException(SR.GetString("IntegerSegment.Limit"));

        this._minValue = minValue;
        this._maxValue = maxValue;
        // An empty or partial entry is cleared for the new digit count. A full one keeps its
        // number and is marked full at the new width, but is emptied if it lies outside the new
        // limits.
        if (this.Value == EmptyValue || this.Value == InvalidValue) {
            this._digits = digits;
            this.Clear();
        } else {
            this._digits = digits;
            this.FilledLength = digits;
            if (this.Value < this.MinValue || this.Value > this.MaxValue) {
                this.CurrentValue = 0;
                this.FilledLength = 0;
            }
            this.SetSelection(SelectionStart, SelectionEnd);
            this.RaiseValueChanged();
        }
    }

    /// <summary>
    /// Sets the value without range checks and makes no change when value already equals Value.
    /// EmptyValue empties the segment, and any other value fills all Digits positions, with
    /// negatives stored as 0. ValueChanged is not raised.
    /// </summary>
    public virtual void SetRawValue(int value) {
        if (value == Value)
            return;
        int end = this.SelectionEnd;
        int back = Math.Max(0, Text.Length - this.SelectionEnd);
        this.CurrentValue = Math.Max(0, value);
        this.FilledLength = (value == EmptyValue ? 0 : this.Digits);
        if (IsRightAligned) {
            back = Math.Min(back, Text.Length);
            end = Text.Length - back;
        }
        this.SetSelection(end, end);
    }

    protected void RaiseValueChanged() {
        if (ValueChanged != null)
            ValueChanged(Value);
    }

    /// <summary>
    /// Combines the entered digits with those of value and parses the result. When the result is
    /// not an integer, the current Value is returned instead.
    /// </summary>
    public int MergeValue(int value) {
        string text = OverlayDigits(value);
        int entered;
        if (int.TryParse(text, out entered))
            return entered;
        return Value;
    }

    /// <summary>
    /// Fills the not-yet-entered positions of Text with the matching digits of value padded to
    /// Digits. For a left-aligned field with prompts shown, Digits 4, entered 12 and value 3456,
    /// the result is 1256. Text is returned unchanged when its length differs from the padded
    /// value, e.g. when it is empty or when value has more digits than Digits.
    /// </summary>
    public string OverlayDigits(int value) {
        string srcText = Text;
        StringBuilder text = new StringBuilder(srcText);
        StringBuilder fmt = new StringBuilder(value.ToString("D" + Digits.ToString()));
        if (text.Length != fmt.Length)
            return Text;
        if (IsRightAligned) {
            for (int i = 0; i < text.Length - this.FilledLength; i++) {
                text[i] = fmt[i];
            }
        } else {
            for (int i = this.FilledLength; i < text.Length; i++) {
                text[i] = fmt[i];
            }
        }
        return text.ToString();
    }
    #endregion

    /// <summary>
    /// Snapshot of an IntegerSegment, taken by SaveState and applied by RestoreState.
    /// </summary>
    protected class State : AbstractSegment.SegmentState {
        public int FilledLength;
        public int DigitCount;
        public int CurrentValue;
        public int _maxValue;
        public int _minValue;
        public bool IsRightAligned;

        public State(IntegerSegment segment) : base(segment) {
            this.FilledLength = segment.FilledLength;
            this.DigitCount = segment._digits;
            this.CurrentValue = segment.CurrentValue;
            this._maxValue = segment._maxValue;
            this._minValue = segment._minValue;
            this.IsRightAligned = segment._isRightAligned;
        }
    }
}
