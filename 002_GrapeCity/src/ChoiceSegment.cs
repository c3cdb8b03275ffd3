/*
 * Models an editor segment whose value is one entry from a fixed list of non-empty strings,
 * tracked as an index into that list where -1 means nothing is chosen. Input text is matched
 * against the entries one unit at a time through MatchNext. SetText and SetValue use ApplyText,
 * which matches whole entries as prefixes. Insert and Replace2 use ExtractMatch, which matches
 * incrementally from the caret. The winning entry becomes current, the caret moves past the
 * matched part, and the consumed input is cut from the ref string, leaving the remainder there.
 * The shortest and longest entry lengths are cached as MinimumLength and MaximumLength and are
 * recomputed whenever the list is replaced. SaveState and RestoreState copy all of this state
 * through a nested snapshot class.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Windows.Text;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class ChoiceSegment : AbstractSegment, ISegment2
{
    #region Fields
    private List<string> _items;
    private int _minLength;
    /// <summary>
    /// Index of the chosen entry in _items; -1 means no entry, which Text renders as an empty
    /// string and Status reports as Empty.
    /// </summary>
    private int _current = -1;
    /// <summary>
    /// Changed through the AutoConvert setter only while _isActived is true; SetText and SetValue
    /// write it directly to run their non-converting pass.
    /// </summary>
    private bool _autoConvert = true;
    private bool _isActived = true;
    /// <summary>
    /// Cached length of the longest entry, reported as MaximumLength; _minLength likewise caches
    /// the shortest.
    /// </summary>
    private int _defaultMaxLength = 0x7FFFFFFF;
    #endregion
    #region Constructor

    public ChoiceSegment(string[] items)
    {
        // Every entry must be non-empty, so both cached lengths end up at least 1; for items
        // {"AM","PM","Noon"} the loop yields maximum 4 and minimum 2.
        ValidateItems(items);
        int maxlen = 0;
        int minlen = Int32.MaxValue;
        foreach (string item in items)
        {
            ValidateItem(item);
            if (item.Length > maxlen)
            {
                maxlen = item.Length;
            }
            if (item.Length < minlen)
            {
                minlen = item.Length;
            }
        }
        // The list is copied, so later changes to the caller's array do not reach the segment.
        _items = new List<string>(items);
        _defaultMaxLength = maxlen == 0 ? Int32.MaxValue : maxlen;
        _minLength = minlen == Int32.MaxValue ? 0 : minlen;
    }
    #endregion

    #region Properties

    public string[] Items
    {
        get
        {
            // Returns a copy, so editing the returned array does not change the entries.
            return _items.ToArray();
        }
        set
        {
            ValidateItems(value);
            int maxlen = 0;
            int minlen = Int32.MaxValue;
            foreach (string item in value)
            {
                ValidateItem(item);
                if (item.Length > maxlen)
                {
                    maxlen = item.Length;
                }
                if (item.Length < minlen)
                {
                    minlen = item.Length;
                }
            }
            _items = new List<string>(value);
            _defaultMaxLength = maxlen == 0 ? Int32.MaxValue : maxlen;
            _minLength = minlen == Int32.MaxValue ? 0 : minlen;
            // Replacing the list drops the current choice and moves the caret to 0, because the
            // old index may not exist or may point at a different entry in the new list.
            ResetSelection();
            SetSelection(0, 0);
        }
    }
    #endregion

    #region Override

    public override bool AutoConvert
    {
        get
        {
            return _autoConvert;
        }

        set
        {
            // While AutoConvertAllowed is false, writes are ignored and the current flag stays as
            // it was.
            if (_isActived)
            {
                _autoConvert = value;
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
    
    public int SelectedIndex
    {
        get
        {
            return _current;
        }
        set
        {
            // Any out-of-range index is normalised to -1 (no choice); when the index actually
            // changes, the selection collapses to its end, clamped to the new Length.
            if (value < 0 || value >= _items.Count)
            {
                value = -1;
            }
            if (_current != value)
            {
                _current = value;
                int p = Math.Min(SelectionEnd, Length);
                SetSelection(p, p);
            }
        }
    }
    /// <summary>
    /// Compares segment text to a specified text.
    /// Used by Insert operation
    /// </summary>
    protected virtual bool MatchNext(string src, ref int srcIndex, string dest, ref int destIndex, bool autoConvert)
    {
        // Advances both indexes past one matching unit and returns true, or returns false with
        // both indexes unchanged; running off the end of either string counts as no match.
        if (srcIndex >= src.Length || destIndex >= dest.Length)
        {
            return false;
        }

        if (src[srcIndex] == dest[destIndex])
        {
            ++srcIndex;
            ++destIndex;
            return true;
        }

        if (!autoConvert)
        {
            return false;
        }

        // With conversion on, each side is read as a character group starting at its index; equal
        // groups match, and each index advances by its own group length, so the two strings may
        // move by different amounts.
        ConvertedCharSet ft1 = ConvertedCharSet.Create(src, srcIndex);
        ConvertedCharSet ft2 = ConvertedCharSet.Create(dest, destIndex);
        if (ft1 == ft2)
        {
            srcIndex += ft1.Characters.Length;
            destIndex += ft2.Characters.Length;
            return true;
        }
        return false;
    }
    
    public virtual void MoveSelection(int step, bool cycle)
    {
        // Any range selection collapses to its end before the index moves, even when step is 0.
        if (SelectionStart != SelectionEnd)
        {
            SetSelection(SelectionEnd, SelectionEnd);
        }

        if (step == 0 || _items.Count <= 0)
        {
            return;
        }

        var count = _items.Count;
        var i = _current;

        // From no choice, a forward step lands on the first entry and a backward step on the last.
        // Wrapping happens only when already at the first or last entry; from inside the list a
        // large step is clamped, e.g. with 5 entries at index 3, step 4 gives 7, which clamps to
        // 4.
        if (i == -1)
        {
            i = step > 0 ? 0 : count - 1;
        }
        else if (i == 0 && step < 0)
        {
            if (cycle) //循环到最后一个
            {
                i = count - 1;
            }
            else
            {
                return;
            }
        }
        else if (i == count - 1 && step > 0)
        {
            if (cycle)//循环到第一个
            {
                i = 0;
            }
            else
            {
                return;
            }
        }
        else
        {
            i += step;
            if (i < 0)
            {
                i = 0;
            }
            else if (i >= count)
            {
                i = count - 1;
            }
        }
        // _current is set directly, skipping the SelectedIndex setter's caret update, so the caret
        // is only pulled back when it now lies beyond the new Text.
        _current = i;
        if (SelectionEnd > Text.Length)
        {
            SetSelection(Text.Length, Text.Length);
        }
    }

    protected virtual void ValidateItems(string[] items)
    {
        // An empty array is rejected with the same ArgumentNullException as null.
        if (items == null || items.Length == 0)
        {
            throw new ArgumentNullException(nameof(items));
        }
    }

    protected virtual void ValidateItem(string item)
    {
        if (string.IsNullOrEmpty(item))
        {
            throw new ArgumentException(GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("ArgumentException.CanNotAddNullOrEmptyItem"));
        }
    }

    protected virtual void ResetSelection()
    {
        _current = -1;
    }

    /// <summary>
    /// Sets the index without range checking and without moving the caret.
    /// </summary>
    protected void SetSelectedIndex(int currentIndex)
    {
        _current = currentIndex;
    }

    /// <summary>
    /// Minimum width, a initial value is minimum width of each item.
    /// </summary>
    public override int MinimumLength
    {
        get
        {
            return _minLength;
        }
    }
    /// <summary>
    /// Maximum width, a initial value is maximum width of each item.
    /// </summary>
    public override int MaximumLength
    {
        get
        {
            return _defaultMaxLength;
        }
    }
    /// <summary>
    /// Width of current item.
    /// </summary>
    public override int CurrentLength
    {
        get
        {
            if (_current != -1)
            {
                return _items[_current].Length;
            }
            return 0;
        }
    }

    public override bool IsOver
    {
        get
        {
            // Reports the segment as complete when the current entry (or the empty string if none)
            // already has the maximum length, or when no longer entry starts with it. For
            // {"A","AB"}, choosing "A" gives false because "AB" extends it, while choosing "AB"
            // gives true; with no choice every entry extends the empty string, so the result is
            // false.
            string value = _current == -1 ? string.Empty : _items[_current];
            if (value.Length >= _defaultMaxLength)
            {
                return true;
            }
            foreach (string val in _items)
            {
                if (val.Length > value.Length && val.StartsWith(value))
                {
                    return false;
                }
            }
            return true;
        }
    }

    public override SegmentStatus Status
    {
        get
        {
            // A chosen entry always counts as Full, since entries are only ever taken whole.
            if (_current == -1)
            {
                return SegmentStatus.Empty;
            }
            else
            {
                return SegmentStatus.Full;
            }
        }
    }

    public override string Text
    {
        get
        {
            string value = _current == -1 ? string.Empty : _items[_current];
            // Padding extends the text to the shortest entry's length, so a short entry or no
            // choice still shows MinimumLength characters.
            if (ShowPromptChar)
            {
                return value.PadRight(MinimumLength, PromptChar);
            }
            return value;
        }
    }

    public override OperationResult SetText(ref string text)
    {
        // Without conversion the text is applied once. With conversion, an exact pass runs first;
        // a converting pass replaces its result only when it also succeeds and leaves a larger
        // Length. Otherwise the exact pass is run again to restore its state, because each
        // ApplyText call overwrites the current entry.
        if (!AutoConvert)
        {
            return ApplyText(ref text, PromptChar);
        }

        // The field is written directly rather than through AutoConvert, so this toggling works
        // even while AutoConvertAllowed is false.
        _autoConvert = false;
        string t = text;
        OperationResult r = ApplyText(ref t, PromptChar);
        _autoConvert = true;
        if (r == OperationResult.Success)
        {
            int len = Length;
            string t2 = text;
            OperationResult r2 = ApplyText(ref t2, PromptChar);
            if (r2 == OperationResult.Success && Length > len)
            {
                text = t2;
                return r2;
            }
            _autoConvert = false;
            t = text;
            r = ApplyText(ref t, PromptChar);
            _autoConvert = true;
            text = t;
            return r;
        }
        // If the exact pass fails or reports invalid input, the final attempt is made with
        // conversion on.
        return ApplyText(ref text, PromptChar);
    }

    protected OperationResult ApplyText(ref string text, char prompt)
    {
        // For each entry, p holds how far into text it has matched, p2 how far into the entry
        // itself, and flags marks entries that cannot be a prefix of text.
        int[] p = new int[_items.Count];
        int[] p2 = new int[_items.Count];
        bool[] flags = new bool[_items.Count];


        for (int i = 0; i < _items.Count; i++)
        {
            p[i] = 0;
            p2[i] = 0;
            flags[i] = false;
        }

        int result = -1;// the index of max match item
        for (int i = 0; i < _items.Count; i++)
        {
            string s = _items[i];

            // An entry survives only if all of its characters are matched before text runs out;
            // text may continue beyond it.
            while (p2[i] < s.Length)
            {
                if (!MatchNext(s, ref p2[i], text, ref p[i], AutoConvert))
                {
                    flags[i] = true;
                    break;
                }
                if (p[i] >= text.Length)
                {
                    if (p2[i] < s.Length)
                    {
                        flags[i] = true;
                    }
                    break;
                }
            }

            if (!flags[i])
            {
                // The longest surviving entry wins, and ties keep the lower index. For items
                // {"Jan","January"} and text "January 5", both survive and "January" is chosen,
                // leaving " 5" in text.
                if (result == -1 || _items[i].Length > _items[result].Length)
                {
                    result = i;
                }
            }
        }

        OperationResult r = OperationResult.Success;
        if (result == -1) //nomatch item
        {
            // When no entry matches, a leading run of MinimumLength prompt or fill characters
            // stands for an empty segment: it is consumed and the choice cleared. Anything else is
            // reported as HasInvalid, with text and state left as they were.
            if (text.StartsWith(new string(prompt, MinimumLength)) || text.StartsWith(new string(MaskedSegment.FillChar, MinimumLength)))
            {
                text = text.Substring(MinimumLength);
                Clear();
            }
            else
            {
                r |= OperationResult.HasInvalid;
            }
        }
        else
        {
            // Only p[result] input characters are consumed, which can differ from the entry's
            // length when conversion matched groups of different sizes.
            text = text.Substring(p[result]);
            _current = result;
            SetSelection(_items[result].Length, _items[result].Length);
        }
        return r;
    }

    public override OperationResult Insert(ref string text)
    {
        // Works from the left end of the selection; at or past the widest entry's length nothing
        // can be added, so the call succeeds without change.
        int sel = Math.Min(SelectionStart, SelectionEnd);
        if (string.IsNullOrEmpty(text) || sel >= MaximumLength)
        {
            return OperationResult.Success;
        }

        bool hasInvalid;
        string t = ExtractMatch(ref sel, ref text, out hasInvalid);
        // No entry fits: typing in the middle of the shown text fails outright, while typing at or
        // past its end succeeds, flagged HasInvalid if characters were skipped.
        if (t == string.Empty)
        {
            if (sel < Text.Length)
            {
                return OperationResult.Fail;
            }
            if (!hasInvalid)
            {
                return OperationResult.Success;
            }
            return OperationResult.HasInvalid;
        }
        // IndexOf returns the first equal entry, so duplicate entries resolve to the lowest index.
        _current = _items.IndexOf(t);
        SetSelection(sel, sel);
        if (!hasInvalid)
        {
            return OperationResult.Success;
        }
        return OperationResult.HasInvalid;
    }
    /// <summary>
    /// Inserts text at current position of the segment.
    /// Used by Insert operation.
    /// </summary>
    protected virtual string ExtractMatch(ref int pos, ref string text, out bool errorFlag)
    {
        errorFlag = false;
        // The characters before the caret in Text form the prefix s that candidates must share;
        // with no current entry the prefix is empty, and matching starts at position 0 of every
        // entry.
        int length = pos;
        string s = string.Empty;
        if (_current == -1)
        {
            length = 0;
        }
        if (length != 0)
        {
            s = Text.Substring(0, length);
        }

        int n = -1;
        int cnt = 0;
        int[] src = new int[_items.Count];
        int[] dest = new int[_items.Count];
        bool[] flags = new bool[_items.Count];

        for (int i = 0; i < _items.Count; i++)
        {
            src[i] = 0;
            dest[i] = length;
            // This is the framework overload whose second argument is ignoreCase, so with
            // AutoConvert on, the prefix test ignores case under the current culture (null
            // culture).
            flags[i] = _items[i].StartsWith(s, AutoConvert, null);
        }

        bool finish = false;
        // Each round advances every candidate by one unit against its own position in text, and a
        // failed candidate skips one input character. A round where nothing matches sets errorFlag
        // and keeps the candidates, so an invalid character is skipped. Several matches narrow
        // flags to them, and a single match ends the search. The loop also ends once every
        // candidate has used up the text.
        while (!finish)
        {
            finish = true;
            int count = 0;
            bool[] results = new bool[_items.Count];
            flags.CopyTo(results, 0);
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                if (flags[i])
                {
                    string val = _items[i];
                    // An entry already matched past its own end and past the caret stays counted
                    // as a complete candidate without consuming input.
                    if (dest[i] >= val.Length && dest[i] > pos)
                    {
                        count++;
                        n = i;
                    }
                    else if (MatchNext(val, ref dest[i], text, ref src[i], AutoConvert))
                    {
                        results[i] = true;
                        count++;
                        n = i;
                        if (src[i] < text.Length)
                        {
                            finish = false;
                        }
                    }
                    else
                    {
                        results[i] = false;
                        src[i]++;
                        if (src[i] < text.Length)
                        {
                            finish = false;
                        }
                    }
                }
            }

            if (count == 0)
            {
                if (cnt == 1)
                {
                    break;
                }

                errorFlag = true;
            }
            else
            {
                if (count == 1)
                {
                    cnt = 1;
                    break;
                }

                cnt = count;
                results.CopyTo(flags, 0);
            }
        }

        if (cnt <= 0)
        {
            return string.Empty;
        }
        // With one candidate left, the caret jumps to the end of that entry, and any further
        // matching input is consumed as well.
        if (cnt == 1)
        {
            string val = _items[n];
            pos = val.Length;
            do
            {
            }
            while (MatchNext(val, ref dest[n], text, ref src[n], AutoConvert));
        }
        else
        {
            // With several left, the fully matched candidate reaching furthest is preferred, ties
            // going to the lower index; if none is complete, the lowest-index candidate from the
            // last round is kept, with the caret at its match point. Example: items
            // {"Jan","Jun","Jul"}, no choice. Typing "J" keeps all three and returns "Jan" with
            // caret 1. Typing "u" narrows to "Jun" and "Jul" and picks "Jun" at 2. Typing "l"
            // leaves only "Jul", with caret 3.
            for (int i = flags.Length - 1; i >= 0; i--)
            {
                if (flags[i] && dest[i] >= _items[i].ToString().Length && dest[i] >= dest[n])
                {
                    n = i;
                }
            }
            pos = dest[n];
        }

        // Input up to the winner's match position is consumed; the rest stays in text.
        if (src[n] >= text.Length)
        {
            text = string.Empty;
        }
        else
        {
            text = text.Substring(src[n]);
        }
        return _items[n];
    }

    public override OperationResult Replace2(ref string text)
    {
        return Insert(ref text);
    }

    public override OperationResult Remove()
    {
        // A non-empty selection removes the whole choice, since an entry cannot be partly deleted;
        // a bare caret changes nothing.
        if (SelectionStart != SelectionEnd)
        {
            _current = -1;
            SetSelection(0, 0);
        }
        return OperationResult.Success;
    }
    public override void Clear()
    {
        _current = -1;
        SetSelection(0, 0);
    }

    public override object SaveState()
    {
        return new ChoiceSegmentState(this);
    }

    public override void RestoreState(object memento)
    {
        // The list is refilled in place from the snapshot's own copy, and the cached lengths come
        // from the snapshot rather than being recomputed.
        base.RestoreState(memento);
        ChoiceSegmentState m = memento as ChoiceSegmentState;

        if (m != null)
        {
            _current = m.selectedIndex;
            _items.Clear();
            _items.AddRange(m.items);
            _autoConvert = m.autoConvert;
            _isActived = m.autoConvertAllowed;
            _defaultMaxLength = m.maxLength;
            _minLength = m.minLength;
        }
    }


    /// <summary>
    /// Snapshot built by SaveState; it copies the entry list, so later edits to the segment do not
    /// alter it.
    /// </summary>
    protected class ChoiceSegmentState : AbstractSegment.SegmentState
    {
        public int selectedIndex;
        public List<string> items;
        public bool autoConvert;
        public bool autoConvertAllowed;
        public int minLength;
        public int maxLength;

        public ChoiceSegmentState(ChoiceSegment segment)
            : base(segment)
        {
            selectedIndex = segment._current;
            items = new List<string>();
            items.AddRange(segment._items);
            autoConvert = segment._autoConvert;
            autoConvertAllowed = segment._isActived;
            maxLength = segment._defaultMaxLength;
            minLength = segment._minLength;
        }
    }

    public OperationResult SetValue(ref string text)
    {
        // Runs the same passes as SetText, but a space rather than PromptChar stands for an empty
        // position in the no-match case.
        if (!AutoConvert)
        {
            return ApplyText(ref text, ' ');
        }

        _autoConvert = false;
        string t = text;
        OperationResult r = ApplyText(ref t, ' ');
        _autoConvert = true;
        if (r == OperationResult.Success)
        {
            int len = Length;
            string t2 = text;
            OperationResult r2 = ApplyText(ref t2, ' ');
            if (r2 == OperationResult.Success && Length > len)
            {
                text = t2;
                return r2;
            }
            _autoConvert = false;
            t = text;
            r = ApplyText(ref t, ' ');
            _autoConvert = true;
            text = t;
            return r;
        }
        return ApplyText(ref text, ' ');
    }
    #endregion

}
