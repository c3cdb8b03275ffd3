using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using GrapeCity.Windows.Text;

/// <summary>
/// Segmented text: the visible segments' texts, in order, make the text, and the selection runs
/// from one CharPosition to another across them. Edits go to the segments the selection touches.
/// </summary>
internal partial class FieldEditHost : ActionTarget, ISnapable
{
    /// <summary>
    /// The segments a caret may stop in: visible ones that are not read-only and not literals.
    /// </summary>
    public static readonly ISegmentFilter FocusableSegmentCondition = new CompositeFilter(new VisibleEditableFilter(), new TypeFilterComparer(typeof(LiteralSegment), false), true);

    private static readonly ISegmentFilter VisibleSegmentCondition = new VisibleFilter();

    internal SegmentCollection _segments;

    private CharPosition _selectionStart = new CharPosition(0, 0);
    private CharPosition _selectionEnd = new CharPosition(0, 0);

    /// <summary>
    /// Set while the literals are shown in place of the input; the text is then read-only until
    /// HideLiterals ends it.
    /// </summary>
    internal bool _isReadOnly;

    public FieldEditHost()
    {
        _segments = new SegmentCollection();
        _segments.CollectionChanged += new NotifyCollectionChangedEventHandler(Segments_CollectionChanged);
    }

    public event EventHandler TextChanged;

    public override SegmentCollection Fields
    {
        get
        {
            return _segments;
        }
    }

    public override string Text
    {
        get
        {
            StringBuilder sb = new StringBuilder();
            foreach (ISegment segment in _segments)
            {
                if (segment.Visible)
                {
                    sb.Append(segment.Text);
                }
            }

            return sb.ToString();
        }
    }

    public string SelectedText
    {
        get
        {
            return GetSelectedText(false);
        }
    }

    public override CharPosition SelectionStart
    {
        get
        {
            return _selectionStart;
        }
    }

    public override CharPosition SelectionEnd
    {
        get
        {
            return _selectionEnd;
        }
    }

    public override bool IsReadOnly
    {
        get
        {
            return _isReadOnly;
        }
        protected set
        {
            _isReadOnly = value;
        }
    }

    /// <summary>
    /// The start of the first focusable segment, or 0:0 when there is none.
    /// </summary>
    public override CharPosition DefaultSelection
    {
        get
        {
            int index = _segments.FindIndexOfSegment<ISegment>(0, FocusableSegmentCondition);
            if (index == -1)
            {
                return new CharPosition(0, 0);
            }

            return new CharPosition(index, _segments[index].DefaultSelection);
        }
    }

    /// <summary>
    /// Puts the caret at DefaultSelection.
    /// </summary>
    internal void MoveToDefaultSelection()
    {
        CharPosition position = DefaultSelection;
        SetSelection(position, position);
    }

    /// <summary>
    /// Ends the literal display started by ShowLiterals, so the text can be edited again.
    /// </summary>
    internal void HideLiterals()
    {
        _isReadOnly = false;
    }

    /// <summary>
    /// Shows the literals and makes the text read-only until HideLiterals.
    /// </summary>
    internal void ShowLiterals()
    {
        _isReadOnly = true;
    }

    public override void SetSelection(CharPosition start, CharPosition end)
    {
        SetRawSelection(Clamp(start), Clamp(end), true);
    }

    internal override void SetRawSelection(CharPosition start, CharPosition end, bool updateSegments)
    {
        _selectionStart = start;
        _selectionEnd = end;

        if (!updateSegments)
        {
            return;
        }

        CharPosition first = start <= end ? start : end;
        CharPosition last = start <= end ? end : start;
        bool forward = start <= end;
        for (int i = 0; i < _segments.Count; i++)
        {
            ISegment segment = _segments[i];
            int from;
            int to;
            if (i < first.SegmentIndex || i > last.SegmentIndex)
            {
                from = 0;
                to = 0;
            }
            else
            {
                from = i == first.SegmentIndex ? first.Offset : 0;
                to = i == last.SegmentIndex ? last.Offset : segment.Length;
            }

            if (forward)
            {
                segment.SetSelection(from, to);
            }
            else
            {
                segment.SetSelection(to, from);
            }
        }
    }

    /// <summary>
    /// Brings a position into the segments: a negative segment index takes the offset as an
    /// offset into the whole text, and the offset is kept within the segment.
    /// </summary>
    private CharPosition Clamp(CharPosition position)
    {
        if (_segments.Count == 0)
        {
            return new CharPosition(0, 0);
        }

        if (position.SegmentIndex < 0)
        {
            return CharPosition.FromAbsoluteOffset(position.Offset, this);
        }

        int index = Math.Min(position.SegmentIndex, _segments.Count - 1);
        int offset = Math.Max(0, Math.Min(position.Offset, _segments[index].Length));
        return new CharPosition(index, offset);
    }

    public override OperationResult Insert(ref string text)
    {
        return ApplyInsert(ref text, false, false);
    }

    public virtual OperationResult InsertWithSign(ref string a)
    {
        return Insert(ref a);
    }

    public virtual OperationResult InsertWithSign(ref string a, bool isTyping)
    {
        return InsertWithSign(ref a);
    }

    /// <summary>
    /// Removes the selection, then gives the text to the segment at the caret and to the visible
    /// segments after it, each taking what it can (a literal takes only its own characters). What
    /// is taken is removed from text.
    /// </summary>
    protected virtual OperationResult ApplyInsert(ref string text, bool overtype, bool skipValidation)
    {
        if (string.IsNullOrEmpty(text))
        {
            return OperationResult.Success;
        }

        if (IsReadOnly)
        {
            return OperationResult.Fail;
        }

        OperationResult result = OperationResult.Success;
        if (SelectionStart != SelectionEnd)
        {
            result |= Remove();
        }

        CharPosition caret = SelectionEnd;
        int index = caret.SegmentIndex;
        if (index < 0 || index >= _segments.Count || !FocusableSegmentCondition.Matches(_segments[index]))
        {
            index = _segments.FindIndexOfSegment<ISegment>(Math.Max(0, index), FocusableSegmentCondition);
        }

        bool taken = false;
        while (index != -1 && !string.IsNullOrEmpty(text))
        {
            ISegment segment = _segments[index];
            string before = text;
            OperationResult segmentResult = overtype ? segment.Replace2(ref text) : segment.Insert(ref text);
            caret = new CharPosition(index, segment.SelectionEnd);
            if (text != before)
            {
                taken = true;
            }

            if ((segmentResult & OperationResult.Fail) != OperationResult.Fail)
            {
                result |= segmentResult;
            }
            else
            {
                result |= segmentResult & ~OperationResult.Fail;
            }

            if (string.IsNullOrEmpty(text))
            {
                break;
            }

            index = _segments.FindIndexOfSegment<ISegment>(index + 1, VisibleSegmentCondition);
            if (index != -1)
            {
                _segments[index].SetSelection(0, overtype ? 1 : 0);
            }
        }

        if (!taken)
        {
            result |= OperationResult.Fail;
        }
        else if (!string.IsNullOrEmpty(text) && !skipValidation)
        {
            result |= OperationResult.HasUnprocessedInput;
        }

        SetRawSelection(caret, caret, true);
        RaiseTextChanged();
        return result;
    }

    /// <summary>
    /// Removes the selected part of every segment, last segment first, and leaves the caret at the
    /// start of the selection.
    /// </summary>
    public override OperationResult Remove()
    {
        if (SelectionStart == SelectionEnd)
        {
            return OperationResult.Success;
        }

        if (IsReadOnly)
        {
            return OperationResult.Fail;
        }

        CharPosition first = SelectionStart < SelectionEnd ? SelectionStart : SelectionEnd;
        CharPosition last = SelectionStart < SelectionEnd ? SelectionEnd : SelectionStart;
        OperationResult result = OperationResult.Success;
        for (int i = last.SegmentIndex; i >= first.SegmentIndex; i--)
        {
            ISegment segment = _segments[i];
            if (segment.SelectionStart != segment.SelectionEnd)
            {
                result |= segment.Remove();
            }
        }

        CharPosition caret = new CharPosition(first.SegmentIndex, _segments[first.SegmentIndex].SelectionEnd);
        SetRawSelection(caret, caret, true);
        RaiseTextChanged();
        return result;
    }

    public override void Clear()
    {
        foreach (ISegment segment in _segments)
        {
            segment.Clear();
        }

        MoveToDefaultSelection();
        RaiseTextChanged();
    }

    /// <summary>
    /// Clears, then enters the text from the default position.
    /// </summary>
    public override OperationResult SetText(ref string text)
    {
        Clear();
        if (string.IsNullOrEmpty(text))
        {
            return OperationResult.Success;
        }

        return ApplyInsert(ref text, false, true);
    }

    /// <summary>
    /// The selected parts of the visible segments, in order.
    /// </summary>
    public virtual string GetSelectedText(bool isAllowClear)
    {
        if (SelectionStart == SelectionEnd)
        {
            return string.Empty;
        }

        CharPosition first = SelectionStart < SelectionEnd ? SelectionStart : SelectionEnd;
        CharPosition last = SelectionStart < SelectionEnd ? SelectionEnd : SelectionStart;
        StringBuilder sb = new StringBuilder();
        for (int i = first.SegmentIndex; i <= last.SegmentIndex && i < _segments.Count; i++)
        {
            if (_segments[i].Visible)
            {
                sb.Append(_segments[i].SelectedText);
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Called for each segment added, so it takes the host's settings.
    /// </summary>
    protected virtual void PropagateToSegment(ISegment segment)
    {
        segment.SetSelection(0, 0);
    }

    protected virtual void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        RaiseTextChanged();
    }

    private void Segments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.NewItems != null)
        {
            foreach (ISegment segment in e.NewItems)
            {
                PropagateToSegment(segment);
            }
        }
        else if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            foreach (ISegment segment in _segments)
            {
                PropagateToSegment(segment);
            }
        }

        OnItemsChanged(sender, e);
    }

    /// <summary>
    /// Called after a segment's shape changed (such as its length): the selection is brought back
    /// into the segments and the text is published again.
    /// </summary>
    internal void UpdateDisplayedText()
    {
        SetSelection(SelectionStart, SelectionEnd);
        RaiseTextChanged();
    }

    /// <summary>
    /// Called after the segments were put back from a snapshot.
    /// </summary>
    internal void OnSegmentsChanged()
    {
        RaiseTextChanged();
    }

    protected void RaiseTextChanged()
    {
        if (_segments.IsTextUpdateDisabled)
        {
            return;
        }

        EventHandler handler = TextChanged;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    public virtual object SaveState()
    {
        return new SegmentDocumentState(this);
    }

    public virtual void RestoreState(object state)
    {
        SegmentDocumentState documentState = state as SegmentDocumentState;
        if (documentState == null)
        {
            return;
        }

        foreach (KeyValuePair<ISnapable, object> pair in documentState.SegmentStates)
        {
            pair.Key.RestoreState(pair.Value);
        }

        _isReadOnly = documentState.ReadOnly;
        SetRawSelection(documentState.SelectionStart, documentState.SelectionEnd, false);
    }

    /// <summary>
    /// The selection, the read-only flag and the state of every segment that can save one.
    /// </summary>
    protected internal class SegmentDocumentState
    {
        public CharPosition SelectionStart;
        public CharPosition SelectionEnd;
        public bool ReadOnly;
        public List<KeyValuePair<ISnapable, object>> SegmentStates;

        public SegmentDocumentState(FieldEditHost target)
        {
            SelectionStart = target._selectionStart;
            SelectionEnd = target._selectionEnd;
            ReadOnly = target._isReadOnly;
            SegmentStates = new List<KeyValuePair<ISnapable, object>>();
            foreach (ISegment segment in target._segments)
            {
                ISnapable snapable = segment as ISnapable;
                if (snapable != null)
                {
                    SegmentStates.Add(new KeyValuePair<ISnapable, object>(snapable, snapable.SaveState()));
                }
            }
        }
    }
}
