/*
 * Edits a signed decimal number as five segments kept in the base Fields collection in index
 * order: leading sign, integer digits, decimal separator, fraction digits and trailing sign. Typed
 * or pasted text goes through Insert or InsertWithSign. These filter the text, strip '+' and '-'
 * into a sign state, and hand the digits to ApplyInsert, which places them in the integer or
 * fraction segment; they then force a value of zero if none is left, apply the sign and raise
 * ValueChanged. SetText assigns whole text by trying each sign layout that ValueSign allows, while
 * SetValue formats a decimal into the segments. SaveState and RestoreState snapshot the segments
 * and sign so that a failed insert which also changed the sign can be rolled back.
 */
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using GrapeCity.Windows.Text;
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;
using System.Threading;
internal partial class SignedNumericEditor : FieldEditHost
{
    #region consts
    /// <summary>
    /// Caps how many nines MaxValue, MinValue and FormatValue put after the separator: the fraction
    /// gets at most MaxTotalDigits minus IntegerPart.MaxDigits digits. This keeps the built string
    /// within the 28 to 29 significant digits a decimal can hold.
    /// </summary>
    public static readonly int MaxTotalDigits = 28;
    public static readonly int MinimumSegmentLength = 1;

    /// <summary>
    /// These indices match the order in which the constructor adds the segments to Fields.
    /// ApplyInsert and NormalizeSelection use the literal segment numbers 1, 2 and 3, which must
    /// stay in step with these values.
    /// </summary>
    public const int LeadingSignIndex = 0;
    public const int IntegerIndex = 1;
    public const int SeparatorIndex = 2;
    public const int FractionIndex = 3;
    public const int TrailingSignIndex = 4;
    #endregion

    #region members
    /// <summary>
    /// Snapshot of the editor state.
    /// </summary>
    protected internal class SavedState : FieldEditHost.SegmentDocumentState
    {
        /// <summary>
        /// Besides the base segment state, captures the current sign and the ValueSign restriction.
        /// RestoreState writes both straight back into the fields, which skips the side effects of
        /// the CurrentSign and ValueSign setters.
        /// </summary>
        public SavedState(SignedNumericEditor editor)
            : base(editor)
        {
            Sign = editor._sign;
            ValueSign = editor._valueSign;
        }

        /// <summary>
        /// The sign of the value.
        /// </summary>
        public SignState Sign;
        /// <summary>
        /// Gets or sets a value indicating the type of sign symbol that is allowed in this editor.
        /// </summary>
        public GrapeCity.Wpf.SpreadSheet.CellType.Editors.ValueSignControl ValueSign;
    }

    /// <summary>
    /// The two sign segments only display the sign. The numeric sign itself lives in _sign and is
    /// copied into both of them by the CurrentSign setter.
    /// </summary>
    private SignSegment _leadingSign;
    private IntegerPartSegment _integerPart;
    private DecimalSeparatorSegment _separator;
    private FractionPartSegment _fractionPart;
    private SignSegment _trailingSign;
    private SignState _sign = SignState.Positive;
    private ValueSignControl _valueSign;
    /// <summary>
    /// Defaults to false, so Remove never empties the editor until a caller turns this on.
    /// </summary>
    private bool _isClearable;
    #endregion

    #region constructor
    public SignedNumericEditor()
    {
      // The leading sign is built with the current thread culture's negative sign text, and the
      // trailing sign with empty texts.
      _leadingSign = new SignSegment(string.Empty, Thread.CurrentThread.CurrentCulture.NumberFormat.NegativeSign, SignState.Positive);
      _integerPart = new IntegerPartSegment(this);
      _separator = new DecimalSeparatorSegment(this);
      _fractionPart = new FractionPartSegment(this);
      _trailingSign = new SignSegment(string.Empty, string.Empty, SignState.Positive);
      // Adding inside BeginUpdate and EndUpdate puts the segments in Fields in the order of the
      // index constants. SetSign has to run after this, because the CurrentSign setter writes into
      // LeadingSign and TrailingSign.
      Fields.BeginUpdate();
      Fields.Add(_leadingSign);
      Fields.Add(_integerPart);
      Fields.Add(_separator);
      Fields.Add(_fractionPart);
      Fields.Add(_trailingSign);
      Fields.EndUpdate();
      SetSign(SignState.Positive);
      MoveToDefaultSelection();
    }
    #endregion

    public SignSegment LeadingSign
    {
      get { return _leadingSign; }
    }

    public IntegerPartSegment IntegerPart
    {
      get { return _integerPart; }
    }

    public DecimalSeparatorSegment Separator
    {
      get { return _separator; }
    }

    public FractionPartSegment FractionPart
    {
      get { return _fractionPart; }
    }

    public SignSegment TrailingSign
    {
      get { return _trailingSign; }
    }

    /// <summary>
    /// Gets the sign of the current value.
    /// </summary>
    public SignState CurrentSign
    {
      get { return _sign; }
      private set
      {
        // When the sign changes, both sign segments are updated. NormalizeSelection runs in either
        // branch, so the caret is moved off the sign and separator segments even when the sign is
        // unchanged.
        if (value != _sign)
        {
          _sign = value;
          LeadingSign.Sign = value;
          TrailingSign.Sign = value;
          NormalizeSelection();
        }
        else
        {
          NormalizeSelection();
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating the type of sign symbol that is allowed in this editor.
    /// </summary>
    public ValueSignControl ValueSign
    {
      get { return _valueSign; }
      set
      {
        // Narrowing to one sign zeroes a nonzero value of the opposite sign, then forces the sign.
        // For example, switching to Positive while the editor holds -3 leaves it showing 0 with a
        // positive sign. An empty editor gets sign None instead. Switching to Default only stores
        // the new setting.
        if (value != ValueSign)
        {
          _valueSign = value;
          decimal? dValue = Value;
          if (value == ValueSignControl.Negative)
          {
            if (dValue.HasValue)
            {
              // Because Value already carries the sign, checking CurrentSign together with a
              // nonzero value catches exactly the case where the digits belong to the wrong sign.
              // Zero is kept as it is.
              if (this.CurrentSign == SignState.Positive && dValue.Value != default)
                SetNumericValue(0, false);
              this.CurrentSign = SignState.Negative;
            }
            else
            {
              this.CurrentSign = SignState.None;
            }
          }
          else if (value == ValueSignControl.Positive)
          {
            if (dValue.HasValue)
            {
              if (this.CurrentSign == SignState.Negative && dValue.Value != default)
                SetNumericValue(0, false);
              this.CurrentSign = SignState.Positive;
            }
            else
            {
              this.CurrentSign = SignState.None;
            }
          }
        }
      }
    }

    public decimal? Value
    {
      get
      {
        // The result is null whenever the integer part has no value, even if fraction digits
        // exist. Fraction digits count only while the decimal point is shown. If the integer part
        // yields 12 and the fraction part yields 0.5, the sum is 12.5, which becomes -12.5 under a
        // negative sign.
        decimal? dValue = null;

        var iValue = IntegerPart.Value;
        if (iValue != null)
        {
          dValue = iValue;

          if (Separator.DecimalPointShown)
          {
            var dValue1 = FractionPart.Value;
            if (dValue1 != null)
              dValue = dValue + dValue1;
          }
        }

        return (dValue != null && this.CurrentSign == SignState.Negative) ? (decimal?)decimal.Negate(dValue.Value) : dValue;
      }
    }

    public decimal MaxValue
    {
      get
      {
        // A negative-only editor tops out at zero, with its scale set to FractionPart.Length; for
        // a length of 2 this is 0.00.
        if (ValueSign == ValueSignControl.Negative)
          return new decimal((int)0, 0, 0, false, (byte)FractionPart.Length);

        // Builds the largest typed number as text in the invariant culture. With
        // IntegerPart.MaxDigits 5 and FractionPart.MaxDigits 2 the text is "+99999.99". If parsing
        // fails, it falls back to the decimal whose three 32-bit parts are all ones, which is
        // decimal.MaxValue.
        NumberFormatInfo f = CultureInfo.InvariantCulture.NumberFormat;
        string s = f.PositiveSign + new string('9', IntegerPart.MaxDigits)
          + f.NumberDecimalSeparator
          + new string('9', Math.Min(MaxTotalDigits - IntegerPart.MaxDigits, FractionPart.MaxDigits)) ;

        decimal d;
        if (decimal.TryParse(s, NumberStyles.Number, f, out d))
          return d;
        return new decimal(-1, -1, -1, false, 0);
      }
    }

    public decimal MinValue
    {
      get
      {
        // Mirrors MaxValue. A positive-only editor bottoms out at zero, and otherwise the text is
        // the negated run of nines, such as "-99999.99". The fallback has every bit set and a
        // negative sign, which is decimal.MinValue.
        if (ValueSign == ValueSignControl.Positive)
          return new decimal((int)0, 0, 0, false, (byte)FractionPart.Length);

        NumberFormatInfo f = CultureInfo.InvariantCulture.NumberFormat;
        string s = f.NegativeSign + new string('9', IntegerPart.MaxDigits)
          + f.NumberDecimalSeparator
          + new string('9', Math.Min(MaxTotalDigits - IntegerPart.MaxDigits, FractionPart.MaxDigits));

        decimal d;
        if (decimal.TryParse(s, NumberStyles.Number, f, out d))
          return d;
        return new decimal(-1, -1, -1, true, 0);
      }
    }


    public bool IsClearable
    {
      get { return _isClearable; }
      set { _isClearable = value; }
    }
    #region overrides properties

    public override bool IsReadOnly
    {
      // Reads the read-only flag kept in the base class field.
      get { return this._isReadOnly; }
      protected set { }
    }

    public override CharPosition DefaultSelection
    {
      // The default caret sits at the end of the integer digits, right before the decimal
      // separator.
      get { return new CharPosition(1, this._integerPart.Length); }
    }
    #endregion

    #region overrides methods
    public override OperationResult Insert(ref string text)
    {
      OperationResult result = OperationResult.Success;
      // Keeps digits, sign characters and the first decimal separator, and drops group separators.
      // If nothing survives, the result is Fail, plus HasInvalid when the input was not empty. If
      // anything was dropped, the cleaned text replaces the input and the result starts as
      // HasInvalid.
      string t = FilterInput(text, true, true, false);
      if (string.IsNullOrEmpty(t))
      {
        result = OperationResult.Fail;
        if (!string.IsNullOrEmpty(text))
          result |= OperationResult.HasInvalid;
        return result;
      }
      else
      {
        if (t != text)
        {
          text = t;
          result = OperationResult.HasInvalid;
        }
      }
      if (this._isReadOnly)
        this.HideLiterals();

      // ExtractSign removes every '+' and '-', and the last one seen sets the sign. Its result is
      // merged only when a sign character was actually removed.
      var sign = this.CurrentSign;
      OperationResult signResult;
      bool signChanged = this.ExtractSign(ref text, ref sign, out signResult);
      if (signChanged)
        result |= signResult;

      if (!string.IsNullOrEmpty(text))
      {
        // The state is saved before the digits are applied. If the input carried a sign but its
        // digits fail, the digits are rolled back and Fail is cleared, so a typed sign alone still
        // counts as success. For example, "-" on its own empties the text, skips ApplyInsert and
        // only flips the sign.
        object obj1 = this.SaveState();
        result |= this.ApplyInsert(ref text, false, false);
        if (signChanged && (result & OperationResult.Fail) == OperationResult.Fail)
        {
          this.RestoreState(obj1);
          result &= ~OperationResult.Fail;
        }
      }

      // An editor that is still empty after the insert is given zero, so a sign typed into a blank
      // editor has digits to sit next to. Sign None becomes Positive for the same reason.
      if (!this.Value.HasValue)
        this.SetNumericValue(0, false);

      this.SetSign(sign == SignState.None ? SignState.Positive : sign);
      result |= this.RaiseEdit(null);
      return result;
    }

    public override OperationResult InsertWithSign(ref string a)
    {

      OperationResult result = OperationResult.Success;
      // Unlike Insert, invalid input is judged with group separators kept. Pasting "1,234" is
      // therefore not flagged HasInvalid, even though the separators are then stripped from a.
      string t = FilterInput(a, true, true, false);
      if (string.IsNullOrEmpty(t))
      {
        result = OperationResult.Fail;
        if (!string.IsNullOrEmpty(a))
          result |= OperationResult.HasInvalid;
        return result;
      }
      else
      {
        if (FilterInput(a, true, true, true) != a)
          result = OperationResult.HasInvalid;
        a = t;
      }
      if (this._isReadOnly)
        this.HideLiterals();

      // e is true when the input has no digits or separator, only signs. f is true when the whole
      // text is selected. Replacing a full selection with digits starts from Positive, so typing 5
      // over a selected -12 gives 5 rather than -5, while typing just "-" keeps the current sign
      // before ExtractSign applies the new one.
      var e = string.IsNullOrEmpty(FilterInput(a, false, true, false));
      var f = Text == SelectedText;
      var sign = f && !e ? SignState.Positive : this.CurrentSign;
      OperationResult signResult;
      bool signChanged = this.ExtractSign(ref a, ref sign, out signResult);
      if (signChanged)
        result |= signResult;

      if (!string.IsNullOrEmpty(a))
      {
        object obj1 = this.SaveState();
        result |= this.ApplyInsert(ref a, true, false);
        if (signChanged && (result & OperationResult.Fail) == OperationResult.Fail)
        {
          this.RestoreState(obj1);
          result &= ~OperationResult.Fail;
        }
      }

      if (!this.Value.HasValue)
        this.SetNumericValue(0, false);

      this.SetSign(sign == SignState.None ? SignState.Positive : sign);
      result |= this.RaiseEdit(null);
      return result;
    }
    
    public override OperationResult Remove()
    {
      // With a collapsed caret nothing is deleted. The call only empties a clearable editor whose
      // integer and fraction digits are all zeros at their minimum lengths and whose separator is
      // hidden or whose fraction has a minimum length. Success is returned either way.
      if (SelectionStart == SelectionEnd)
      {
        if (IsClearable && IntegerPart.Digits.Length == IntegerPart.MinDigits && string.IsNullOrEmpty(IntegerPart.Digits.TrimStart('0')) &&
          FractionPart.CurrentLength == FractionPart.MinDigits && string.IsNullOrEmpty(FractionPart.Digits.TrimEnd('0')))
        {
          if (Separator.CurrentLength == 0 || FractionPart.MinDigits > 0)
          {
            this.Clear();
            return OperationResult.Success;
          }
        }
        return OperationResult.Success;
      }
      else if (_isReadOnly)
      {
        this.HideLiterals();
        return OperationResult.Success;
      }
      else if (IsClearable && IntegerPart.Digits.Length == IntegerPart.MinDigits && string.IsNullOrEmpty(IntegerPart.Digits.TrimStart('0')) &&
        FractionPart.CurrentLength == FractionPart.MinDigits && string.IsNullOrEmpty(FractionPart.Digits.TrimEnd('0')))
      {
        if (Separator.CurrentLength == 0 || FractionPart.MinDigits > 0)
        {
          this.Clear();
          return OperationResult.Success;
        }
      }
      // Selecting all text in a clearable editor empties it. Without IsClearable, a full selection
      // resets the sign to Positive and the digits are then deleted segment by segment.
      if (IsClearable && SelectedText == Text && !string.IsNullOrEmpty(Text))
      {
        Clear();
        return OperationResult.Success;
      }
      if (SelectedText == Text)
      {
        SetSign(SignState.Positive);
      }
      OperationResult result = OperationResult.Success;
      // Selection ends on a sign or separator segment are moved onto digits. If both ends land on
      // the same spot, for instance when only the leading sign was selected, nothing is left to
      // delete and the result is Fail.
      NormalizeSelection();

      if (this.SelectionStart == this.SelectionEnd)
        return OperationResult.Fail;

      CharPosition s = this.SelectionStart < this.SelectionEnd ? this.SelectionStart : this.SelectionEnd;
      CharPosition e = this.SelectionStart < this.SelectionEnd ? this.SelectionEnd : this.SelectionStart;
      // Each touched segment removes its own selected part, working from the end segment back to
      // the start segment. The caret then collapses to the start segment at that segment's own
      // selection end.
      for (int i = e.SegmentIndex; i >= s.SegmentIndex; i--)
      {
        result |= Fields[i].Remove();
      }

      result |= this.RaiseEdit(null);
      CharPosition si = new CharPosition(s.SegmentIndex, Fields[s.SegmentIndex].SelectionEnd);
      this.SetRawSelection(si, si);
      return result;
    }

    public override void Clear()
    {
      // Sign None together with emptied digit and separator segments is the editor's blank state.
      // SetText and SetNumericValue also start from it.
      this.CurrentSign = SignState.None;
      _fractionPart.Clear();
      _separator.Clear();
      _integerPart.Clear();
      MoveToDefaultSelection();
    }

    public override OperationResult SetText(ref string value)
    {
      if (this._isReadOnly)
        this.HideLiterals();

      // Empty or null text clears the editor and counts as success. Each accepted path empties
      // value to mark the text as fully consumed.
      if (string.IsNullOrEmpty(value))
      {
        this.Clear();
        return OperationResult.Success;
      }

      OperationResult result;
      // Tries the positive layout, then the negative one, each only when ValueSign allows it, then
      // the sign-free layout. If all three fail, the last attempt has left the editor cleared with
      // sign None.
      if (ValueSign == ValueSignControl.Positive || ValueSign == ValueSignControl.Default)
      {
        result = this.TrySetText(value, SignState.Positive);
        if (result == OperationResult.Success)
        {
          value = string.Empty;
          return result;
        }
      }
      if (ValueSign == ValueSignControl.Negative || ValueSign == ValueSignControl.Default)
      {
        result = this.TrySetText(value, SignState.Negative);
        if (result == OperationResult.Success)
        {
          value = string.Empty;
          return result;
        }
      }
      result = this.TrySetText(value, SignState.None);
      if (result == OperationResult.Success)
      {
        value = string.Empty;
        return result;
      }
      return OperationResult.Fail;
    }

    private OperationResult TrySetText(string value, SignState type)
    {
      value = value ?? string.Empty;

      // Clearing first and setting the sign makes the sign segments show the candidate's sign
      // text, so it can be matched against value. For None, the text matches only when it equals
      // the cleared editor's own text.
      this.Clear();

      this.SetSign(type);
      string pureValue = value;
      if (type == SignState.None)
      {
        if (pureValue == Text)
          return OperationResult.Success;
        else
          return OperationResult.Fail;
      }
      // The leading and trailing sign texts must wrap the value exactly. Any leftover character
      // that is not a digit, group separator or the first decimal separator fails the check at the
      // next step, and so does any sign character.
      if (pureValue.StartsWith(this._leadingSign.Text))
        pureValue = pureValue.Substring(this._leadingSign.Length);
      else
        return OperationResult.Fail;
      if (pureValue.EndsWith(this._trailingSign.Text))
        pureValue = pureValue.Substring(0, pureValue.Length - this._trailingSign.Length);
      else
        return OperationResult.Fail;

      string checkedValue = this.FilterInput(pureValue, false, true, true);
      if (checkedValue != pureValue)
        return OperationResult.Fail;

      // Group separators are dropped, and the digits are split at the decimal separator into the
      // integer and fraction segments.
      pureValue = this.FilterInput(pureValue, false, true, false);
      OperationResult result = OperationResult.Success;
      int index = pureValue.IndexOf(this._separator.DecimalSeparator);
      if (index != -1)
      {
        string left = pureValue.Substring(0, index);
        string separator = this.Separator.DecimalSeparator.ToString();
        string right = pureValue.Substring(index + 1);
        result |= this._integerPart.SetText(ref left);
        result |= this._separator.SetText(ref separator);
        result |= this._fractionPart.SetText(ref right);
      }
      else
      {
        result |= this._integerPart.SetText(ref pureValue);
      }

      // The rebuilt text must equal the input character for character. Input that the segments
      // render differently, such as misplaced group separators or truncated digits, is rejected.
      if (value != this.Text)
        return OperationResult.Fail;

      if (result == OperationResult.Success)
      {
        this.MoveToDefaultSelection();
        return result;
      }

      return OperationResult.Fail;
    }
#endregion

#region core methods
    /// <summary>
    /// Inserts the given text at the current selection.
    /// </summary>
    /// <remarks>The text may be rejected if it does not pass the validation rules.
    /// If accepted, the insertion point is moved behind the inserted text.</remarks>
    protected override OperationResult ApplyInsert(ref string value, bool isDeleting, bool isCompleting)
    {
      if (string.IsNullOrEmpty(value))
        return OperationResult.Success;

      OperationResult result = OperationResult.Success;
      // The decimal separator is accepted only when the fraction can hold digits and one of three
      // things is true: the separator is hidden, the separator itself is selected, or, outside a
      // delete, a lone separator is typed at a collapsed caret. Otherwise it is filtered out, so
      // with the point already shown, "1.5" typed in the integer part becomes "15" with
      // HasInvalid.
      string t = FilterInput(value, false, this.FractionPart.MaxDigits > 0 && (!this.Separator.DecimalPointShown || this.Separator.SelectionStart != this.Separator.SelectionEnd ||
                                                                 (!isDeleting && this.SelectionStart == this.SelectionEnd && value == this.Separator.DecimalSeparator.ToString())), false);
      if (string.IsNullOrEmpty(t))
      {
        if (!string.IsNullOrEmpty(value))
          return OperationResult.HasInvalid | OperationResult.Fail;
        return OperationResult.Fail;
      }

      if (t != value)
        result |= OperationResult.HasInvalid;

      this.NormalizeSelection();
      CharPosition cpS = this.SelectionEnd;
      // Counts the integer characters after the caret. It is used at the end to keep the caret the
      // same distance from the end of the integer text after regrouping changes its length.
      int iDiff = this._integerPart.Length - Math.Max(this._integerPart.SelectionStart, this._integerPart.SelectionEnd);
      // A selection is first deleted from the fraction, the separator and the integer part. The
      // caret then goes to the start of the old selection, at that segment's new selection end.
      if (SelectionStart != SelectionEnd)
      {
        result |= this._fractionPart.RemoveSelection(true);
        result |= this._separator.Remove();
        result |= this._integerPart.RemoveSelection(true);
        cpS = SelectionStart < SelectionEnd ? SelectionStart : SelectionEnd;
        cpS.Offset = Fields[cpS.SegmentIndex].SelectionEnd;
      }
      
      int separatorIndex = t.IndexOf(this.Separator.DecimalSeparator);
      if (separatorIndex != -1)
      {
        // In an empty editor the input is split at the separator. Integer digits beyond MaxDigits
        // are cut and flagged HasUnprocessedInput, and an overlong fraction is flagged the same
        // way. For "12.345" with two fraction digits, the integer becomes 12 and the fraction
        // overflow is reported.
        if (!this.Value.HasValue)
        {
          string integerText = t.Substring(0, separatorIndex);
          string fractionText = t.Substring(separatorIndex + 1);
          OperationResult integerResult = OperationResult.Success;
          if (integerText.Length > _integerPart.MaxDigits)
          {
            integerText = integerText.Substring(0, _integerPart.MaxDigits);
            integerResult |= OperationResult.HasUnprocessedInput;
          }
          integerResult |= this._integerPart.SetText(ref integerText);
          this._separator.DecimalPointShown = true;

          bool isTooLong = false;
          if (fractionText.Length > this._fractionPart.MaxDigits)
          {
            isTooLong = true;
          }
          OperationResult fractionResult = this._fractionPart.SetText(ref fractionText);
          if (isTooLong)
          {
            fractionResult |= OperationResult.HasUnprocessedInput;
          }
          result |= this.CombineResults(integerResult, fractionResult);
          // The caret goes into the fraction, after the typed fraction digits but no further than
          // the fraction's length.
          cpS = new CharPosition(3, Math.Min(t.Length - separatorIndex - 1, this._fractionPart.Length));
        }
        else
        {
          // Typing the separator inside existing digits splits the integer text at the caret. With
          // "1,234" and the caret after "1,2", the integer becomes 12 and the fraction 34, and
          // group separators are dropped from both halves.
          if (!this.Separator.DecimalPointShown)
          {
            string s = this._integerPart.Text;
            string left = this.FilterInput(s.Substring(0, this._integerPart.SelectionEnd), false, false, false);
            string right = this.FilterInput(s.Substring(this._integerPart.SelectionEnd), false, false, false);
            result |= this._integerPart.SetText(ref left);
            this._separator.DecimalPointShown = true;
            result |= this._fractionPart.SetText(ref right);
          }
          string s1 = t.Substring(0, separatorIndex);
          OperationResult r1 = this._integerPart.InsertDigits(ref s1, isDeleting);
          if (t.Length > separatorIndex + 1)
          {
            string fractionInput = t.Substring(separatorIndex + 1);
            OperationResult r2 = this._fractionPart.InsertDigits(ref fractionInput, isDeleting);
            result |= this.CombineResults(r1, r2);
          }
          else
          {
            result |= r1;
            this._fractionPart.SetSelection(0, 0);
          }
          cpS = new CharPosition(3, this._fractionPart.SelectionEnd);
        }
      }
      else
      {
        // Digits without a separator go to the integer part when the caret is on the integer or
        // leading sign segments, or at the very start of the separator. Any other caret position
        // sends them to the fraction.
        if (cpS.SegmentIndex <= 1 || (cpS.SegmentIndex == 2 && cpS.Offset == 0))
        {
          result |= this.IntegerPart.InsertDigits(ref t, isDeleting);
          cpS = new CharPosition(1, this.IntegerPart.SelectionEnd);
        }
        else
        {
          result |= this.FractionPart.InsertDigits(ref t, isDeleting);
          cpS = new CharPosition(3, this.FractionPart.SelectionEnd);
        }
      }

      this._integerPart.Refresh();
      this._fractionPart.Refresh();
      // Keeps the caret at least iDiff characters from the integer's end. For example, if iDiff is
      // 3 and the integer text grows to 6 characters, the caret is at offset 3 or beyond.
      if (cpS.SegmentIndex == 1)
        cpS.Offset = Math.Max(cpS.Offset, this._integerPart.Length - iDiff);
      SetRawSelection(cpS, cpS);
      value = string.Empty;

      return result;
    }

    private OperationResult CombineResults(OperationResult integerResult, OperationResult fractionResult)
    {
      var result = OperationResult.Success;
      // Flags from both parts are combined. When only one part failed, Fail is dropped, so a
      // partial insert counts as success. For example, integer Fail|HasUnprocessedInput with
      // fraction Success gives HasUnprocessedInput.
      if ((integerResult & OperationResult.Fail) == OperationResult.Fail && (fractionResult & OperationResult.Fail) == OperationResult.Fail)
      {
        result = integerResult | fractionResult;
      }
      else if ((integerResult & OperationResult.Fail) == OperationResult.Fail ||
               (fractionResult & OperationResult.Fail) == OperationResult.Fail)
      {
        result |= (integerResult | fractionResult) & ~OperationResult.Fail;
      }
      else
      {
        result = integerResult | fractionResult;
      }
      return result;
    }

    /// <summary>
    /// The typing flag is ignored.
    /// </summary>
    public override OperationResult InsertWithSign(ref string a, bool isTyping)
    {
      return InsertWithSign(ref a);
    }

    /// <summary>
    /// Keeps ASCII digits. Group separators are kept only when isNotTrimStartZero is set, only the
    /// first decimal separator is kept and only when isSupportDecimal is set, and '+' and '-' are
    /// kept only when isSupportSign is set. Everything else is dropped. The group separator is
    /// tested before the decimal separator, so if the two are the same character it counts as a
    /// group separator. With ',' and '.', ("1,2a.3.4", false, true, false) gives "12.34".
    /// </summary>
    private string FilterInput(string value, bool isSupportSign, bool isSupportDecimal, bool isNotTrimStartZero)
    {
      string result;

      if (string.IsNullOrEmpty(value))
        return string.Empty;

      StringBuilder result2 = new StringBuilder();
      foreach (char c in value)
      {
        if ((c >= '0' && c <= '9'))
        {
          result2.Append(c);
          continue;
        }
        else if (c == this.IntegerPart.GroupSeparator)
        {
          if (isNotTrimStartZero)
            result2.Append(c);
          continue;
        }
        else if (c == this.Separator.DecimalSeparator)
        {
          if (isSupportDecimal)
          {
            result2.Append(c);
            isSupportDecimal = false;
          }
          continue;
        }
        else if (c == '+')
        {
          if (isSupportSign)
            result2.Append(c);
          continue;
        }
        else if (c == '-')
        {
          if (isSupportSign)
            result2.Append(c);
          continue;
        }
      }

      result = result2.ToString();

      return result;
    }

    /// <summary>
    /// Read-only editors keep their selection as it is. Otherwise an end before the integer part
    /// goes to its start. An end past the fraction goes to the end of the fraction, or of the
    /// integer when the point is hidden. An end on the separator goes to the end of the integer at
    /// offset 0, or to the start of the fraction otherwise.
    /// </summary>
    private void NormalizeSelection()
    {
      if (IsReadOnly)
        return;

      CharPosition cpS = this.SelectionStart;
      CharPosition cpE = this.SelectionEnd;
      if (cpS.SegmentIndex < 1)
        cpS = new CharPosition(1, 0);
      else if (cpS.SegmentIndex > 3)
      {
        if (this._separator.DecimalPointShown)
          cpS = new CharPosition(3, this._fractionPart.Length);
        else
          cpS = new CharPosition(1, this._integerPart.Length);
      }
      else if (cpS.SegmentIndex == 2)
      {
        if (cpS.Offset == 0)
          cpS = new CharPosition(1, this._integerPart.Length);
        else
          cpS = new CharPosition(3, 0);
      }
      if (cpE.SegmentIndex < 1)
        cpE = new CharPosition(1, 0);
      else if (cpE.SegmentIndex > 3)
      {
        if (this._separator.DecimalPointShown)
          cpE = new CharPosition(3, this._fractionPart.Length);
        else
          cpE = new CharPosition(1, this._integerPart.Length);
      }
      else if (cpE.SegmentIndex == 2)
      {
        if (cpE.Offset == 0)
          cpE = new CharPosition(1, this._integerPart.Length);
        else
          cpE = new CharPosition(3, 0);
      }
      if (cpS != SelectionStart || cpE != SelectionEnd)
         SetRawSelection(cpS, cpE);
    }

    /// <summary>
    /// Every '+' and '-' is stripped, and the last one sets sign. A ValueSign restriction then
    /// forces its own sign and reports HasInvalid if the requested one disagreed. The method
    /// returns true only when sign characters were removed, and value is replaced only in that
    /// case.
    /// </summary>
    protected bool ExtractSign(ref string value, ref SignState sign, out OperationResult result)
    {
      result = OperationResult.Success;
      if (string.IsNullOrEmpty(value))
        return false;

      var sb = new StringBuilder();
      foreach (char chr in value)
      {
        if (chr == '-')
        {
          sign = SignState.Negative;
        }
        else if (chr == '+')
        {
          sign = SignState.Positive;
        }
        else
        {
          sb.Append(chr);
        }
      }

      if (ValueSign == ValueSignControl.Positive)
      {
        if (sign == SignState.Negative)
          result = OperationResult.HasInvalid;
        sign = SignState.Positive;
      }
      else if (ValueSign == ValueSignControl.Negative)
      {
        if (sign == SignState.Positive)
          result = OperationResult.HasInvalid;
        sign = SignState.Negative;
      }

      string removed = sb.ToString();
      if (removed != value)
      {
        value = removed;
        return true;
      }

      return false;
    }

    /// <summary>
    /// None is always applied. Any other sign is taken as given under Default, but replaced by the
    /// only allowed sign when ValueSign is restricted.
    /// </summary>
    public void SetSign(SignState type)
    {
      if (type == SignState.None)
      {
        this.CurrentSign = SignState.None;
        return;
      }
      if(ValueSign == ValueSignControl.Default)
      {
        this.CurrentSign = type;
      }
      else if (ValueSign == ValueSignControl.Negative)
      {
        this.CurrentSign = SignState.Negative;
      }
      else if (ValueSign == ValueSignControl.Positive)
      {
        this.CurrentSign = SignState.Positive;
      }
    }

    public OperationResult SetValue(decimal? value, bool isSetStartZero)
    {
      if (value != null)
      {
        // Rejects a value of the wrong sign before anything is changed, so -2.5 under a
        // positive-only setting fails and leaves the editor untouched. Zero passes under every
        // setting.
        if (value > default(decimal) && ValueSign == ValueSignControl.Negative)
          return OperationResult.Fail;
        else if (value < default(decimal) && ValueSign == ValueSignControl.Positive)
          return OperationResult.Fail;
      }

      bool result = this.SetNumericValue(value, isSetStartZero);

      if (result)
      {
        if (value != null)
        {
          // Zero and positive values get Positive, negative values get Negative, and null gets
          // None.
          if (value >= 0)
            SetSign(SignState.Positive);
          else
            SetSign(SignState.Negative);
        }
        else
        {
          SetSign(SignState.None);
        }

        return OperationResult.Success;
      }

      return OperationResult.Fail;
    }

    public bool SetNumericValue(decimal? value, bool isSetStartZero)
    {
      // The segments are emptied before formatting, so a null value leaves the editor blank and
      // still returns true. The sign is left to the caller.
      this._fractionPart.Clear();
      this._separator.Clear();
      this._integerPart.Clear();

      if (value == null)
        return true;

      OperationResult result = SetNumericText(value, isSetStartZero);
      if (result == OperationResult.Success)
      {
        this.MoveToDefaultSelection();
        return true;
      }

      return false;
    }
    
    private OperationResult SetNumericText(decimal? value, bool isSetStartZero)
    {
      OperationResult result = OperationResult.Success;
      // Rounds to the fraction's digit count, away from zero, so 2.345 with two digits becomes
      // 2.35. The absolute value is formatted with the current culture, and the sign is applied
      // separately by the caller.
      decimal dValue = decimal.Round(value.Value, this._fractionPart.MaxDigits, MidpointRounding.AwayFromZero);
      int fractionMaxDigits = this.FractionPart.MaxDigits;
      string s = Math.Abs(dValue).ToString(CultureInfo.CurrentCulture);
      int decimalIndex = s.IndexOf(Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator[0]);

      if (decimalIndex != -1)
      {
        string left = s.Substring(0, decimalIndex);
        // Leading zeros are trimmed unless start zeros are wanted and the integer can hold digits.
        // The integer of 0.5 thus becomes empty text.
        if (!isSetStartZero || this.IntegerPart.MaxDigits <= 0)
        {
          left = left.TrimStart('0');
        }
        string middle = this.Separator.DecimalSeparator.ToString();
        string right = s.Substring(decimalIndex + 1);
        result |= _integerPart.SetText(ref left);
        // If setting the integer text lowered FractionPart.MaxDigits below its value on entry, the
        // whole method runs again so the rounding uses the smaller count. Otherwise the separator
        // and fraction texts are set.
        if (this._fractionPart.MaxDigits < fractionMaxDigits)
        {
           result |= SetNumericText(value, isSetStartZero);
        }
        else
        {
          result |= this._separator.SetText(ref middle);
          result |= this._fractionPart.SetText(ref right);
        }
      }
      else
      {
        string splicingValue = s;
        if (!isSetStartZero || this.IntegerPart.MaxDigits <= 0)
        {
          splicingValue = splicingValue.TrimStart('0');
        }
        result |= this._integerPart.SetText(ref splicingValue);
      }
      return result;
    }

    public override string GetSelectedText(bool isAllowClear)
    {
      if (this.SelectionStart == this.SelectionEnd)
        return string.Empty;

      // Read-only editors, or calls that disallow clearing, use the base text. Otherwise only the
      // selected integer, separator and fraction characters are joined, without sign text or group
      // separators, so a selection over "1,234.5" yields "1234.5".
      if (this.IsReadOnly || !isAllowClear)
        return base.GetSelectedText(isAllowClear);

      StringBuilder sb = new StringBuilder();
      sb.Append(this._integerPart.SelectedText.Replace(this._integerPart.GroupSeparator.ToString(), ""));
      sb.Append(this._separator.SelectedText);
      sb.Append(this._fractionPart.SelectedText);

      return sb.ToString();
    }
    #endregion

    #region other methods

    
    /// <summary>
    /// Builds the text that repeats the given char in every digit position, with the sign patterns and separators.
    /// </summary>
    /// <param name="chr">The char.</param>
    /// <param name="type">The sign State.</param>
    /// <returns></returns>
    public string FormatValue(char chr, SignState type)
    {
      // Fills every digit position with chr. The sign patterns are added only for Positive and
      // Negative, and the fraction length is capped like in MaxValue. For '9', five integer digits
      // grouped by 3 with ',', two fraction digits and empty patterns, the text is "99,999.99".
      StringBuilder sb = new StringBuilder();
      switch (type)
      {
        case SignState.Positive:
          sb.Append(this.LeadingSign.PositivePattern);
          break;
        case SignState.Negative:
          sb.Append(this.LeadingSign.NegativePattern);
          break;
      }
      sb.Append(InsertGroupSeparators(new string(chr, this.IntegerPart.MaxDigits), this.IntegerPart.GroupSizes, this.IntegerPart.GroupSeparator)); 
      var dii = Math.Min(this.FractionPart.MaxDigits, MaxTotalDigits - this.IntegerPart.MaxDigits);
      if (dii > 0)
      {
        sb.Append(this.Separator.DecimalSeparator);
        sb.Append(new string(chr, dii));
      }
      switch (type)
      {
        case SignState.Positive:
          sb.Append(this.TrailingSign.PositivePattern);
          break;
        case SignState.Negative:
          sb.Append(this.TrailingSign.NegativePattern);
          break;
      }
      return sb.ToString();
    }
    #endregion

    #region event handlers

    /// <summary>
    /// Changes to the Fields collection are deliberately given no handling here.
    /// </summary>
    protected override void OnItemsChanged(object x, NotifyCollectionChangedEventArgs y)
    {
    }
    #endregion

    #region static methods
    /// <summary>
    /// Returns true when either string is null or empty, or when no character of value2 appears in
    /// value1.
    /// </summary>
    internal static bool HasNoCommonChars(string value1, string value2)
    {
      if (string.IsNullOrEmpty(value1) || string.IsNullOrEmpty(value2))
        return true;

      for (int i = 0; i < value2.Length; i++)
      {
        for (int j = 0; j < value1.Length; j++)
        {
          if (value2[i] == value1[j])
            return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Returns false when either string is null or empty. Otherwise returns true only if every
    /// character of value2 appears somewhere in value1, so ("0123456789", "12a") gives false.
    /// </summary>
    internal static bool HasOnlyCharsFrom(string value1, string value2)
    {
      if (string.IsNullOrEmpty(value1) || string.IsNullOrEmpty(value2))
        return false;

      bool isInclude = false;
      for (int i = 0; i < value2.Length; i++)
      {
        isInclude = false;
        for (int j = 0; j < value1.Length; j++)
        {
          if (value2[i] == value1[j])
            isInclude = true;
        }
        if (!isInclude)
          return false;
      }
      return true;
    }

    /// <summary>
    /// Group sizes are counted from the right. Every size but the last is used once, and the last
    /// repeats until the start of the text. A null or empty size list, a zero symbol, or a zero
    /// last size stops further grouping.
    /// </summary>
    internal static string InsertGroupSeparators(string value, int[] separator, char symbol)
    {
      if (string.IsNullOrEmpty(value))
      {
        return string.Empty;
      }
      if (separator == null || separator.Length == 0 || symbol == 0)
      {
        return value;
      }
      StringBuilder allText = new StringBuilder(value);
      if (separator.Length > 0 && allText.Length > 0)
      {
        // Inserting from right to left leaves the lower indices valid. "1234567" with sizes [3]
        // becomes "1,234,567", and "12345678" with sizes [3, 2] becomes "1,23,45,678".
        int itemStart = allText.Length;
        for (int i = 0; i < separator.Length - 1; i++)
        {
          itemStart -= separator[i];
          if (itemStart <= 0)
            break;
          allText.Insert(itemStart, symbol);
        }
        if (itemStart > 0)
        {
          int lastInterval = separator[separator.Length - 1];
          if (lastInterval > 0)
          {
            itemStart -= lastInterval;
            while (itemStart > 0)
            {
              allText.Insert(itemStart, symbol);
              itemStart -= lastInterval;
            }
          }
        }
      }
      return allText.ToString();
    }
    #endregion

    #region override
    public override object SaveState()
    {
      return new SignedNumericEditor.SavedState(this);
    }

    public override void RestoreState(object obj1)
    {
      base.RestoreState(obj1);
      var state = obj1 as SignedNumericEditor.SavedState;
      if (state != null)
      {
        this._valueSign = state.ValueSign;
        this._sign = state.Sign;
      }
    }
    #endregion

    #region event

    public event EventHandler<TextOperationEventArgs> ValueChanged;

    protected virtual void OnValueChanged(TextOperationEventArgs e)
    {
      if(this.ValueChanged != null)
        this.ValueChanged(this, e);
    }

    /// <summary>
    /// Builds the event arguments with a Success result and the change source, fires ValueChanged,
    /// and returns whatever Result holds after the handlers have run. Insert, InsertWithSign and
    /// Remove merge that result into their own.
    /// </summary>
    internal OperationResult RaiseEdit(ChangeSource? source = default(ChangeSource?), bool isCompleted = true)
    {
      var args = new TextOperationEventArgs();
      args.Result = OperationResult.Success;
      args.SecondaryValue = source;
      args.IsCompleted = isCompleted;
      this.OnValueChanged(args);
      return args.Result;
    }
    
    #endregion
}
