/*
 * Implements a mask segment whose value is one of a fixed list of choice items, each with display
 * text, an integer value and alternative texts. Insert first matches typed characters against the
 * start of item aliases through a running _partialInput buffer, then against the start of item
 * display texts, and the insert completes once a single item is left. SetText instead picks the
 * longest exact text prefix. SetRange filters _allItems into _visibleItems by value, and lookups,
 * indexes and length bounds then use the visible list. Insert, Remove, Clear, SetText and the
 * SelectedItemIndex setter report changes through ValueChanged, while SelectValue, SetRange and
 * the Items setter change the selection silently.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using GrapeCity.Windows.Text;

/// <summary>
/// The list value segment.
/// </summary>
internal partial class ListSegment : AbstractSegment, IDigitSegment
{
    /// <summary>
    /// Represent an item in ListSegment class.
    /// </summary>
    public class ChoiceItem : ICloneable
    {
        /// <summary>
        /// Display text; MatchWhole, FindByText and the segment's length bounds all work on this.
        /// </summary>
        string _text;
        /// <summary>
        /// Alternative texts, read only by MatchStart; never null after construction, and an empty
        /// array when none are given.
        /// </summary>
        string[] _aliases;
        int _value;
        /// <summary>
        /// Initializes a new instance of the ChoiceItem class.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="val"></param>
        /// <param name="caseChars"></param>
        public ChoiceItem(string text, int val, string[] caseChars)
        {
            // A null text throws because lengths and MatchWhole read it directly; val has no range
            // rule here.
            if (text == null) throw new ArgumentNullException("text");
            _text = text;
            _value = val;
            _aliases = caseChars ?? new string[0];
        }
        /// <summary>
        /// Gets an int value corresponding to the item text.
        /// </summary>
        public int Value
        {
            get { return _value; }
        }
        /// <summary>
        /// Gets the text of the item.
        /// </summary>
        public string Text
        {
            get { return _text; }
        }
        /// <summary>
        /// Gets the alternative texts that also select the item.
        /// </summary>
        public string[] Aliases
        {
            get { return _aliases; }
        }

        /// <summary>
        /// Matches the input against the start of the item's alternative texts.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="autoConvert"></param>
        /// <returns></returns>
        public virtual int MatchStart(string s, bool autoConvert)
        {
            // Returns 0 as soon as an alias equals s in full, otherwise the count of longer
            // aliases that begin with s, or -1 when there are none; aliases shorter than s are
            // ignored and autoConvert only switches to a case-insensitive comparison. Example: for
            // aliases {"Jan","January"}, "Ja" gives 2, "Jan" gives 0 and "Jb" gives -1.
            int ret = 0;
            foreach (string t in _aliases)
            {
                if (t.Length > s.Length)
                {
                    if (string.Compare(t, 0, s, 0, s.Length, autoConvert, CultureInfo.InvariantCulture) == 0) ret += 1;
                }
                else if (t.Length == s.Length)
                {
                    if (string.Compare(t, 0, s, 0, s.Length, autoConvert, CultureInfo.InvariantCulture) == 0) return 0;
                }
            }
            return ret == 0 ? -1 : ret;
        }


        /// <summary>
        /// Compares the input with the display text only, never the aliases: returns 0 when both
        /// are used up together, 1 when the input runs out first, and -1 otherwise, including input
        /// longer than the text. Example: for "March", "Mar" gives 1, "March" gives 0 and "Max"
        /// gives -1.
        /// </summary>
        public virtual int MatchWhole(string text, bool autoConvert)
        {
            if (text.Length > _text.Length) return -1;
            int i = 0, j = 0;
            while (MatchChar(_text, ref i, text, ref j, autoConvert))
            {
            }

            if (i == _text.Length && j == text.Length) return 0;
            if (j == text.Length) return 1;
            return -1;
        }

        /// <summary>
        /// Advances both indexes over one matching unit and returns true, or returns false at the
        /// end of either string or on a mismatch. Identical chars advance each index by one; with
        /// autoConvert, the converted character sets built at each position are compared with ==,
        /// and each index moves by the length of its own set, so the two strings may advance by
        /// different amounts.
        /// </summary>
        protected virtual bool MatchChar(string source, ref int sourceIndex, string input, ref int inputIndex, bool autoConvert)
        {
            if (sourceIndex >= source.Length || inputIndex >= input.Length) return false;
            if (source[sourceIndex] == input[inputIndex])
            {
                sourceIndex++;
                inputIndex++;
                return true;
            }
            if (!autoConvert) return false;

            ConvertedCharSet cc = ConvertedCharSet.Create(source, sourceIndex);
            ConvertedCharSet tc = ConvertedCharSet.Create(input, inputIndex);
            if (cc == tc)
            {
                sourceIndex += cc.Characters.Length;
                inputIndex += tc.Characters.Length;
                return true;
            }
            return false;
        }

        #region ICloneable 成员

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so the clone shares its alias array with the
        /// original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }

    /// <summary>
    /// The value returned when no item is selected.
    /// </summary>
    public static readonly int NoSelection = -1;
    /// <summary>
    /// The value that indicates an invalid value.
    /// </summary>
    public static readonly int InvalidValue = -2;

    /// <summary>
    /// Items that can currently be chosen, filtered from _allItems by SetRange; the constructor and
    /// the Items setter make both fields point to one list.
    /// </summary>
    List<ChoiceItem> _visibleItems;
    /// <summary>
    /// Every item given to the constructor or the Items setter, kept so that SetRange can widen the
    /// range again.
    /// </summary>
    List<ChoiceItem> _allItems;

    /// <summary>
    /// Characters typed so far that still lead to alias matches in Insert; cleared when a selection
    /// completes or when the item set or range changes.
    /// </summary>
    private string _partialInput = string.Empty;
    /// <summary>
    /// Current choice; null means the segment is empty, which drives Status, Text, CurrentLength
    /// and Value.
    /// </summary>
    private ChoiceItem _selectedItem;
    Action<int> onEditValueListChange;
    /// <summary>
    /// Text length bounds and value range, derived from the items by the constructor, the Items
    /// setter and SetRange.
    /// </summary>
    private int _maxLength = int.MaxValue;
    private int _minLength;
    private bool _promptEnabled = true;
    private bool _requireComplete;
    private int _minValue;
    private int _maxValue = int.MaxValue;

    /// <summary>
    /// Initializes a new instance of the ListSegment class.
    /// </summary>
    /// <param name="items"></param>
    public ListSegment(ChoiceItem[] items)
    {
        // A null array and an empty array both throw ArgumentNullException.
        if (items == null || items.Length == 0) throw new ArgumentNullException("items");

        // One pass finds the longest and shortest text and the smallest and largest value; a null
        // entry throws before any field is assigned. Example: "Jan"=1, "June"=6 and "May"=5 give
        // lengths 4 and 3 and values 1 to 6.
        int longestText = 0;
        int selectText = int.MaxValue;
        int selectValue = int.MaxValue;
        int maxValue = int.MinValue;
        foreach (ChoiceItem i in items)
        {
            if (i == null) throw new ArgumentException(GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("ArgumentException.CanNotAddNullItem"));
            if (i.Text.Length > longestText) longestText = i.Text.Length;
            if (i.Text.Length <= selectText) selectText = i.Text.Length;
            if (i.Value > maxValue) maxValue = i.Value;
            if (i.Value <= selectValue) selectValue = i.Value;
        }

        // Both fields share the same list until SetRange gives _visibleItems a filtered one.
        _allItems = _visibleItems = new List<ChoiceItem>(items);

        // If every text is empty the longest length is 0, which is mapped to int.MaxValue.
        _maxLength = (longestText == 0 ? int.MaxValue : longestText);
        _minLength = (selectText == int.MaxValue ? 0 : selectText);
        _minValue = (selectValue == int.MaxValue ? 0 : selectValue);
        _maxValue = (maxValue == int.MinValue ? int.MaxValue : maxValue);
    }




    /// <summary>
    /// Gets or sets a array of valid items.
    /// </summary>
    public ChoiceItem[] Items
    {
        get
        {
            // Returns a copy of the visible items only, so items hidden by SetRange are left out
            // and edits to the array don't reach the segment.
            return _visibleItems.ToArray();
        }
        set
        {
            if (value == null || value.Length == 0) throw new ArgumentNullException("value");

            int longestText = 0;
            int selectText = int.MaxValue;
            int maxValue = int.MinValue;
            int selectValue = int.MaxValue;


            foreach (ChoiceItem i in value)
            {
                if (i == null) throw new ArgumentException(GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("ArgumentException.CanNotAddNullItem"));
                if (i.Text.Length > longestText) longestText = i.Text.Length;
                if (i.Text.Length <= selectText) selectText = i.Text.Length;
                if (i.Value > maxValue) maxValue = i.Value;
                if (i.Value <= selectValue) selectValue = i.Value;
            }
            // Replacing the items also drops any earlier SetRange filter, because the value range
            // is recomputed from the new items.
            _allItems = _visibleItems = new List<ChoiceItem>(value);

            _maxLength = (longestText == 0 ? int.MaxValue : longestText);
            _minLength = (selectText == int.MaxValue ? 0 : selectText);
            _minValue = (selectValue == int.MaxValue ? 0 : selectValue);
            _maxValue = (maxValue == int.MinValue ? int.MaxValue : maxValue);

            _partialInput = string.Empty;

            // Keeps the selection only if an item with the same value exists in the new list,
            // matched by value rather than by reference; no ValueChanged is raised here.
            if (_selectedItem != null) _selectedItem = FindByValue(_selectedItem.Value);

        }
    }
    /// <summary>
    /// Gets or sets the index of selected items in Items.
    /// </summary>
    public int SelectedItemIndex
    {
        get
        {
            // IndexOf also yields -1 if the selected item is not in the visible list.
            if (_selectedItem != null) return _visibleItems.IndexOf(_selectedItem);
            return -1;
        }
        set
        {
            ChoiceItem item = null;
            // An index out of range selects nothing, which clears the selection.
            if (value >= 0 && value < _visibleItems.Count) item = _visibleItems[value];
            if (item != _selectedItem)
            {
                _selectedItem = item;
                // The caret is clamped to the base Length because the newly selected text may be
                // shorter.
                int i = Math.Min(SelectionEnd, Length);
                SetSelection(i, i);
                OnChanged();
            }
        }
    }

    public override int MinimumLength
    {
        get
        {
            // With prompting disabled the segment may be left empty, so its minimum length is 0;
            // ItemMinLength keeps the raw shortest text length.
            if (PromptEnabled == false) return 0;
            return _minLength;
        }
    }


    public int ItemMinLength
    {
        get
        {
            return _minLength;
        }
    }
    public override int MaximumLength
    {
        get
        {
            return _maxLength;
        }
    }

    public override int CurrentLength
    {
        get
        {
            if (_selectedItem != null) return _selectedItem.Text.Length;
            return 0;
        }
    }



    public override SegmentStatus Status
    {
        get
        {
            // Only a selected item counts as Full; pending partial input alone leaves the segment
            // Empty.
            if (_selectedItem != null) return SegmentStatus.Full;
            return SegmentStatus.Empty;
        }
    }

    public override bool IsOver
    {
        get
        {
            // With RequireComplete, a selection still waiting on more alias characters in
            // _partialInput is not over yet.
            if (RequireComplete)
            {
                return Status == SegmentStatus.Full && string.IsNullOrEmpty(_partialInput);
            }
            return Status == SegmentStatus.Full;
        }
    }



    public override string Text
    {
        get
        {
            if (ShowPromptChar == true && PromptEnabled == true)
            {
                if (_selectedItem != null) return _selectedItem.Text;
                // With no selection, shows the prompt character repeated to the shortest item
                // length, for example "___" for PromptChar '_' and a shortest text of 3.
                return new string(PromptChar, MinimumLength);
            }


            if (_selectedItem != null) return _selectedItem.Text;
            return string.Empty;
        }
    }

    /// <summary>
    /// Gets or sets a value that indicates whether the input is required.
    /// </summary>
    public bool PromptEnabled
    {
        get
        {
            return _promptEnabled;
        }
        set
        {
            if (_promptEnabled != value)
            {
                _promptEnabled = value;
            }
        }
    }


    public bool RequireComplete
    {
        get
        {
            // Disabling the prompt forces RequireComplete to read true, whatever the stored flag
            // says.
            if (PromptEnabled == false) return true;
            return _requireComplete;
        }
        set
        {
            if (_requireComplete != value)
            {
                _requireComplete = value;
            }
        }
    }



    public override int DefaultSelection
    {
        get
        {
            // When completion is required, the default caret goes to the end of the text.
            if (RequireComplete) return Length;
            return base.DefaultSelection;
        }
    }

    public override bool AutoConvert
    {
        get
        {
            // Always true, and the setter is ignored, so alias matching in Insert is always
            // case-insensitive and text matching always allows converted characters.
            return true;
        }
        set
        {
        }
    }



    public override OperationResult Insert(ref string text)
    {
        int start = SelectionEnd;
        // Nothing happens, and the input is left untouched, when there is no text or when the
        // caret is at or past the end and the segment is already over.
        if (string.IsNullOrEmpty(text) || (start >= Length && (IsOver)))
        {
            return OperationResult.Success;
        }
        // Number of characters after the caret, used at the end to place the caret when the new
        // text is shorter than start.
        int suffix = Text.Length - start;

        bool anySuccess = false;
        bool anyFail = false;
        string temp = text;
        // Each pass consumes one character and tries four matches in order: appended to
        // _partialInput against aliases, alone against aliases, appended to the text before the
        // caret against item texts, and alone against item texts. In each, an exact match with no
        // longer candidate, or a single candidate, completes the insert and returns the unconsumed
        // rest; several candidates continue with the next character.
        while (temp.Length > 0)
        {
            char item = temp[0];
            temp = temp.Remove(0, 1);
            int equalCount;
            int containCount;
            ChoiceItem equal;
            ChoiceItem contain;
            // Continues an alias match that is already in progress.
            if (_partialInput.Length > 0)
            {
                _partialInput += item;
                if (FindSelectedItem(_partialInput, out equalCount, out equal, out containCount, out contain) == true)
                {
                    anySuccess = true;
                    // An exact alias is selected at once, but input keeps being read while some
                    // longer alias still begins with it.
                    if (equalCount > 0)
                    {
                        _selectedItem = equal;
                        if (containCount == 0) return CompleteInsert(ref text, temp, anyFail);
                        continue;
                    }
                    else if (containCount == 1)
                    {
                        _selectedItem = contain;
                        return CompleteInsert(ref text, temp, anyFail);
                    }
                    else
                    {
                        // Several aliases still match, so nothing is selected yet.
                        continue;
                    }
                }
            }
            // Otherwise the character starts a new alias match on its own.
            _partialInput = item.ToString();
            if (FindSelectedItem(_partialInput, out equalCount, out equal, out containCount, out contain) == true)
            {
                anySuccess = true;
                if (equalCount > 0)
                {
                    _selectedItem = equal;
                    if (containCount == 0) return CompleteInsert(ref text, temp, anyFail);
                    continue;
                }
                else if (containCount == 1)
                {
                    _selectedItem = contain;
                    return CompleteInsert(ref text, temp, anyFail);
                }
                else
                {
                    continue;
                }
            }
            // No alias matches, so the text before the caret, without prompt characters, is
            // extended by this character and matched against the start of item texts. Example:
            // with "Jan", "June" and "July" and no aliases, typing "Jul" selects Jan after "J",
            // then June after "Ju" with two candidates left, and completes on July after "Jul".
            _partialInput = string.Empty;
            string w = Text.Substring(0, start).Trim(PromptChar);
            if (w.Length > 0)
            {
                if (FindSelectedItemForInsert(w + item.ToString(), out equalCount, out equal, out containCount, out contain) == true)
                {
                    anySuccess = true;
                    // The caret moves past the new character before SkipMatchedText drops typed
                    // characters that the chosen item already shows.
                    start += 1;
                    if (equalCount > 0)
                    {
                        _selectedItem = equal;
                        if (containCount == 0) return CompleteInsert(ref text, SkipMatchedText(start, temp), anyFail);
                        continue;
                    }
                    else if (containCount > 0)
                    {
                        // Unlike the alias path, the first of several prefix matches is selected
                        // at once, so the text shows a candidate while more characters are
                        // awaited.
                        _selectedItem = contain;
                        if (containCount == 1) return CompleteInsert(ref text, SkipMatchedText(start, temp), anyFail);
                        continue;
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            // Falls back to matching the character alone as the first character of an item text,
            // starting over at position 0.
            start = 0;
            if (FindSelectedItemForInsert(item.ToString(), out equalCount, out equal, out containCount, out contain) == true)
            {
                anySuccess = true;
                start = 1;
                if (equalCount > 0)
                {
                    _selectedItem = equal;
                    if (containCount == 0) return CompleteInsert(ref text, SkipMatchedText(start, temp), anyFail);
                    continue;
                }
                else if (containCount > 0)
                {
                    _selectedItem = contain;
                    if (containCount == 1) return CompleteInsert(ref text, SkipMatchedText(start, temp), anyFail);
                    continue;
                }
                else
                {
                    continue;
                }
            }
            // The character matched nothing and is dropped; if anything else matched, the insert
            // then reports HasInvalid instead of Success.
            anyFail = true;
        }
        // Returns Fail only when no character matched at all; the loop has consumed every
        // character by now, so text becomes empty below.
        if (anySuccess == false) return OperationResult.Fail;
        // If start passed the end of a shorter new text, the caret keeps its distance from the
        // end, clamped at 0.
        if (start > Text.Length)
        {
            start = Text.Length - suffix;
            if (start < 0) start = 0;
        }
        SetSelection(start, start);
        text = temp;
        OnChanged();
        if (anyFail == false) return OperationResult.Success;
        return OperationResult.HasInvalid;
    }

    /// <summary>
    /// Finishes an insert once an item is settled: the caret goes to the end of its text, text is
    /// set to the characters not yet read so a following segment can take them, partial input is
    /// cleared and ValueChanged is raised.
    /// </summary>
    OperationResult CompleteInsert(ref string text, string rest, bool anyFail)
    {
        SetSelection(Text.Length, Text.Length);
        text = rest;
        _partialInput = string.Empty;
        OnChanged();
        if (anyFail == false) return OperationResult.Success;
        return OperationResult.HasInvalid;
    }

    /// <summary>
    /// Drops from the front of rest each character that equals, ignoring case, the shown text at
    /// successive positions from start; a position that doesn't match is passed over without
    /// stopping. Example: Text "July" with start 1 turns rest "uly-5" into "-5", and turns rest
    /// "ly" into "" because 'l' matches at position 2.
    /// </summary>
    string SkipMatchedText(int start, string rest)
    {
        string shown = Text;
        for (int p = start; p < shown.Length && rest.Length > 0; p++)
        {
            if (string.Compare(shown, p, rest[0].ToString(), 0, 1, true, CultureInfo.InvariantCulture) == 0)
            {
                rest = rest.Remove(0, 1);
            }
        }
        return rest;
    }

    /// <summary>
    /// A null or empty string removes; otherwise the selection collapses to its lower end and the
    /// text is inserted there.
    /// </summary>
    public override OperationResult Replace2(ref string a)
    {
        if (a == null || a.Length <= 0)
        {
            return Remove();
        }
        int start = SelectionStart <= SelectionEnd ? SelectionStart : SelectionEnd;
        SetSelection(start, start);
        return Insert(ref a);
    }

    public override OperationResult Remove()
    {
        // Any non-empty selection removes the whole item, since part of an item text can't be
        // kept; a bare caret removes nothing but still reports Success.
        if (SelectionStart != SelectionEnd)
        {
            _partialInput = string.Empty;
            _selectedItem = null;
            SetSelection(DefaultSelection, DefaultSelection);
            OnChanged();
        }


        return OperationResult.Success;
    }

    /// <summary>
    /// Unlike Remove, this always clears and always raises ValueChanged.
    /// </summary>
    public override void Clear()
    {
        _partialInput = string.Empty;
        _selectedItem = null;
        SetSelection(0, 0);
        OnChanged();
    }
    public override OperationResult SetText(ref string a)
    {
        if (a == null || a.Length < MinimumLength) return OperationResult.Fail;
        _selectedItem = null;
        // Tries prefixes of a from min(a.Length, MaximumLength) down to MinimumLength and takes
        // the first exact, unconverted text match, so the longest item wins. Example: with "May"
        // and "March", "March 5" matches "March" and leaves " 5" in a.
        for (int i = a.Length > MaximumLength ? MaximumLength : a.Length; i >= MinimumLength; i--)
        {
            string s2 = a.Substring(0, i);
            ChoiceItem item = FindByText(s2);
            if (item != null)
            {
                _selectedItem = item;
                a = a.Remove(0, i);
                break;
            }
        }
        // With no item matched, a leading run of prompt or fill characters as long as
        // MinimumLength is read as an empty segment; when MinimumLength is 0 this always succeeds
        // without consuming anything.
        if (_selectedItem == null)
        {
            if (a.StartsWith(new string(PromptChar, MinimumLength))
                || a.StartsWith(new string(MaskedSegment.FillChar, MinimumLength)))
            {
                a = a.Remove(0, MinimumLength);
                Clear();
                return OperationResult.Success;
            }
            return OperationResult.Fail;
        }
        _partialInput = string.Empty;
        SetSelection(Text.Length, Text.Length);
        OnChanged();
        return OperationResult.Success;
    }

    /// <summary>
    /// Scans visible items with MatchStart, counting exact alias matches and items with longer
    /// aliases, and returns the first item of each kind; the result is true when either count is
    /// positive.
    /// </summary>
    bool FindSelectedItem(string text, out int equalCount, out ChoiceItem equal, out int containCount, out ChoiceItem contain)
    {
        containCount = 0;
        equalCount = 0;
        equal = null;
        contain = null;
        foreach (ChoiceItem item in _visibleItems)
        {
            int r = item.MatchStart(text, AutoConvert);
            if (r > 0)
            {
                if (containCount == 0) contain = item;
                containCount += 1;
            }
            else if (r == 0)
            {
                if (equalCount == 0) equal = item;
                equalCount += 1;
            }
        }
        return equalCount > 0 || containCount > 0;
    }

    /// <summary>
    /// Same counting as FindSelectedItem but with MatchWhole, so it matches the start of display
    /// texts instead of aliases.
    /// </summary>
    bool FindSelectedItemForInsert(string text, out int equalCount, out ChoiceItem equal, out int containCount, out ChoiceItem contain)
    {
        containCount = 0;
        equalCount = 0;
        equal = null;
        contain = null;
        foreach (ChoiceItem item in _visibleItems)
        {
            int r = item.MatchWhole(text, AutoConvert);
            if (r > 0)
            {
                if (containCount == 0) contain = item;
                containCount += 1;
            }
            else if (r == 0)
            {
                if (equalCount == 0) equal = item;
                equalCount += 1;
            }
        }
        return equalCount > 0 || containCount > 0;
    }




    /// <summary>
    /// Returns the first visible item whose text equals text exactly, without conversion; null or
    /// empty text gives null.
    /// </summary>
    public ChoiceItem FindByText(string text)
    {
        if (text == null || text.Length <= 0) return null;
        foreach (ChoiceItem item in _visibleItems)
        {
            int val = item.MatchWhole(text, false);
            if (val == 0)
            {
                return item;
            }
        }
        return null;
    }


    /// <summary>
    /// Returns the first visible item with this value; items hidden by SetRange, and later items
    /// that repeat a value, are never returned.
    /// </summary>
    public ChoiceItem FindByValue(int value)
    {
        foreach (ChoiceItem item in _visibleItems)
        {
            if (item.Value == value)
            {
                return item;
            }
        }
        return null;
    }

    #region IMemoExposable

    /// <summary>
    /// Returns a memo that stores the internal state.
    /// </summary>
    /// <returns></returns>
    public override object SaveState()
    {
        // The item lists are stored by reference; SetRange and the Items setter assign new lists
        // rather than editing them, so a snapshot keeps its own item set.
        return new SavedState(this);
    }

    /// <summary>
    /// Restores the internal state.
    /// </summary>
    /// <param name="memo"></param>
    public override void RestoreState(object memo)
    {
        // The base part is restored for any memo; the list fields are restored only when the memo
        // is a SavedState.
        base.RestoreState(memo);
        SavedState save = memo as SavedState;
        if (save != null)
        {
            _partialInput = save.PartialInput;
            _allItems = save._allItems;
            _visibleItems = save.VisibleItems;
            _selectedItem = save.Selected;
            _maxLength = save.MaxLength;
            _minLength = save.MinLength;
            _maxValue = save._maxValue;
            _minValue = save._minValue;
            _promptEnabled = save.PromptEnabled;
            _requireComplete = save.RequireComplete;
        }
    }
    #endregion

    /// <summary>
    /// Gets a minimum option value, but after calling SetRange, it changes to a value that is set.
    /// </summary>
    public int MinValue
    {
        get
        {
            return this._minValue;
        }
    }

    /// <summary>
    /// Gets a maximum option value, but after calling SetRange, it changes to a value that is set.
    /// </summary>
    public int MaxValue
    {
        get
        {
            return this._maxValue;
        }
    }

    /// <summary>
    /// Gets the value of the selected item, or NoSelection when no item is selected.
    /// </summary>
    public int Value
    {
        get
        {
            if (_selectedItem != null) return _selectedItem.Value;
            return NoSelection;
        }
    }

    /// <summary>
    /// Gets or sets the handler used to listen to the valueChange events.
    /// </summary>
    public Action<int> ValueChanged
    {
        get
        {
            return onEditValueListChange;
        }
        set
        {
            onEditValueListChange = value;

        }
    }


    /// <summary>
    /// Selects the item with the specified value.
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    public void SelectValue(int s)
    {
        {
            // A value with no visible item clears the selection; unlike the SelectedItemIndex
            // setter, this raises no ValueChanged.
            ChoiceItem item = FindByValue(s);
            if (item != _selectedItem)
            {
                _selectedItem = item;
                int i = Math.Min(SelectionEnd, Length);
                SetSelection(i, i);
            }
        }
    }

    public void SetRange(int minValue, int maxValue)
    {
        // An inverted range throws; an unchanged range does nothing.
        if (minValue > maxValue) throw new ArgumentException(GrapeCity.Wpf.SpreadSheet.CellType.Editors.SR.GetString("IntegerSegment.Limit"));
        if (this._minValue != minValue || this._maxValue != maxValue)
        {
            this._minValue = minValue;
            this._maxValue = maxValue;

            // Keeps the items whose value lies in the inclusive range, then recomputes the text
            // length bounds from them alone. Example: values 1 to 12 with SetRange(4, 6) leave 4,
            // 5 and 6; if none remain, MaximumLength becomes int.MaxValue and the minimum becomes
            // 0.
            _visibleItems = new List<ChoiceItem>();
            foreach (ChoiceItem i in _allItems)
            {
                if (i.Value >= this._minValue && i.Value <= this._maxValue)
                {
                    _visibleItems.Add(i);
                }
            }
            int longestText = 0;
            int selectText = int.MaxValue;
            foreach (ChoiceItem i in _visibleItems)
            {
                if (i.Text.Length > longestText) longestText = i.Text.Length;
                if (i.Text.Length <= selectText) selectText = i.Text.Length;
            }

            _maxLength = (longestText == 0 ? int.MaxValue : longestText);
            _minLength = (selectText == int.MaxValue ? 0 : selectText);

            _partialInput = string.Empty;

            // A selected item outside the new range is cleared, without raising ValueChanged.
            if (_selectedItem != null) _selectedItem = FindByValue(_selectedItem.Value);

        }
    }

    public void SelectClamped(int value)
    {
        // Clamps into MinValue..MaxValue before selecting, so 15 with a range of 1 to 12 selects
        // value 12; if no item has the clamped value, the selection is cleared.
        if (value > MaxValue) value = MaxValue;
        if (value < MinValue) value = MinValue;
        SelectValue(value);
    }

    void OnChanged()
    {
        // Handlers receive the current Value, which is NoSelection when the segment is empty.
        if (ValueChanged != null) ValueChanged(Value);
    }

    /// <summary>
    /// Gets the item value of the item that there is a character specified by the pos.
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public int GetValueAt(int pos)
    {
        // With no selection, pos is looked up as an item value, and that value is returned if an
        // item has it; otherwise the current Value is returned, which is NoSelection when empty.
        if (_selectedItem == null)
        {
            ChoiceItem v = FindByValue(pos);
            if (v != null) return v.Value;
        }
        return Value;
    }

    /// <summary>
    /// Gets the displaying text of the item that there is a character specified by the pos.
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public string GetTextAt(int pos)
    {
        // Works like GetValueAt but returns text, and the lookup happens only while ShowPromptChar
        // is set; otherwise the current Text is returned.
        if (_selectedItem == null)
        {
            if (ShowPromptChar)
            {
                ChoiceItem v = FindByValue(pos);
                if (v != null) return v.Text;
            }
        }
        return Text;
    }

    /// <summary>
    /// It is the class having snapshot of ListSegment.
    /// </summary>
    protected class SavedState : AbstractSegment.SegmentState
    {
        /// <summary>
        /// Snapshot fields mirror the segment's fields one to one and are copied back by
        /// RestoreState.
        /// </summary>
        public string PartialInput;
        public List<ChoiceItem> _allItems;
        public ChoiceItem Selected;
        public List<ChoiceItem> VisibleItems;
        public int MaxLength;
        public int MinLength;
        public int _maxValue;
        public int _minValue;
        public bool PromptEnabled;
        public bool RequireComplete;
        public SavedState(ListSegment a)
            : base(a)
        {
            PartialInput = a._partialInput;
            _allItems = a._allItems;
            VisibleItems = a._visibleItems;
            Selected = a._selectedItem;
            MaxLength = a._maxLength;
            MinLength = a._minLength;
            _maxValue = a._maxValue;
            _minValue = a._minValue;
            PromptEnabled = a._promptEnabled;
            RequireComplete = a._requireComplete;
        }
    }

}
