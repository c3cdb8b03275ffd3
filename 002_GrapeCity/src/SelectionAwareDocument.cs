/*
 * Extends the field-edit host with two document-wide flags that it pushes down to segments.
 * IsEditable sets optional integer segments' IsRequired and list segments' PromptEnabled, and
 * IsAutoSelect sets integer segments' IsRightAligned and list segments' RequireComplete.
 * PropagateToSegment applies the same mapping to a single segment. After each insert the document
 * raises ResultChanged and ORs the handlers' result into the operation result. Both flags are
 * saved and restored with the document state.
 */
using System;
using GrapeCity.Windows.Text;

internal class SelectionAwareDocument : FieldEditHost
{
    private EventHandler<TextOperationEventArgs> _resultChanged;
    /// <summary>
    /// Starts true, with auto-select off, so a new document is editable.
    /// </summary>
    private bool _editable = true;
    private bool _autoSelect;

    public SelectionAwareDocument()
    {
    }

    public bool IsEditable
    {
        get
        {
            return this._editable;
        }
        set
        {
            if (this._editable != value)
            {
                this._editable = value;
                foreach (ISegment segment in this._segments)
                {
                    if (segment is OptionalIntegerSegment optionalSegment)
                        optionalSegment.IsRequired = value;
                    else if (segment is ListSegment listSegment)
                        listSegment.PromptEnabled = value;
                }
                // Only IsEditable raises this; the IsAutoSelect setter raises nothing.
                this.RaiseTextChanged();
            }
        }
    }

    public bool IsAutoSelect
    {
        get
        {
            return this._autoSelect;
        }
        set
        {
            if (this._autoSelect != value)
            {
                this._autoSelect = value;
                foreach (ISegment segment in this._segments)
                {
                    if (segment is IntegerSegment integerSegment)
                        integerSegment.IsRightAligned = value;
                    else if (segment is ListSegment listSegment)
                        listSegment.RequireComplete = value;
                }
            }
        }
    }

    public override void Clear()
    {
        base.Clear();
        // In auto-select mode on a writable document, the caret is then placed at the end of the
        // first focusable segment; if none is found, the base result stands.
        if (this.IsAutoSelect && !this.IsReadOnly)
        {
            int index = this._segments.FindIndexOfSegment<ISegment>(0, FieldEditHost.FocusableSegmentCondition);
            if (index != -1)
            {
                CharPosition position = new CharPosition(index, this._segments[index].Length);
                this.SetSelection(position, position);
            }
        }
    }

    protected override OperationResult ApplyInsert(ref string text, bool overtype, bool skipValidation)
    {
        OperationResult operationResult = base.ApplyInsert(ref text, overtype, skipValidation);
        if (this.IsAutoSelect && this.SelectionEnd.SegmentIndex != -1)
        {
            ISegment segment = this._segments[this.SelectionEnd.SegmentIndex];
            // Keeps the caret at or after Text.Length - CurrentLength of its segment: with text
            // length 4 and current length 1, a caret at 0 moves to 3.
            int position = Math.Max(this.SelectionEnd.Offset, segment.Text.Length - segment.CurrentLength);
            CharPosition first = new CharPosition(this.SelectionEnd.SegmentIndex, position);
            this.SetSelection(first, first);
        }
        // Raised after every insert, whether auto-select is on or not; the handlers' result is
        // OR-ed in.
        operationResult |= this.RaiseOperation();
        return operationResult;
    }

    protected override void PropagateToSegment(ISegment segment)
    {
        base.PropagateToSegment(segment);
        // Uses the same mapping as the setters, applied to this segment from the current flags.
        if (segment is IntegerSegment integerSegment)
        {
            integerSegment.IsRightAligned = this.IsAutoSelect;
            if (integerSegment is OptionalIntegerSegment optionalSegment)
                optionalSegment.IsRequired = this.IsEditable;
        }
        else if (segment is ListSegment listSegment)
        {
            listSegment.RequireComplete = this.IsAutoSelect;
            listSegment.PromptEnabled = this.IsEditable;
        }
    }

    public override object SaveState()
    {
        return new SelectionAwareDocument.DocumentState(this);
    }

    public override void RestoreState(object info)
    {
        base.RestoreState(info);
        // Other state types leave the flags as they are. The fields are set directly, so segments
        // are not notified again.
        if (!(info is SelectionAwareDocument.DocumentState))
            return;
        SelectionAwareDocument.DocumentState state = (SelectionAwareDocument.DocumentState)info;
        this._editable = state.Editable;
        this._autoSelect = state.AutoSelect;
    }

    public event EventHandler<TextOperationEventArgs> ResultChanged
    {
        add
        {
            // Lock-free add: builds a combined delegate and repeats the compare-exchange until no
            // other thread has changed the field in between. Remove works the same way with
            // Delegate.Remove.
            EventHandler<TextOperationEventArgs> resultChanged = this._resultChanged;
            EventHandler<TextOperationEventArgs> comparand;
            do
            {
                comparand = resultChanged;
                EventHandler<TextOperationEventArgs> handler = (EventHandler<TextOperationEventArgs>)Delegate.Combine(comparand, value);
                resultChanged = System.Threading.Interlocked.CompareExchange<EventHandler<TextOperationEventArgs>>(ref this._resultChanged, handler, comparand);
            }
            while (resultChanged != comparand);
        }
        remove
        {
            EventHandler<TextOperationEventArgs> resultChanged = this._resultChanged;
            EventHandler<TextOperationEventArgs> comparand;
            do
            {
                comparand = resultChanged;
                EventHandler<TextOperationEventArgs> handler = (EventHandler<TextOperationEventArgs>)Delegate.Remove(comparand, value);
                resultChanged = System.Threading.Interlocked.CompareExchange<EventHandler<TextOperationEventArgs>>(ref this._resultChanged, handler, comparand);
            }
            while (resultChanged != comparand);
        }
    }

    protected virtual void OnResultChanged(TextOperationEventArgs e)
    {
        // With no handlers, nothing runs and RaiseOperation returns Success.
        if (this._resultChanged == null)
            return;
        this._resultChanged(this, e);
    }

    /// <summary>
    /// Handlers may overwrite e.Result, which is what gets returned; source, null by default,
    /// travels as SecondaryValue.
    /// </summary>
    internal OperationResult RaiseOperation(ChangeSource? source = null)
    {
        TextOperationEventArgs e = new TextOperationEventArgs();
        e.Result = OperationResult.Success;
        e.SecondaryValue = source;
        this.OnResultChanged(e);
        return e.Result;
    }

    protected internal class DocumentState : FieldEditHost.SegmentDocumentState
    {
        public bool Editable;
        public bool AutoSelect;

        /// <summary>
        /// Copies the raw flag fields alongside the base snapshot.
        /// </summary>
        public DocumentState(SelectionAwareDocument target)
          : base(target)
        {
            this.Editable = target._editable;
            this.AutoSelect = target._autoSelect;
        }
    }
}
