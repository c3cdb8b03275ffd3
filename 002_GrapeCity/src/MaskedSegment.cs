/*
 * Holds free input for one editor segment as a character buffer, accepting only what a
 * CharacterFilter lets through, bounded by a minimum and maximum length of at most 65535.
 * Positions entered as the prompt or fill character are stored as FillChar; Text shows them as
 * PromptChar and Value as spaces, and trailing FillChars are trimmed after every edit. ApplyText
 * replaces the whole content for SetText and SetValue. Insert and Replace2 pull accepted
 * characters from input through ExtractInput and splice them in at the caret. Each of these
 * removes what it used from the ref string, and a successful one leaves the caret after the new
 * content. SaveState and RestoreState copy lengths, buffer, filter and flags through a nested
 * snapshot class.
 */
using System;
using System.Text;
using GrapeCity.Windows.Text;
using GrapeCity.Windows.Text.Filters;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class MaskedSegment : AbstractSegment, ISegment2
{
    #region Fields

    /// <summary>
    /// Marks an empty position inside the buffer; it is not kept at the end of the buffer after an
    /// edit.
    /// </summary>
    public static readonly char FillChar = '\u0000';
    private CharacterFilter _characterFilter;
    private bool _removeTail;
    private char _contentEmptyChar;
    /// <summary>
    /// Accepted characters plus FillChar placeholders; its length is CurrentLength. Most edits
    /// replace it with a new builder rather than modifying it in place.
    /// </summary>
    protected StringBuilder buffer = new StringBuilder();
    /// <summary>
    /// These defaults are overwritten by the constructor.
    /// </summary>
    private int _minLength = 1;
    private int _maxLength = 0xffff;
    private bool _isActived = true;
    #endregion
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="MaskedSegment"/> class.
    /// </summary>
    public MaskedSegment(int minLength, int maxLength, CharacterFilter filter)
    {
        // Checks run in order: both lengths non-negative, minimum not above maximum, maximum
        // within the ushort range (65535), and a filter present.
        if (minLength < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(minLength), GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("ArgumentOutOfRangeException.InvalidLowBoundArgument", "minLength", minLength.ToString(), 0));
        }
        if (maxLength < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(maxLength), GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("ArgumentOutOfRangeException.InvalidLowBoundArgument", "maxLength", maxLength.ToString(), 0));
        }
        if (minLength > maxLength)
        {
            throw new ArgumentException(GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("FilterSegment.FilterSegment"));
        }
        if (maxLength > ushort.MaxValue)
        {
            throw new ArgumentOutOfRangeException(nameof(maxLength), GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("ArgumentOutOfRangeException.InvalidHighBoundArgument", "maxLength", maxLength.ToString(), ushort.MaxValue));
        }
        if (filter == null)
        {
            throw new ArgumentNullException(nameof(filter));
        }
        _minLength = minLength;
        _maxLength = maxLength;
        _characterFilter = filter;
    }
    #endregion

    #region Properties

    /// <summary>
    /// Minimum length of input for this segment.
    /// </summary>
    public int MinLength
    {
        get
        {
            return _minLength;
        }
        set
        {
            // Must lie between 0 and the current MaxLength; existing content is left alone even
            // when shorter than the new minimum.
            if (value < 0 || value > MaxLength)
            {
                throw new ArgumentOutOfRangeException(nameof(MinLength), GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", "MinLength", value.ToString(), 0, MaxLength));
            }
            if (_minLength != value)
            {
                _minLength = value;
            }
        }
    }

    /// <summary>
    /// Maximum length of input for this segment.
    /// </summary>
    public int MaxLength
    {
        get
        {
            return _maxLength;
        }
        set
        {
            // Shrinking below the buffer length cuts the content, trims any new trailing
            // placeholders and clamps both selection ends to the new Length. Example: a buffer of
            // 1, 2, FillChar, FillChar, 4 with MaxLength set to 3 is cut to 1, 2, FillChar and
            // trimmed to "12".
            if (value < MinLength || value > ushort.MaxValue)
            {
                throw new ArgumentOutOfRangeException(nameof(MaxLength), GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument", "MaxLength", value.ToString(), MinLength, ushort.MaxValue));
            }
            if (_maxLength != value)
            {
                _maxLength = value;
                if (buffer.Length > value)
                {
                    buffer = new StringBuilder(buffer.ToString().Substring(0, value).TrimEnd(FillChar));
                    int start = Math.Min(SelectionStart, Length);
                    int end = Math.Min(SelectionEnd, Length);
                    SetSelection(start, end);
                }
            }
        }
    }

    /// <summary>
    /// Filter set for this segment.
    /// </summary>
    public CharacterFilter Filter
    {
        get
        {
            return _characterFilter;
        }
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            // A new filter inherits the old filter's AutoConvert flag, and the content is
            // discarded because it was accepted by the previous filter.
            if (_characterFilter != value)
            {
                value.AutoConvert = _characterFilter.AutoConvert;
                _characterFilter = value;
                buffer = new StringBuilder();
                SetSelection(0, 0);
            }
        }
    }

    #endregion

    #region Override

    public override bool AutoConvert
    {
        get
        {
            // The flag is stored on the current filter rather than in this segment; writes are
            // ignored while AutoConvertAllowed is false.
            return _characterFilter.AutoConvert;
        }

        set
        {
            if (_isActived)
            {
                _characterFilter.AutoConvert = value;
            }
        }
    }

    public bool AutoConvertAllowed
    {
        get
        {
            return _isActived;
        }
        set
        {
            _isActived = value;
        }
    }
    /// <summary>
    /// Gets value of this segment.
    /// </summary>
    public string Value
    {
        get
        {
            // Trailing placeholders are dropped and inner ones become spaces.
            return buffer.ToString().TrimEnd(FillChar).Replace(FillChar, ' ');
        }
    }

    /// <summary>
    /// IsFlagged and LastChar are only stored here; HasPendingState reports whether either is set,
    /// and both travel with SaveState and RestoreState.
    /// </summary>
    internal bool IsFlagged
    {
        get
        {
            return _removeTail;
        }

        set
        {
            _removeTail = value;
        }
    }

    internal char LastChar
    {
        get
        {
            return _contentEmptyChar;
        }
        set
        {
            if (value != _contentEmptyChar)
            {
                _contentEmptyChar = value;
            }
        }
    }

    internal StringBuilder Buffer
    {
        get
        {
            return buffer;
        }
    }

    protected OperationResult ApplyText(ref string value, char prompt)
    {
        // Null or empty input clears the content and succeeds.
        if (value == null || value.Length <= 0)
        {
            buffer = new StringBuilder();
            SetSelection(0, 0);
            return OperationResult.Success;
        }

        int startIndex = 0;
        StringBuilder sb = new StringBuilder();
        // Reads accepted groups until the input ends or the maximum is reached; a group that would
        // overflow is left in value.
        while (startIndex < value.Length && sb.Length < MaximumLength)
        {
            string s = _characterFilter.Check(value, ref startIndex);
            if (s != null && s.Length > 0)
            {
                if (sb.Length + s.Length > MaximumLength)
                {
                    break;
                }
                sb.Append(s);
            }
            else
            {
                // A rejected prompt or FillChar still takes up a position, stored as FillChar, as
                // long as there is room.
                if (value[startIndex] == prompt || value[startIndex] == FillChar)
                {
                    if (sb.Length + 1 <= MaximumLength)
                    {
                        sb.Append(FillChar);
                        startIndex++;
                        continue;
                    }
                }
                // Any other rejected character ends the content if the minimum is already met,
                // leaving the rest for the caller; otherwise the segment is cleared and HasInvalid
                // returned with value unconsumed. Example: minimum 2, maximum 4, a digits-only
                // filter and prompt '_'. The input "1_3-x" stores 1, FillChar, 3, stops at '-',
                // and leaves "-x".
                if (sb.Length >= MinimumLength)
                {
                    break;
                }
                buffer = new StringBuilder();
                SetSelection(0, 0);
                return OperationResult.HasInvalid;
            }
        }
        // Only the characters actually read are removed from the input.
        value = value.Remove(0, startIndex);
        buffer = new StringBuilder(sb.ToString().TrimEnd(FillChar));

        SetSelection(buffer.Length, buffer.Length);
        return OperationResult.Success;
    }

    internal bool HasPendingState()
    {
        if (IsFlagged || LastChar != 0)
        {
            return true;
        }
        return false;
    }

    public override int MinimumLength
    {
        get
        {
            return MinLength;
        }
    }

    public override int MaximumLength
    {
        get
        {
            return MaxLength;
        }
    }
    /// <summary>
    /// Width of all the allowed chars.
    /// </summary>
    public override int CurrentLength
    {
        get
        {
            return buffer.Length;
        }
    }
    public override SegmentStatus Status
    {
        get
        {
            int len = buffer.Length;
            // Below the minimum the segment is Part if anything was entered, else Empty; at or
            // above it, any inner placeholder still makes it Part. Example: with minimum 3, the
            // buffer 1, FillChar, 5 is Part, while 1, 2, 5 is Full.
            if (len < MinimumLength)
            {
                if (len != 0)
                {
                    return SegmentStatus.Part;
                }
                return SegmentStatus.Empty;
            }

            if (buffer.ToString().IndexOf(FillChar) < 0)
            {
                return SegmentStatus.Full;
            }
            return SegmentStatus.Part;
        }
    }

    public override string GetSelectedText()
    {
        string content = buffer.ToString();
        if (!string.IsNullOrEmpty(content))
        {
            // The selection is clipped to the buffer end; if it starts past the end, the length
            // goes non-positive and the result is empty. Placeholders are left out of the returned
            // text.
            int start = Math.Min(SelectionStart, SelectionEnd);
            int length = Math.Abs(SelectionStart - SelectionEnd);
            length = Math.Min(length, CurrentLength - start);

            if (length > 0)
            {
                content = content.Substring(start, length);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < content.Length; i++)
                {
                    char ch = content[i];
                    if (ch != FillChar)
                    {
                        sb.Append(ch);
                    }
                }
                return sb.ToString();
            }
        }
        return string.Empty;
    }

    public override string Text
    {
        get
        {
            // Inner placeholders show as PromptChar, and with ShowPromptChar the text is padded to
            // MinimumLength.
            string text = buffer.ToString().TrimEnd(FillChar).Replace(FillChar, PromptChar);
            if (ShowPromptChar)
            {
                return text.PadRight(MinimumLength, PromptChar);
            }
            return text;
        }
    }
    public override OperationResult SetText(ref string text)
    {
        return ApplyText(ref text, PromptChar);
    }

    public override OperationResult Insert(ref string text)
    {
        // Inserts at the selection end, not its start; Replace2 is the path that replaces a
        // selection.
        int sel = SelectionEnd;
        if (string.IsNullOrEmpty(text) || sel >= MaximumLength)
        {
            //the segment reach at its max length
            return OperationResult.Success;
        }

        OperationResult result = OperationResult.Success;

        int i = 0;
        bool hasInvalid = false;
        string copy = ExtractInput(ref text, out i, out hasInvalid);
        if (hasInvalid)
        {
            result |= OperationResult.HasInvalid;
        }
        // Nothing accepted: before the shown text end (or the minimum width) this fails with text
        // untouched; otherwise the skipped characters are consumed and the result is Success or
        // HasInvalid.
        if (string.IsNullOrEmpty(copy))
        {
            if (sel < System.Math.Max(Text.Length, MinimumLength))
            {
                return OperationResult.Fail;
            }

            /*Notice Mantis 23822
             *if minLength=0, can input null string, return success,
             *else if contains invalid input, return HasInvalid
             */
            text = text.Remove(0, i);
            return result;
        }


        text = text.Remove(0, i);

        // Padding with FillChar up to MinimumLength lets the caret sit past the stored content.
        // Inserted characters push later ones right, and any overflow past the maximum is cut.
        // Example: buffer "12", minimum and maximum 4, caret 2, accepted "34". The buffer is
        // padded to 1, 2, FillChar, FillChar; inserting gives "1234" plus two fills, which is cut
        // to "1234".
        StringBuilder tmp = new StringBuilder(buffer.ToString());
        tmp = new StringBuilder(tmp.ToString().PadRight(MinimumLength, FillChar));
        tmp.Insert(sel, copy);
        string val = tmp.ToString();
        if (val.Length > MaximumLength)
        {
            val = val.Substring(0, MaximumLength);
        }
        buffer = new StringBuilder(val.TrimEnd(FillChar));

        SetSelection(sel + copy.Length, sel + copy.Length);
        return result;
    }

    protected virtual string ExtractInput(ref string text, out int index, out bool errorFlag)
    {
        index = 0;
        errorFlag = false;
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }
        // Capacity is counted from the caret, so extraction stops once caret plus accepted length
        // reaches the maximum.
        int pos = SelectionEnd;
        string s = string.Empty;
        while (index < text.Length)
        {
            string t = _characterFilter.Check(text, ref index);
            if (!string.IsNullOrEmpty(t))
            {
                s += t;
                if (pos + s.Length == MaximumLength)
                {
                    break;
                }
                else if (pos + s.Length > MaximumLength)
                {
                    // If the last accepted group overshoots, the excess is put back into text at
                    // the read position, so after the caller removes the read part, it stays at
                    // the front for later segments.
                    string t2 = s.Substring(MaximumLength - pos);
                    text = text.Insert(index, t2);
                    s = s.Substring(0, MaximumLength - pos);
                    break;
                }
            }
            else
            {
                //if the length of value is enough, we can stop split.
                bool isStop = (pos >= buffer.Length);
                // A rejected character ends extraction only when the caret is at or past the
                // stored content and the minimum is met, or when the maximum is reached; otherwise
                // it is skipped and errorFlag is set.
                if (((pos + s.Length >= MinimumLength & isStop)) || pos + s.Length >= MaximumLength)
                {
                    break;
                }
                errorFlag = true;
                index++;
                continue;
            }
        }
        return s;
    }

    public override OperationResult Replace2(ref string text)
    {
        OperationResult result = OperationResult.Success;
        // The selection's left end is kept before Remove collapses the caret there; the insert
        // then proceeds as in Insert, at that position.
        int sel = SelectionStart <= SelectionEnd ? SelectionStart : SelectionEnd;
        result |= Remove();
        if ((result & OperationResult.Fail) == OperationResult.Fail)
        {
            return result;
        }

        if (string.IsNullOrEmpty(text) || sel >= MaximumLength)
        {
            //the segment reach at its max length
            return result;
        }

        int index = 0;
        bool hasInvalid = false;
        string t = ExtractInput(ref text, out index, out hasInvalid);
        if (hasInvalid)
        {
            result |= OperationResult.HasInvalid;
        }
        if (string.IsNullOrEmpty(t))
        {
            if (sel < System.Math.Max(Text.Length, MinimumLength))
            {
                return OperationResult.Fail;
            }

            /*Notice Mantis 23822
             *if minLength=0, can input null string, return success,
             *else if contains invalid input, return HasInvalid
             */
            text = text.Remove(0, index);
            return result;
        }


        text = text.Remove(0, index);

        StringBuilder sbValue = new StringBuilder(buffer.ToString());
        sbValue = new StringBuilder(sbValue.ToString().PadRight(MinimumLength, FillChar));
        sbValue.Insert(sel, t);
        string val = sbValue.ToString();
        if (val.Length > MaximumLength)
        {
            val = val.Substring(0, MaximumLength);
        }
        buffer = new StringBuilder(val.TrimEnd(FillChar));

        SetSelection(sel + t.Length, sel + t.Length);
        return result;
    }

    public override OperationResult Remove()
    {
        int sel = Math.Min(SelectionStart, SelectionEnd);
        int selC = Math.Abs(SelectionStart - SelectionEnd);

        if (selC > 0 && sel < buffer.Length)
        {
            // The range is clipped to the buffer end; a caret, or a selection lying wholly past
            // the content, only moves the caret to the left end.
            string strVal = buffer.ToString().Remove(sel, Math.Min(selC, buffer.Length - sel));
            buffer = new StringBuilder(strVal.TrimEnd(FillChar));
        }
        SetSelection(sel, sel);
        return OperationResult.Success;
    }
    public override void Clear()
    {
        buffer = new StringBuilder();
        SetSelection(0, 0);
    }
    public override object SaveState()
    {
        return new MaskedSegmentState(this);
    }
    public override void RestoreState(object s)
    {
        // The snapshot holds a reference to the same filter object, so its AutoConvert flag is
        // stored separately and written back here.
        base.RestoreState(s);
        MaskedSegmentState m = s as MaskedSegmentState;
        if (m != null)
        {
            _minLength = m.minLength;
            _maxLength = m.maxLength;
            _characterFilter = m.characterFilter;
            buffer = new StringBuilder(m.buffer);
            _characterFilter.AutoConvert = m.autoConvert;
            _isActived = m.autoConvertAllowed;
            _contentEmptyChar = m.lastChar;
            _removeTail = m.isFlagged;
        }
    }

    /// <summary>
    /// Snapshot built by SaveState; the buffer is copied as a string, so later edits do not alter
    /// it.
    /// </summary>
    protected class MaskedSegmentState : AbstractSegment.SegmentState
    {
        public CharacterFilter characterFilter;
        public string buffer;
        public int minLength;
        public int maxLength;
        public bool autoConvert;
        public bool autoConvertAllowed;
        public char lastChar;
        public bool isFlagged;
        public MaskedSegmentState(MaskedSegment m)
            : base(m)
        {
            characterFilter = m._characterFilter;
            autoConvert = m._characterFilter.AutoConvert;
            buffer = m.buffer.ToString();
            minLength = m._minLength;
            maxLength = m._maxLength;
            autoConvertAllowed = m._isActived;
            lastChar = m._contentEmptyChar;
            isFlagged = m._removeTail;
        }
    }

    #endregion

    public OperationResult SetValue(ref string value)
    {
        // Same as SetText, but with a space as the placeholder character instead of PromptChar.
        return ApplyText(ref value, ' ');
    }
}
