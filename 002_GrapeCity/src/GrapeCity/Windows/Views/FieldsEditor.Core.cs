/*
 * Forms the core of an editor whose text is a row of fields, each field supplying one segment to a
 * FieldEditHost document. Every edit, selection change and key action runs through a
 * SegmentActionExecutor that is created and wired to this editor on first access. The executor's
 * events come back here to refresh the field text, move the active field to the caret, push text
 * to the UI scope and raise the changed events. The public Text and Select members work in
 * absolute offsets, which are converted to CharPosition pairs (segment index and offset) for the
 * executor. Field-set transactions nest, and only the outermost end raises the pending events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Windows.Text;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using Field = GrapeCity.Wpf.SpreadSheet.CellType.Editors.Field;

namespace GrapeCity.Windows.Views
{
    /// <summary>
    /// An editor whose text is a row of fields (one segment each in the segment document): the
    /// caret moves from field to field, keys and typed text go through the segments action
    /// executor, which keeps undo and raises the change events.
    /// </summary>
    internal abstract partial class FieldsEditor
    {
        /// <summary>
        /// The control types that have already been given class command handlers; the list is
        /// shared by all editors and read and written only under its own lock.
        /// </summary>
        private static readonly List<Type> registeredFieldsTypes = new List<Type>();

        /// <summary>
        /// Null until the first read of SegmentsActionExecutor; only that getter assigns it.
        /// </summary>
        private SegmentActionExecutor _segmentsActionExecutor;
        private SegmentAlternateTextManager _alternateTextManager;
        private FieldsEditMode _fieldsEditMode = FieldsEditMode.Unfixed;
        private ShowLiterals _showLiterals = ShowLiterals.Always;
        private Field _activeField;
        private Field _currentInputField;
        private Field _defaultActiveField;
        private string _fullComposition = string.Empty;
        /// <summary>
        /// The nesting depth of field-set transactions, where 0 means no transaction is open.
        /// </summary>
        private int _fieldSetTransactionDepth;
        private bool _canExitOnLastChar;
        private bool _checkModifiedOnDropDownValueSubmission;
        private bool _isDropDownOpen;
        /// <summary>
        /// Together with _lastSelectionLength, this holds the selection that was last reported, so
        /// a SelectionChanged event from the executor that changes neither value raises nothing.
        /// </summary>
        private int _lastSelectionStart;
        private int _lastSelectionLength;

        protected FieldsEditor(EditBase owner)
            : base(owner)
        {
        }

        #region Executor and segments

        /// <summary>
        /// Created on first use rather than in the constructor, because derived editors build the
        /// executor from state their own constructors set.
        /// </summary>
        internal SegmentActionExecutor SegmentsActionExecutor
        {
            get
            {
                if (_segmentsActionExecutor == null)
                {
                    // The field is assigned before WireEvents runs. WireEvents reads this same
                    // property, and an unassigned field would make it build a second executor.
                    _segmentsActionExecutor = CreateSegmentsActionExecutor();
                    WireEvents();
                }
                return _segmentsActionExecutor;
            }
        }

        protected virtual SegmentActionExecutor CreateSegmentsActionExecutor()
        {
            // The default executor edits a new, empty FieldEditHost; an override that builds over
            // another document type makes Segments return null.
            return new SegmentActionExecutor(new FieldEditHost());
        }

        /// <summary>
        /// The segment document the executor edits.
        /// </summary>
        internal FieldEditHost Segments
        {
            // This is an as cast, so it gives null when the executor's document is not a
            // FieldEditHost.
            get { return SegmentsActionExecutor.Segments as FieldEditHost; }
        }

        protected virtual void WireEvents()
        {
            SegmentsActionExecutor.TextChanged += SegmentsActionExecutor_TextChanged;
            SegmentsActionExecutor.SelectionChanged += SegmentsActionExecutor_SelectionChanged;
            SegmentsActionExecutor.TextChanging += SegmentsActionExecutor_TextChanging;
            SegmentsActionExecutor.OperationStarted += SegmentsActionExecutor_BeforeExecuteAction;
            SegmentsActionExecutor.OperationEnded += SegmentsActionExecutor_AfterExecuteAction;
            SegmentsActionExecutor.Executed += SegmentsActionExecutor_ActionExecuted;
        }

        /// <summary>
        /// Removes exactly the handlers that WireEvents adds, so an override of one needs the
        /// matching override of the other.
        /// </summary>
        protected virtual void UnwireEvents()
        {
            SegmentsActionExecutor.TextChanged -= SegmentsActionExecutor_TextChanged;
            SegmentsActionExecutor.SelectionChanged -= SegmentsActionExecutor_SelectionChanged;
            SegmentsActionExecutor.TextChanging -= SegmentsActionExecutor_TextChanging;
            SegmentsActionExecutor.OperationStarted -= SegmentsActionExecutor_BeforeExecuteAction;
            SegmentsActionExecutor.OperationEnded -= SegmentsActionExecutor_AfterExecuteAction;
            SegmentsActionExecutor.Executed -= SegmentsActionExecutor_ActionExecuted;
        }

        protected virtual void SegmentsActionExecutor_BeforeExecuteAction(object sender, OperationEventArgs e)
        {
        }

        /// <summary>
        /// After an operation the active field follows the caret and the fields redraw.
        /// </summary>
        protected virtual void SegmentsActionExecutor_AfterExecuteAction(object sender, OperationEventArgs e)
        {
            // A canceled operation leaves the Modified flag, the active field and the caret as
            // they were.
            if (e.OperationContext.Canceled)
            {
                return;
            }
            // Modified is set only while NeedCheckModified is on and the text really differs from
            // the start of the operation. For example, original "ab" now "" sets it, while ""
            // before and after leaves it unchanged.
            if (NeedCheckModified && e.OperationContext.OriginalText != Segments.Text)
            {
                Modified = true;
            }
            // The active field is moved to the caret first, because UpdateCaret draws the caret in
            // whatever field is active.
            SyncActiveFieldWithCaret();
            UpdateCaret();
        }

        protected virtual void SegmentsActionExecutor_ActionExecuted(object sender, OperationEventArgs e)
        {
            // OperationResult is tested as a bit mask, so any result that carries the Fail bit
            // skips the status update, even if it also has other bits set.
            if (!e.OperationContext.Canceled && (e.OperationContext.OperationResult & OperationResult.Fail) != OperationResult.Fail)
            {
                UpdateInputStatus();
            }
        }

        protected virtual void SegmentsActionExecutor_TextChanged(object sender, EventArgs e)
        {
            // The fields take their text from the segments before anything reads Text.
            UpdateFieldText();
            // The text is pushed to the UI scope only when it differs, so the scope is never set
            // to identical text again.
            if (UiScope != null && UiScope.Text != Text)
            {
                UiScope.SetTextFromEditor(Text);
            }
            RaiseTextChangedEvents(e);
        }

        private void SegmentsActionExecutor_SelectionChanged(object sender, EventArgs e)
        {
            // Compares against the last values that were reported. For example, a second event
            // while the selection is still start 3, length 0 raises nothing.
            if (_lastSelectionStart != SelectionStart || _lastSelectionLength != SelectionLength)
            {
                _lastSelectionStart = SelectionStart;
                _lastSelectionLength = SelectionLength;
                OnSelectionChanged(e);
            }
        }

        private void SegmentsActionExecutor_TextChanging(object sender, TextChangingEventArgs e)
        {
            OnTextChanging(e);
        }

        internal virtual void RaiseTextChangedEvents(EventArgs e)
        {
            OnTextChanged(e);
        }

        /// <summary>
        /// Runs the events an operation left pending (text changed, value checks) once the
        /// executor is idle again.
        /// </summary>
        internal void RaisePendingEvents(OperationContext context)
        {
            if (context == null)
            {
                return;
            }
            // Pending text events run when the text has changed since the operation began, or when
            // the context asks for them anyway.
            if (context.OriginalText != Segments.Text || context.NotifyTextChanging)
            {
                OnRaisePendingTextChangedEvent(context);
            }
        }

        internal virtual void OnRaisePendingTextChangedEvent(OperationContext context)
        {
            // The base only marks Modified, and only while a caller has NeedCheckModified switched
            // on.
            if (NeedCheckModified)
            {
                Modified = true;
            }
        }

        protected virtual void TryRaisePendingEvents(OperationContext context)
        {
            // Nothing is raised before the UI scope is initialized, so the pending events of an
            // edit made during setup are dropped.
            if (UiScope.IsInitialized)
            {
                RaisePendingEvents(context);
            }
        }

        internal virtual void OnSetTextCompleted(OperationContext context)
        {
            UpdateFieldText();
            Refresh();
        }

        /// <summary>
        /// The base has no minimum or maximum to check and always reports success.
        /// </summary>
        internal virtual OperationResult RaiseSegmentsMaxMinValidateEvnet(bool forceUpdateText)
        {
            return OperationResult.Success;
        }

        protected virtual bool IsValueOutOfRange()
        {
            return false;
        }

        #endregion

        #region Text and selection

        public override string Text
        {
            get { return Segments.Text; }
            set
            {
                // Null is treated as empty. Text equal to the current text returns early, so the
                // executor does not run and no undo step or event follows.
                string text = value ?? string.Empty;
                if (text == Segments.Text)
                {
                    return;
                }
                OperationContext context = SegmentsActionExecutor.Execute(delegate(ActionTarget target, OperationContext operationContext)
                {
                    string newText = text;
                    // SetText's result is stored on the operation context, which Execute returns
                    // and which is then handed to OnSetTextCompleted.
                    operationContext.OperationResult = target.SetText(ref newText);
                }, false, true);
                OnSetTextCompleted(context);
            }
        }

        public override int SelectionStart
        {
            get
            {
                // The smaller end is used because the selection may run backwards, and an empty
                // position reads as offset 0.
                CharPosition start = Segments.SelectionStart < Segments.SelectionEnd ? Segments.SelectionStart : Segments.SelectionEnd;
                return start.IsEmpty ? 0 : CharPosition.GetAbsoluteOffset(start, Segments);
            }
            set
            {
                Select(value, 0);
            }
        }

        public override int SelectionLength
        {
            get
            {
                // If either end is an empty position, the length is 0. The absolute value makes a
                // backward selection give a positive length.
                if (Segments.SelectionStart.IsEmpty || Segments.SelectionEnd.IsEmpty)
                {
                    return 0;
                }
                return Math.Abs(CharPosition.GetAbsoluteOffset(Segments.SelectionEnd, Segments) - CharPosition.GetAbsoluteOffset(Segments.SelectionStart, Segments));
            }
            set
            {
                // Setting the length keeps the current start and clamps the end as Select does.
                Select(SelectionStart, value);
            }
        }

        public override string SelectedText
        {
            get { return Segments.SelectedText; }
            set
            {
                string text = value ?? string.Empty;
                SegmentsActionExecutor.Execute(delegate(ActionTarget target, OperationContext context)
                {
                    string newText = text;
                    // The new text goes in through target.Insert as a single executor operation.
                    context.OperationResult = target.Insert(ref newText);
                }, true, true);
            }
        }

        public override void Select(int start, int length)
        {
            // Negative arguments throw, but values past the end are clamped. With a text length of
            // 5, Select(3, 10) selects 3 to 5 and Select(9, 2) becomes a caret at 5.
            if (start < 0)
            {
                throw new ArgumentOutOfRangeException("start");
            }
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("length");
            }
            int textLength = TextLength;
            start = Math.Min(start, textLength);
            int end = Math.Min(start + length, textLength);
            // Offsets are converted to segment positions before the executor runs; the delegate
            // captures the converted values.
            CharPosition startPosition = CharPosition.FromAbsoluteOffset(start, Segments);
            CharPosition endPosition = CharPosition.FromAbsoluteOffset(end, Segments);
            SegmentsActionExecutor.Execute(delegate(ActionTarget target, OperationContext context)
            {
                target.SetSelection(startPosition, endPosition);
            }, false, false);
        }

        public override void SelectAll()
        {
            // Runs through the executor by action name, the same path the keys take.
            SegmentsActionExecutor.ExecuteByName(ActionTypeRegistry.SelectAllActionName, null);
        }

        public override void Clear()
        {
            SegmentsActionExecutor.Execute(delegate(ActionTarget target, OperationContext context)
            {
                target.Clear();
            }, true, true);
        }

        public override bool CanUndo
        {
            get { return SegmentsActionExecutor.HasPendingUndo; }
        }

        public override void Undo()
        {
            // Does nothing when the editor is read-only or nothing is pending.
            if (CanUndo && !ReadOnly)
            {
                SegmentsActionExecutor.ToggleUndo();
            }
        }

        public override void ClearUndo()
        {
            SegmentsActionExecutor.ClearUndo();
        }

        /// <summary>
        /// True when any field holds typed text.
        /// </summary>
        internal bool HasInputText
        {
            get { return !string.IsNullOrEmpty(Segments.Text); }
        }

        /// <summary>
        /// The text of the IME composition being typed, shown in the current input field.
        /// </summary>
        internal string FullComposition
        {
            get { return _fullComposition; }
            // Null is stored as empty, so readers never get null back.
            set { _fullComposition = value ?? string.Empty; }
        }

        /// <summary>
        /// Where the caret stands as a segment index and offset.
        /// </summary>
        internal CharPosition CaretPosition
        {
            get { return Segments.SelectionEnd; }
        }

        #endregion

        #region Fields

        internal virtual FieldCollection Fields
        {
            // The base has no fields. Null makes HasFields false, which turns every field loop
            // below into nothing.
            get { return null; }
        }

        internal virtual bool HasFields
        {
            get { return Fields != null && Fields.Count > 0; }
        }

        internal Field GetField(int index)
        {
            if (!HasFields || index < 0 || index >= Fields.Count)
            {
                return null;
            }
            // This is an as cast, so an item that is not a Field gives null.
            return Fields[index] as Field;
        }

        /// <summary>
        /// The field the caret stands in.
        /// </summary>
        internal Field ActiveField
        {
            get { return _activeField; }
            set
            {
                // Only a real change notifies. The old field hears false before the new one hears
                // true, and assigning the same field again raises nothing.
                if (_activeField != value)
                {
                    Field old = _activeField;
                    _activeField = value;
                    if (old != null)
                    {
                        old.OnActiveChanged(false);
                    }
                    if (value != null)
                    {
                        value.OnActiveChanged(true);
                    }
                }
            }
        }

        /// <summary>
        /// The field that takes the IME composition while it is typed.
        /// </summary>
        internal Field CurrentInputField
        {
            get { return _currentInputField; }
            set { _currentInputField = value; }
        }

        internal Field DefaultActiveField
        {
            get { return _defaultActiveField; }
            set
            {
                // Same guard: OnDefaultActiveFieldChanged runs only when the field really changes.
                if (_defaultActiveField != value)
                {
                    _defaultActiveField = value;
                    OnDefaultActiveFieldChanged();
                }
            }
        }

        internal virtual void OnDefaultActiveFieldChanged()
        {
        }

        internal virtual void OnFieldsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    Field field = item as Field;
                    if (field != null)
                    {
                        // A removed field that was active is forgotten without OnActiveChanged and
                        // then detached from this editor.
                        if (field == _activeField)
                        {
                            _activeField = null;
                        }
                        field.Detach();
                    }
                }
            }
            // A Reset does not list the removed items, so the active field is dropped here as
            // well.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                _activeField = null;
            }
            if (HasFields)
            {
                foreach (Field field in Fields)
                {
                    // Only fields not yet attached to this editor are attached, so fields that
                    // were already present stay as they are.
                    if (field.Editor != this)
                    {
                        field.Attach(this);
                    }
                }
            }
            // Order matters. The fields are attached first, because a field may create its segment
            // on attaching. The segments are rebuilt next, then the container is told. The active
            // field is synced only after that, since segment indices may have shifted, and the
            // redraw comes last.
            SyncSegmentsWithFields();
            FieldsInputContainer container = InputContainer as FieldsInputContainer;
            if (container != null)
            {
                container.OnFieldsCollectionChanged(e);
            }
            SyncActiveFieldWithCaret();
            Refresh();
        }

        /// <summary>
        /// The segment document follows the fields: one segment a field, in the fields' order,
        /// taken once the fields are attached (a date field makes its segment on attaching).
        /// </summary>
        internal virtual void SyncSegmentsWithFields()
        {
            SegmentCollection segments = Segments.Fields;
            // Clearing and refilling happen inside one update bracket, and the finally ensures
            // EndUpdate runs even if a field throws.
            segments.BeginUpdate();
            try
            {
                segments.Clear();
                if (HasFields)
                {
                    foreach (Field field in Fields)
                    {
                        ISegment segment = field.Segment;
                        // A field whose Segment is null adds nothing to the document.
                        if (segment != null)
                        {
                            segments.Add(segment);
                        }
                    }
                }
            }
            finally
            {
                segments.EndUpdate();
            }
        }

        /// <summary>
        /// Field-set transactions bracket a rebuild of the fields so the value survives it.
        /// </summary>
        internal virtual void BeginFieldSetTransaction()
        {
            // Calls nest. For example, Begin, Begin, End leaves depth 1 and raises nothing; the
            // second End brings it to 0 and raises the pending events.
            _fieldSetTransactionDepth++;
        }

        internal virtual void EndFieldSetTransaction(OperationContext context)
        {
            // An End without a matching Begin keeps the depth at 0 and does not go negative.
            if (_fieldSetTransactionDepth > 0)
            {
                _fieldSetTransactionDepth--;
            }
            if (_fieldSetTransactionDepth == 0)
            {
                // When the caller has no context, a new one is made with all three flags false.
                TryRaisePendingEvents(context ?? SegmentsActionExecutor.CreateOperationContext(false, false, false));
            }
        }

        internal bool IsInFieldSetTransaction
        {
            get { return _fieldSetTransactionDepth > 0; }
        }

        /// <summary>
        /// Each field takes its text from its segment again.
        /// </summary>
        internal void UpdateFieldText()
        {
            if (HasFields)
            {
                foreach (Field field in Fields)
                {
                    field.RefreshDisplayText();
                }
            }
        }

        internal void UpdateInputStatus()
        {
            // The active field is synced first, so each field updates its status against the
            // current active field.
            SyncActiveFieldWithCaret();
            if (HasFields)
            {
                foreach (Field field in Fields)
                {
                    field.UpdateInputStatus();
                }
            }
        }

        private void SyncActiveFieldWithCaret()
        {
            CharPosition caret = CaretPosition;
            // An empty caret, or a segment index beyond the fields, leaves ActiveField unchanged.
            if (!caret.IsEmpty && HasFields && caret.SegmentIndex < Fields.Count)
            {
                ActiveField = Fields[caret.SegmentIndex] as Field;
            }
        }

        internal void UpdateStates()
        {
            if (UiScope != null)
            {
                UiScope.UpdateVisualState();
            }
            if (HasFields)
            {
                foreach (Field field in Fields)
                {
                    field.UpdateVisual();
                }
            }
        }

        #endregion

        #region Caret and display

        internal void UpdateCaretOnField(Field field)
        {
            if (field != null)
            {
                field.UpdateCaret();
            }
            UpdateCaret();
        }

        /// <summary>
        /// Scrolls the caret into view and redraws it in the active field.
        /// </summary>
        internal void UpdateCaret()
        {
            FieldsInputContainer container = InputContainer as FieldsInputContainer;
            // A loaded container scrolls to the caret; when it is not loaded, the caret is drawn
            // directly in the active field.
            if (container != null && container.IsLoaded)
            {
                container.ScrollToCaret();
            }
            else
            {
                UpdateCaretInternal();
            }
        }

        internal override void UpdateCaretInternal()
        {
            if (_activeField != null)
            {
                _activeField.UpdateCaret();
            }
        }

        /// <summary>
        /// Redraws every field and the input container.
        /// </summary>
        internal void Refresh()
        {
            // The fields update their visuals first, and then the container's measure and
            // rendering are invalidated.
            UpdateVisual();
            InvalidateRenderScopeVisual();
        }

        internal virtual void UpdateVisual()
        {
            if (HasFields)
            {
                foreach (Field field in Fields)
                {
                    field.UpdateVisual();
                }
            }
        }

        public virtual void InvalidateRenderScopeVisual()
        {
            if (InputContainer != null)
            {
                InputContainer.InvalidateRenderScopeMeasure();
                InputContainer.InvalidateVisual();
            }
        }

        internal virtual System.Windows.TextDecorationCollection RecommendedTextDecorations
        {
            get { return null; }
        }

        public virtual void InvalidateRecommendedDecorations()
        {
            Refresh();
        }

        internal virtual void OnHighlightTextChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        internal override void UpdateSelectionVisual()
        {
            // The base selection visuals update first, and then every field redraws, since the
            // fields show the selection themselves.
            base.UpdateSelectionVisual();
            UpdateVisual();
        }

        /// <summary>
        /// The caret offset in a field for a point: the field's own measure, which editors with a
        /// prefix in front of the segment text shift first.
        /// </summary>
        protected virtual int GetCharPositionOffset(Field field, Point point)
        {
            return field.GetCharIndexFromPoint(point);
        }

        internal virtual IEnumerator GetLogicalChildren()
        {
            if (HasFields)
            {
                return Fields.GetEnumerator();
            }
            // With no fields, an empty enumerator is returned rather than null.
            return EmptyEnumerator.Instance;
        }

        public virtual AlternateTextHolder DisplayController
        {
            get { return null; }
        }

        public virtual EditorAlternateTextManager DisplayAlternateTextManager
        {
            get { return null; }
        }

        internal SegmentAlternateTextManager AlternateTextManager
        {
            get
            {
                if (_alternateTextManager == null)
                {
                    // Created on first use over Segments, which creates the executor too if it
                    // does not exist yet.
                    _alternateTextManager = new SegmentAlternateTextManager(this, Segments);
                }
                return _alternateTextManager;
            }
        }

        /// <summary>
        /// Hides the watermark layer, as typing starts.
        /// </summary>
        internal void HideWatermark()
        {
            FieldsInputContainer container = InputContainer as FieldsInputContainer;
            if (container != null)
            {
                // Only the container's flag is cleared, and an editor without a
                // FieldsInputContainer does nothing.
                container.ShouldShowAlternateText = false;
            }
        }

        #endregion

        #region Edit mode and state

        public new FieldsEditMode EditMode
        {
            get { return _fieldsEditMode; }
            // This hides the base EditMode with a separate value, so code that holds the editor as
            // its base type reads the base member instead.
            set { _fieldsEditMode = value; }
        }

        /// <summary>
        /// Whether the literal fields show while the editable fields are still empty.
        /// </summary>
        internal ShowLiterals ShowLiterals
        {
            get { return _showLiterals; }
            set
            {
                // Redraws only on a real change.
                if (_showLiterals != value)
                {
                    _showLiterals = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Whether typing the last character of the last field moves the focus on.
        /// </summary>
        internal bool CanExitOnLastChar
        {
            get { return _canExitOnLastChar; }
            set { _canExitOnLastChar = value; }
        }

        internal bool CheckModifiedOnDropDownValueSubmission
        {
            get { return _checkModifiedOnDropDownValueSubmission; }
            set { _checkModifiedOnDropDownValueSubmission = value; }
        }

        internal virtual bool IsDropDownOpenInternal
        {
            get { return _isDropDownOpen; }
        }

        internal void SetDropDownOpen(bool isOpen)
        {
            // Only records the state; IsDropDownOpenInternal and the editor actions read it.
            _isDropDownOpen = isOpen;
        }

        #endregion

        #region Spin

        internal virtual SpinBase Spin
        {
            get { return null; }
        }

        internal virtual bool CanSpin(bool increasing)
        {
            // The base ignores the direction and allows a spin whenever a Spin exists and permits
            // it.
            return Spin != null && Spin.AllowSpin;
        }

        protected virtual void ProcessSpin(bool increasing)
        {
        }

        /// <summary>
        /// The field a spin acts on: the active field when it spins, else the first field that
        /// does.
        /// </summary>
        internal ISpinTarget GetSpinableField()
        {
            // An active field that spins is used even if it takes no input; with no fields at all,
            // the null cast result is returned.
            ISpinTarget target = ActiveField as ISpinTarget;
            if (target != null || !HasFields)
            {
                return target;
            }
            foreach (Field field in Fields)
            {
                target = field as ISpinTarget;
                // Outside the active field, only a field that spins and also takes input
                // qualifies.
                if (target != null && field.IsInputable)
                {
                    return target;
                }
            }
            return null;
        }

        protected void ProcessSpinByField(bool increasing)
        {
            ISpinTarget field = GetSpinableField();
            if (field != null && Spin != null)
            {
                PerformSpinByField(field, Spin.Increment, increasing);
            }
        }

        internal virtual void PerformSpinByField(ISpinTarget field, int spinIncrement, bool increasing)
        {
            if (field != null)
            {
                // A down spin negates the step, so an increment of 5 gives +5 going up and −5
                // going down.
                field.OnSpinned(increasing ? spinIncrement : -spinIncrement, true);
            }
        }

        protected internal void OnSpinUp(EventArgs e)
        {
            if (Spin != null)
            {
                Spin.RaiseSpinUp(this, e);
            }
        }

        protected internal void OnSpinDown(EventArgs e)
        {
            if (Spin != null)
            {
                Spin.RaiseSpinDown(this, e);
            }
        }

        internal void ProcessUpKey()
        {
            try
            {
                if (CanSpin(true))
                {
                    // The spin runs before the event, so handlers of the event see the new value.
                    ProcessSpin(true);
                    OnSpinUp(EventArgs.Empty);
                }
            }
            finally
            {
                // The flag is reset in the finally, so it is cleared even when the spin throws or
                // no spin happens.
                SegmentsActionExecutor.IsSpin = false;
            }
        }

        internal void ProcessDownKey()
        {
            try
            {
                if (CanSpin(false))
                {
                    ProcessSpin(false);
                    OnSpinDown(EventArgs.Empty);
                }
            }
            finally
            {
                SegmentsActionExecutor.IsSpin = false;
            }
        }

        #endregion

        #region Keys

        protected override void ProcessTextInputCore(string text)
        {
            string input = text;
            SegmentsActionExecutor.Execute(delegate(ActionTarget target, OperationContext context)
            {
                // The typed text is inserted as one executor operation; Insert may change the text
                // through its ref parameter.
                context.OperationResult = target.Insert(ref input);
            }, true, true, true);
        }

        internal void ProcessCharKey(char c)
        {
            ProcessTextInputCore(c.ToString());
        }

        protected internal override void ProcessBackSpaceKey()
        {
            ProcessBackSpaceKey(ModifierKeys.None);
        }

        internal void ProcessBackSpaceKey(ModifierKeys modifiers)
        {
            // Ctrl selects the word-wise delete and any other modifier selects the
            // single-character delete; Delete below follows the same rule.
            string name = (modifiers & ModifierKeys.Control) != 0 ? ActionTypeRegistry.DeleteLeftWordActionActionName : ActionTypeRegistry.DeleteLeftActionActionName;
            SegmentsActionExecutor.ExecuteByName(name, null, true, true, true);
        }

        protected internal override void ProcessDeleteKey()
        {
            ProcessDeleteKey(ModifierKeys.None);
        }

        internal void ProcessDeleteKey(ModifierKeys modifiers)
        {
            string name = (modifiers & ModifierKeys.Control) != 0 ? ActionTypeRegistry.DeleteRightWordActionActionName : ActionTypeRegistry.DeleteRightActionActionName;
            SegmentsActionExecutor.ExecuteByName(name, null, true, true, true);
        }

        protected internal override void ProcessTabKey()
        {
            ProcessTabKey(ModifierKeys.None);
        }

        /// <summary>
        /// Tab moves to the next field (Shift+Tab to the previous); past the last or first field
        /// the focus leaves the control.
        /// </summary>
        internal void ProcessTabKey(ModifierKeys modifiers)
        {
            // Only the Shift bit is tested, so Ctrl+Shift+Tab also moves back.
            if ((modifiers & ModifierKeys.Shift) != 0)
            {
                PreviousFieldThenControl();
            }
            else
            {
                NextFieldThenControl();
            }
        }

        internal void ProcessEndKey(ModifierKeys modifiers)
        {
            bool shift = (modifiers & ModifierKeys.Shift) != 0;
            string name;
            // Ctrl+End goes to the last input segment and plain End goes to the end of the whole
            // text; Shift turns either move into a selection.
            if ((modifiers & ModifierKeys.Control) != 0)
            {
                name = shift ? ActionTypeRegistry.SelectToLastActionName : ActionTypeRegistry.MoveToLastActionName;
            }
            else
            {
                name = shift ? ActionTypeRegistry.SelectToEndActionName : ActionTypeRegistry.MoveToEndActionName;
            }
            SegmentsActionExecutor.ExecuteByName(name, null, false, false);
        }

        internal void ProcessHomeKey(ModifierKeys modifiers)
        {
            bool shift = (modifiers & ModifierKeys.Shift) != 0;
            string name;
            if ((modifiers & ModifierKeys.Control) != 0)
            {
                // Mirrors End: Ctrl+Home goes to the first input segment, and plain Home goes to
                // the start of the whole text.
                name = shift ? ActionTypeRegistry.SelectToFirstActionName : ActionTypeRegistry.MoveToFirstActionName;
            }
            else
            {
                name = shift ? ActionTypeRegistry.SelectToStartActionName : ActionTypeRegistry.MoveToStartActionName;
            }
            SegmentsActionExecutor.ExecuteByName(name, null, false, false);
        }

        /// <summary>
        /// The IME keys take the plain moves with no modifiers.
        /// </summary>
        internal void ProcessIMELeftKey()
        {
            SegmentsActionExecutor.ExecuteByName(ActionTypeRegistry.CaretLeftActionActionName, null, false, false);
        }

        internal void ProcessIMERightKey()
        {
            SegmentsActionExecutor.ExecuteByName(ActionTypeRegistry.CaretRightActionActionName, null, false, false);
        }

        internal void ProcessIMEHomeKey()
        {
            ProcessHomeKey(ModifierKeys.None);
        }

        internal void ProcessIMEEndKey()
        {
            ProcessEndKey(ModifierKeys.None);
        }

        internal void ProcessIMESpaceKey()
        {
            // A space typed during IME input is inserted like any typed character.
            ProcessCharKey(' ');
        }

        /// <summary>
        /// Moves the caret to the start of the next editable field; false when there is none.
        /// </summary>
        internal bool NextField()
        {
            return MoveToField(true);
        }

        internal bool PreviousField()
        {
            return MoveToField(false);
        }

        internal void NextFieldThenControl()
        {
            if (!NextField())
            {
                // When there is no field to move to, the focus leaves the control with a Tab exit.
                OnKeyExit(new KeyExitEventArgs(ExitKey.Tab));
            }
        }

        internal void PreviousFieldThenControl()
        {
            if (!PreviousField())
            {
                OnKeyExit(new KeyExitEventArgs(ExitKey.ShiftTab));
            }
        }

        private bool MoveToField(bool forward)
        {
            SegmentCollection segments = Segments.Fields;
            // An empty caret starts just before the first segment going forward (-1) or just after
            // the last going back (Count), so every segment is checked.
            int index = CaretPosition.IsEmpty ? (forward ? -1 : segments.Count) : CaretPosition.SegmentIndex;
            // For example, with the caret in segment 2 of 5, a forward move checks segments 3 and
            // 4; if neither can take focus, the result is false.
            for (int i = forward ? index + 1 : index - 1; i >= 0 && i < segments.Count; i += forward ? 1 : -1)
            {
                if (FieldEditHost.FocusableSegmentCondition.Matches(segments[i]))
                {
                    // The caret lands at offset 0 of the segment found.
                    CharPosition position = new CharPosition(i, 0);
                    SegmentsActionExecutor.Execute(delegate(ActionTarget target, OperationContext context)
                    {
                        target.SetSelection(position, position);
                    }, false, false);
                    return true;
                }
            }
            return false;
        }

        public void OnMouseDown(MouseButtonEventArgs e)
        {
            Field field = e.OriginalSource as Field;
            // Only clicks whose original source is one of this editor's fields are handled.
            if (field == null || !HasFields)
            {
                return;
            }
            int index = Fields.IndexOf(field);
            if (index < 0)
            {
                return;
            }
            int offset = GetCharPositionOffset(field, e.GetPosition(field));
            // A negative offset from the field's measure is clamped to 0.
            CharPosition position = new CharPosition(index, Math.Max(0, offset));
            bool extend = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;
            // Shift-click keeps the current anchor and moves the active end to the click; a plain
            // click collapses the selection there.
            CharPosition anchor = extend ? Segments.SelectionStart : position;
            SegmentsActionExecutor.Execute(delegate(ActionTarget target, OperationContext context)
            {
                target.SetSelection(anchor, position);
            }, false, false);
        }

        public void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Runs the select-word action by name on the caret the preceding mouse-down placed.
            SegmentsActionExecutor.ExecuteByName(ActionTypeRegistry.SelectWordActionName, null, false, false);
        }

        public void OnMouseWheel(MouseWheelEventArgs e)
        {
            // The wheel is ignored when the editor is disabled or read-only, has no spin, has
            // wheel spinning turned off, or has an inactive UI scope.
            if (!Enabled || ReadOnly || Spin == null || !Spin.SpinOnWheel || !UiScope.IsActive)
            {
                return;
            }
            // For example, a Delta of 120 spins up and -120 spins down; a zero Delta spins nothing
            // but the event is still marked handled.
            if (e.Delta > 0)
            {
                ProcessUpKey();
            }
            else if (e.Delta < 0)
            {
                ProcessDownKey();
            }
            e.Handled = true;
        }

        #endregion

        #region Commands

        internal static FieldsEditor GetFieldsEditor(FrameworkElement element)
        {
            if (element == null)
            {
                return null;
            }
            // ReadLocalValue finds only a locally set value and otherwise returns
            // DependencyProperty.UnsetValue, which the as cast turns into null.
            return element.ReadLocalValue(InstanceProperty) as FieldsEditor;
        }

        /// <summary>
        /// Registers the field editing, navigation and spin commands once per control type.
        /// </summary>
        internal static void RegisterFieldsCommandHandlers(Type controlType, bool registerSelectionCommands)
        {
            lock (registeredFieldsTypes)
            {
                for (int i = 0; i < registeredFieldsTypes.Count; i++)
                {
                    // A type counts as registered when it or any of its base types is in the list,
                    // so with a base type registered, a derived type returns at once.
                    if (registeredFieldsTypes[i].IsAssignableFrom(controlType))
                    {
                        return;
                    }
                }
                registeredFieldsTypes.Add(controlType);
            }
            // Registration happens after the type is added and outside the lock, so a second call
            // for the same type returns before registering again.
            TypingHelper.RegisterClassHandlers(controlType);
            if (registerSelectionCommands)
            {
                SelectionCommandHelper.RegisterClassHandlers(controlType);
            }
        }

        internal static void OnClearCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FieldsEditor editor = GetFieldsEditor(sender as FrameworkElement);
            if (editor != null && editor.Enabled && !editor.ReadOnly && editor.IsSourceInScope(e.Source))
            {
                // NeedCheckModified is on only around Clear, and the finally turns it off even if
                // Clear throws.
                editor.NeedCheckModified = true;
                try
                {
                    editor.Clear();
                }
                finally
                {
                    editor.NeedCheckModified = false;
                }
                e.Handled = true;
            }
        }

        internal static void OnClearCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            FieldsEditor editor = GetFieldsEditor(sender as FrameworkElement);
            // Answers only for an enabled, writable editor; in all other cases the event is left
            // unhandled for another handler to answer.
            if (editor != null && editor.Enabled && !editor.ReadOnly)
            {
                e.CanExecute = true;
                e.Handled = true;
            }
        }

        private static partial class SelectionCommandHelper
        {
            internal static void RegisterClassHandlers(Type controlType)
            {
                // Shift+End, Ctrl+End and Ctrl+Shift+End get key gestures; the field navigation
                // commands registered below have none here.
                CommandHelper.RegisterCommandHandler(controlType, FieldsEditingCommands.SelectToEnd, OnShiftEndKeyDownHandler, OnQueryCommandStatus, new InputGesture[] { new KeyGesture(Key.End, ModifierKeys.Shift) });
                CommandHelper.RegisterCommandHandler(controlType, FieldsEditingCommands.MoveToLast, OnControlEndKeyDownHandler, OnQueryCommandStatus, new InputGesture[] { new KeyGesture(Key.End, ModifierKeys.Control) });
                CommandHelper.RegisterCommandHandler(controlType, FieldsEditingCommands.SelectToLast, OnControlShiftEndKeyDownHandler, OnQueryCommandStatus, new InputGesture[] { new KeyGesture(Key.End, ModifierKeys.Control | ModifierKeys.Shift) });
                CommandHelper.RegisterCommandHandler(controlType, FieldsEditingCommands.NextField, OnNextFieldCommandExecuted, OnQueryCommandStatus, null);
                CommandHelper.RegisterCommandHandler(controlType, FieldsEditingCommands.NextFieldThenControl, OnNextFieldThenControlCommandExecuted, OnQueryCommandStatus, null);
                CommandHelper.RegisterCommandHandler(controlType, FieldsEditingCommands.PreviousField, OnPreviousFieldCommandExecuted, OnQueryCommandStatus, null);
                CommandHelper.RegisterCommandHandler(controlType, FieldsEditingCommands.PreviousFieldThenControl, OnPreviousFieldThenControlCommandExecuted, OnQueryCommandStatus, null);
            }
        }

        /// <summary>
        /// A user action on the editor (a command); it is ignored while the drop-down is open,
        /// since the drop-down has the keys then.
        /// </summary>
        public abstract class AbstractFieldsEditorAction
        {
            private readonly FieldsEditor _owner;

            protected AbstractFieldsEditorAction(FieldsEditor owner)
            {
                if (owner == null)
                {
                    // A null owner is rejected, so Owner is never null.
                    throw new ArgumentNullException("owner");
                }
                _owner = owner;
            }

            internal FieldsEditor Owner
            {
                get { return _owner; }
            }

            protected bool IgnoreActionWhenDropDownOpen
            {
                // Read from the owner on every call, so the value always reflects the current
                // drop-down state.
                get { return _owner.IsDropDownOpenInternal; }
            }

            public abstract void Run();
        }

        #endregion
    }
}
