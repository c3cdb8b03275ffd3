/*
 * Runs edit commands against an ActionTarget and coordinates the events, nesting, validation
 * reporting and one-step undo around them. The Execute and ExecuteByName overloads funnel into
 * Execute(CommandBase, ...), which captures an OperationContext, runs the command through
 * RunOperation (optionally first as a rolled-back trial so TextChanging handlers can cancel),
 * updates undo state and raises the change events. BeginChange and EndChange split that flow so a
 * caller can edit the segments in between, and must be used in pairs. A nesting counter limits
 * OperationStarted and OperationEnded to the outermost call, and the Suspend count holds back
 * change events until the executor is idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using GrapeCity.Windows.Text;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal partial class SegmentActionExecutor : ISnapable, IUndoableEditor
{
    #region Delegates and Events

    /// <summary>
    /// Created on first use by EventHandlers, so an executor with no subscribers allocates no
    /// handler list.
    /// </summary>
    private EventHandlerList _events;

    /// <summary>
    /// Every event below stores its delegates here under its own static key object; each On method
    /// reads the combined delegate back and invokes it only if a handler is attached.
    /// </summary>
    protected EventHandlerList EventHandlers
    {
        get
        {
            if (_events == null)
            {
                _events = new EventHandlerList();
            }

            return _events;
        }
    }

    #region Text Changed
    private static readonly object TextChangedEvent = new object();

    public event EventHandler TextChanged
    {
        add
        {
            EventHandlers.AddHandler(TextChangedEvent, value);
        }
        remove
        {
            EventHandlers.RemoveHandler(TextChangedEvent, value);
        }
    }

    protected virtual void OnTextChanged(EventArgs e)
    {
        EventHandler handler = (EventHandler)EventHandlers[TextChangedEvent];

        if (handler != null)
        {
            handler(this, e);
        }
    }
    #endregion Text Changed

    #region Text Changing
    private static readonly object TextChangingEvent = new object();

    /// <summary>
    /// Raised only from RaiseTextChanging with the proposed text; a handler that sets Cancel
    /// cancels the operation only when the context was created with canCanceled true.
    /// </summary>
    public event TextChangingEventHandler TextChanging
    {
        add
        {
            EventHandlers.AddHandler(TextChangingEvent, value);
        }
        remove
        {
            EventHandlers.RemoveHandler(TextChangingEvent, value);
        }
    }

    protected virtual void OnTextChanging(TextChangingEventArgs e)
    {
        TextChangingEventHandler handler = (TextChangingEventHandler)EventHandlers[TextChangingEvent];

        if (handler != null)
        {
            handler(this, e);
        }
    }
    #endregion Text Changing

    #region Selection Changed
    private static readonly object SelectionChangedEvent = new object();

    public event EventHandler SelectionChanged
    {
        add
        {
            EventHandlers.AddHandler(SelectionChangedEvent, value);
        }
        remove
        {
            EventHandlers.RemoveHandler(SelectionChangedEvent, value);
        }
    }

    protected virtual void OnSelectionChanged(EventArgs e)
    {
        EventHandler handler = (EventHandler)EventHandlers[SelectionChangedEvent];

        if (handler != null)
        {
            handler(this, e);
        }
    }
    #endregion Selection Changed

    #region Validation Failed
    private static readonly object ValidationFailedEvent = new object();

    /// <summary>
    /// Raised by RaiseChangeEvents with a ValueEventArgs whose ButtonFlags describe the invalid,
    /// unprocessed or out-of-bounds input.
    /// </summary>
    public event EventHandler ValidationFailed
    {
        add
        {
            EventHandlers.AddHandler(ValidationFailedEvent, value);
        }
        remove
        {
            EventHandlers.RemoveHandler(ValidationFailedEvent, value);
        }
    }

    protected virtual void OnValidationFailed(EventArgs e)
    {
        EventHandler handler = (EventHandler)EventHandlers[ValidationFailedEvent];

        if (handler != null)
        {
            handler(this, e);
        }
    }
    #endregion Validation Failed

    #region Executing
    private static readonly object ExecutingEvent = new object();

    /// <summary>
    /// Executing and Executed bracket each run of a command, including the rolled-back trial in
    /// ExecuteCore, so handlers can see them twice for one operation; BeginChange raises Executing
    /// and EndChange raises Executed.
    /// </summary>
    internal event EventHandler<OperationEventArgs> Executing
    {
        add
        {
            EventHandlers.AddHandler(ExecutingEvent, value);
        }
        remove
        {
            EventHandlers.RemoveHandler(ExecutingEvent, value);
        }
    }

    protected void OnExecuting(OperationEventArgs args)
    {
        EventHandler<OperationEventArgs> handler = (EventHandler<OperationEventArgs>)EventHandlers[ExecutingEvent];

        if (handler != null)
        {
            handler(this, args);
        }
    }
    #endregion

    #region Executed
    private static readonly object ExecutedEvent = new object();

    internal event EventHandler<OperationEventArgs> Executed
    {
        add
        {
            EventHandlers.AddHandler(ExecutedEvent, value);
        }
        remove
        {
            EventHandlers.RemoveHandler(ExecutedEvent, value);
        }
    }

    protected void OnExecuted(OperationEventArgs args)
    {
        EventHandler<OperationEventArgs> handler = (EventHandler<OperationEventArgs>)EventHandlers[ExecutedEvent];

        if (handler != null)
        {
            handler(this, args);
        }
    }
    #endregion

    #region Operation Started
    private static readonly object OperationStartedEvent = new object();

    /// <summary>
    /// OperationStarted and OperationEnded fire once per outermost Execute call or
    /// BeginChange/EndChange pair; nested calls only move the depth counter.
    /// </summary>
    internal event EventHandler<OperationEventArgs> OperationStarted
    {
        add
        {
            EventHandlers.AddHandler(OperationStartedEvent, value);
        }
        remove
        {
            EventHandlers.RemoveHandler(OperationStartedEvent, value);
        }
    }

    protected void OnOperationStarted(OperationEventArgs args)
    {
        EventHandler<OperationEventArgs> handler = (EventHandler<OperationEventArgs>)EventHandlers[OperationStartedEvent];

        if (handler != null)
        {
            handler(this, args);
        }
    }
    #endregion

    #region Operation Ended
    private static readonly object OperationEndedEvent = new object();

    internal event EventHandler<OperationEventArgs> OperationEnded
    {
        add
        {
            EventHandlers.AddHandler(OperationEndedEvent, value);
        }
        remove
        {
            EventHandlers.RemoveHandler(OperationEndedEvent, value);
        }
    }

    protected void OnOperationEnded(OperationEventArgs args)
    {
        EventHandler<OperationEventArgs> handler = (EventHandler<OperationEventArgs>)EventHandlers[OperationEndedEvent];

        if (handler != null)
        {
            handler(this, args);
        }
    }
    #endregion
    #endregion

    private ActionTarget _segments;
    /// <summary>
    /// Set when the text or selection changes while TextChanging handlers run, so RaiseTextChanging
    /// can move the context's original values to the changed ones afterwards.
    /// </summary>
    bool _textDirty_Disable = false;
    bool _selectionDirty_Disable = false;

    /// <summary>
    /// While true, Text returns _cachedText instead of the live segment text; ApplyTextOverride
    /// uses this so TextChanging handlers read the pre-change text, and NotifyTextChanged drops it
    /// as soon as the text really changes.
    /// </summary>
    bool _useCachedText = false;
    string _cachedText = string.Empty;

    bool _canUndoRedo = false;

    /// <summary>
    /// Nesting depth of Execute calls and BeginChange/EndChange pairs; 0 means no operation is
    /// running.
    /// </summary>
    int _actionExecutingDisableCount = 0;

    /// <summary>
    /// Suspend count; TextChanging and the change events are raised only while it is 0.
    /// </summary>
    int _stateCount = 0;

    /// <summary>
    /// Objects that snapshots and transactions capture; the constructor registers the segment
    /// target first.
    /// </summary>
    List<ISnapable> _snapables;

    /// <summary>
    /// _redoItem is the base state that ToggleUndo restores when _undoItem is null; _undoItem holds
    /// the post-edit state saved by that restore, so the next ToggleUndo can return to it.
    /// </summary>
    ISnapshot _undoItem;
    ISnapshot _redoItem;

    /// <summary>
    /// Per-instance name-to-type map used by CreateAction; entries added through ActionTypes affect
    /// only this executor.
    /// </summary>
    ActionTypeRegistry _actionTypeRepository = new ActionTypeRegistry();

    public SegmentActionExecutor(ActionTarget segments)
    {
        if (segments == null)
        {
            throw new ArgumentNullException("segments");
        }

        _segments = segments;
        // Any change to the field collection resets the undo base through
        // Fields_CollectionChanged.
        segments.Fields.CollectionChanged += new NotifyCollectionChangedEventHandler(Fields_CollectionChanged);
        _snapables = new List<ISnapable>();
        // The cast throws InvalidCastException if the target does not implement ISnapable.
        _snapables.Add((ISnapable)_segments);
    }

    /// <summary>
    /// State of each registered ISnapable at construction time, keyed by the object so RestoreState
    /// can hand each one back its own value.
    /// </summary>
    protected internal class SegmentSnapshot : ICloneable
    {
        private Dictionary<ISnapable, object> _states;
        public SegmentSnapshot(SegmentActionExecutor segmentsActionExecutor)
        {
            if (segmentsActionExecutor == null)
            {
                throw new ArgumentNullException("segmentsActionExecutor");
            }

            _states = new Dictionary<ISnapable, object>();
            // Only objects registered at this moment are captured; ones added to Snapables later
            // are not part of this snapshot.
            foreach (ISnapable snapable in segmentsActionExecutor._snapables)
            {
                _states.Add(snapable, snapable.SaveState());
            }
        }

        internal Dictionary<ISnapable, object> States
        {
            get
            {
                return _states;
            }
        }

        /// <summary>
        /// MemberwiseClone is shallow: the clone shares the same _states dictionary and state
        /// objects with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    public ActionTarget Segments
    {
        get
        {
            return _segments;
        }
    }

    /// <summary>
    /// Returns the cached pre-change text while ApplyTextOverride is raising TextChanging,
    /// otherwise the live segment text; CreateOperationContext reads this, so OriginalText follows
    /// the same rule.
    /// </summary>
    public string Text
    {
        get
        {
            if (_useCachedText)
            {
                return this._cachedText;
            }
            else
            {
                return this.Segments.Text;
            }
        }
    }

    /// <summary>
    /// True inside any Execute call or between BeginChange and its matching EndChange.
    /// </summary>
    public bool IsNested
    {
        get
        {
            return this._actionExecutingDisableCount > 0;
        }
    }

    bool _eventInvoking = false;
    /// <summary>
    /// True only while TextChanging handlers are being invoked.
    /// </summary>
    public bool IsDispatchingChange
    {
        get
        {
            return _eventInvoking;
        }
    }

    bool _eventLocked = false;
    /// <summary>
    /// Reads false while TextChanging is dispatching, so an operation started from a handler skips
    /// the trial run and raises no further TextChanging; otherwise returns the stored flag, which
    /// starts false.
    /// </summary>
    public bool IsEnabled
    {
        get
        {
            if (_eventInvoking)
            {
                return false;
            }

            return this._eventLocked;
        }
        set
        {
            this._eventLocked = value;
        }
    }

    /// <summary>
    /// Idle means the Suspend count is 0; RunOperation's trial run, RaiseTextChanging,
    /// RaiseChangeEvents and ApplyTextOverride do their event work only while idle.
    /// </summary>
    public bool IsIdle
    {
        get
        {
            return _stateCount == 0;
        }
    }

    public IList<ISnapable> Snapables
    {
        get
        {
            return _snapables;
        }
    }

    public ActionTypeRegistry ActionTypes
    {
        get
        {
            return _actionTypeRepository;
        }
    }

    /// <summary>
    /// These overloads wrap the callback in an ActionAdapter and default every omitted flag to
    /// true.
    /// </summary>
    public OperationContext Execute(OperationCallback action)
    {
        CommandBase command = new ActionAdapter(action);
        return Execute(command, true, true, true);
    }

    public OperationContext Execute(OperationCallback action, bool commit)
    {
        CommandBase command = new ActionAdapter(action);
        return Execute(command, commit, true, true);
    }

    public OperationContext Execute(OperationCallback action, bool commit, bool autoCorrection)
    {
        CommandBase command = new ActionAdapter(action);
        return Execute(command, commit, autoCorrection, true);
    }

    public OperationContext Execute(OperationCallback action, bool commit, bool autoCorrection, bool canCanceled)
    {
        CommandBase command = new ActionAdapter(action);
        return Execute(command, commit, autoCorrection, canCanceled);
    }

    public OperationContext ExecuteByName(string actionName, object[] ctorArgs)
    {
        return ExecuteByName(actionName, ctorArgs, true, true, true);
    }

    public OperationContext ExecuteByName(string actionName, object[] ctorArgs, bool commit)
    {
        return ExecuteByName(actionName, ctorArgs, commit, true, true);
    }

    public OperationContext ExecuteByName(string actionName, object[] ctorArgs, bool commit, bool autoCorrection)
    {
        return ExecuteByName(actionName, ctorArgs, commit, autoCorrection, true);
    }

    /// <summary>
    /// A name that maps to no type, or to a type that is not a CommandBase, ends in
    /// ArgumentException here; a null or empty name throws ArgumentNullException from CreateAction.
    /// </summary>
    public OperationContext ExecuteByName(string actionName, object[] ctorArgs, bool commit, bool autoCorrection, bool canCanceled)
    {
        CommandBase action = CreateAction(actionName, ctorArgs);

        if (action != null)
        {
            return Execute(action, commit, autoCorrection, canCanceled);
        }

        throw new ArgumentException("Can't create the action according with the specified action name.");
    }

    /// <summary>
    /// The context is captured before anything runs, so its OriginalText and original selection are
    /// what the undo check and the change events later compare against.
    /// </summary>
    public OperationContext Execute(CommandBase action, bool commit, bool autoCorrection, bool canCanceled)
    {
        OperationContext context = CreateOperationContext(commit, autoCorrection, canCanceled);

        try
        {
            // Only the outermost call sets the depth to 1 and raises OperationStarted; the finally
            // block below mirrors this.
            if (_actionExecutingDisableCount <= 0)
            {
                _actionExecutingDisableCount = 1;

                OnOperationStarted(new OperationEventArgs(context));
            }
            else
            {
                _actionExecutingDisableCount++;
            }

            RunOperation(action, context, commit, autoCorrection);

            // When the text changed, committed or cancellable auto-corrected edits keep the
            // previous base and mark undo pending, and any other edit makes the new state the
            // base. Example: base "A", a committed edit to "AB" sets HasPendingUndo, and
            // ToggleUndo then shows "A" again.
            if (this.UndoEnabled && context.OriginalText != this.Segments.Text)
            {
                if (commit || (autoCorrection && canCanceled))
                {
                    _undoItem = null;
                    _canUndoConfigurable = true;
                }
                else
                {
                    this.ClearUndo();
                }
            }

            // Called at every depth, but RaiseChangeEvents does nothing unless the executor is
            // idle.
            RaiseChangeEvents(context);
        }
        finally
        {
            // Runs even after an exception so the depth cannot drift; at depth 1 it drops to 0 and
            // raises OperationEnded.
            if (_actionExecutingDisableCount <= 1)
            {
                _actionExecutingDisableCount = 0;

                OnOperationEnded(new OperationEventArgs(context));
            }
            else
            {
                _actionExecutingDisableCount--;
            }
        }

        return context;
    }

    /// <summary>
    /// Starts a manual change with commit false, autoCorrection true and canCanceled false; the
    /// depth rises and Suspend holds back change events until the matching EndChange, which must
    /// receive the returned context.
    /// </summary>
    public OperationContext BeginChange()
    {
        OperationContext context = CreateOperationContext(false, true, false);

        try
        {
            if (_actionExecutingDisableCount <= 0)
            {
                _actionExecutingDisableCount = 1;

                OnOperationStarted(new OperationEventArgs(context));
            }
            else
            {
                _actionExecutingDisableCount++;
            }

            Suspend();

            OnExecuting(new OperationEventArgs(context));
        }
        catch
        {
            // If OperationStarted or Executing throws, the depth is restored, with OperationEnded
            // at the outermost level, before the exception is rethrown.
            if (_actionExecutingDisableCount <= 1)
            {
                _actionExecutingDisableCount = 0;

                OnOperationEnded(new OperationEventArgs(context));
            }
            else
            {
                _actionExecutingDisableCount--;
            }

            throw;
        }

        return context;
    }

    /// <summary>
    /// Completes a BeginChange. Resume comes after ClearUndo and before ApplyTextOverride and
    /// RaiseChangeEvents, because those two act only once the executor is idle again.
    /// </summary>
    public OperationContext EndChange(OperationContext context)
    {
        try
        {
            OnExecuted(new OperationEventArgs(context));

            if (this.UndoEnabled && context.OriginalText != this.Segments.Text)
            {
                this.ClearUndo();
            }

            Resume();

            // Raises TextChanging for text the caller already produced while Text still reports
            // the old value; with a context from BeginChange, canCanceled is false, so a handler's
            // Cancel has no effect.
            ApplyTextOverride(this.Segments.Text, context);

            RaiseChangeEvents(context);
        }
        finally
        {
            if (_actionExecutingDisableCount <= 1)
            {
                _actionExecutingDisableCount = 0;

                OnOperationEnded(new OperationEventArgs(context));
            }
            else
            {
                _actionExecutingDisableCount--;
            }
        }

        return context;

    }

    public OperationContext EndChange(OperationCallback action, OperationContext context)
    {
        CommandBase command = new ActionAdapter(action);
        return EndChange(command, context);
    }

    public OperationContext EndChangeByName(string actionName, object[] ctorArgs, OperationContext context)
    {
        CommandBase action = CreateAction(actionName, ctorArgs);

        if (action != null)
        {
            return EndChange(action, context);
        }

        throw new ArgumentException("Can't create the action according with the specified action name.");
    }

    /// <summary>
    /// Runs the command while still suspended, then finishes like EndChange(context); resumed makes
    /// sure Resume is called exactly once whether or not the command or a handler throws.
    /// </summary>
    public OperationContext EndChange(CommandBase action, OperationContext context)
    {
        bool resumed = false;
        try
        {
            action.Execute(this.Segments, context);

            OnExecuted(new OperationEventArgs(context));

            if (this.UndoEnabled && context.OriginalText != this.Segments.Text)
            {
                this.ClearUndo();
            }

            Resume();
            resumed = true;

            ApplyTextOverride(this.Segments.Text, context);

            RaiseChangeEvents(context);
        }
        finally
        {
            if (!resumed)
            {
                Resume();
            }

            if (_actionExecutingDisableCount <= 1)
            {
                _actionExecutingDisableCount = 0;
                OnOperationEnded(new OperationEventArgs(context));
            }
            else
            {
                _actionExecutingDisableCount--;
            }
        }

        return context;
    }

    /// <summary>
    /// When idle, auto-correcting and IsEnabled, the command first runs as a trial in ExecuteCore
    /// so TextChanging handlers can see and cancel its result, and a cancelled or failed trial
    /// stops here. After a successful trial the command's Execute runs a second time for real.
    /// </summary>
    protected virtual void RunOperation(CommandBase action, OperationContext context, bool commit, bool autoCorrect)
    {
        if (this.IsIdle && autoCorrect && this.IsEnabled)
        {
            ExecuteCore(action, context);

            if (context.Canceled || ((context.OperationResult & OperationResult.Fail) == OperationResult.Fail))
            {
                return;
            }
        }

        if (commit)
        {
            // Commit path: the Transaction over every ISnapable is rolled back when the command
            // cancels, reports Fail or throws, and committed otherwise; EndUpdate in finally
            // closes the field update bracket even on exceptions.
            Transaction transaction = new Transaction(this.Snapables);

            this.Segments.Fields.BeginUpdate();

            try
            {
                OnExecuting(new OperationEventArgs(context));
                action.Execute(this.Segments, context);
                OnExecuted(new OperationEventArgs(context));

                if (context.Canceled || ((context.OperationResult & OperationResult.Fail) == OperationResult.Fail))
                {
                    transaction.Rollback();
                }
                else
                {
                    transaction.Commit();
                }
            }
            catch
            {
                // Marks the context failed so it reports Fail even though the exception
                // propagates.
                context.OperationResult |= OperationResult.Fail;

                transaction.Rollback();

                throw;
            }
            finally
            {
                this.Segments.Fields.EndUpdate();
            }
        }
        else
        {
            // Non-commit path: there is no transaction, so whatever the command changed stays even
            // on cancel or failure.
            OnExecuting(new OperationEventArgs(context));
            action.Execute(this.Segments, context);
            OnExecuted(new OperationEventArgs(context));
        }
    }

    /// <summary>
    /// Previews a callback: runs it with text updates disabled, reads the resulting text and always
    /// rolls the Transaction back, so the segments end unchanged. Returns string.Empty when the
    /// command cancels or fails; otherwise raises TextChanging for the preview, which may set
    /// context.Canceled, and returns the text.
    /// </summary>
    internal virtual string ExecuteAndGetText(OperationCallback action, OperationContext context)
    {
        CommandBase command = new ActionAdapter(action);

        Transaction transaction = new Transaction(this.Snapables);
        string text = context.OriginalText;

        using (this.Segments.Fields.DisableTextUpdateScope())
        {
            try
            {
                OnExecuting(new OperationEventArgs(context));
                command.Execute(this.Segments, context);
                OnExecuted(new OperationEventArgs(context));
                text = this.Segments.Text;
            }
            catch
            {
                context.OperationResult |= OperationResult.Fail;
                throw;
            }
            finally
            {
                transaction.Rollback();
            }
        }

        if (context.Canceled || ((context.OperationResult & OperationResult.Fail) == OperationResult.Fail))
        {
            return string.Empty;
        }

        RaiseTextChanging(text, context);

        return text;
    }

    /// <summary>
    /// During TextChanging dispatch this marks the text dirty so RaiseTextChanging rebases
    /// OriginalText; in every case Text stops returning the cached override.
    /// </summary>
    internal void NotifyTextChanged()
    {
        if (_eventInvoking)
        {
            _textDirty_Disable = true;
        }

        this._useCachedText = false;
    }

    /// <summary>
    /// Marks the selection dirty only during TextChanging dispatch, so RaiseTextChanging rebases
    /// the context's original selection.
    /// </summary>
    internal void NotifySelectionChanged()
    {
        if (_eventInvoking)
        {
            _selectionDirty_Disable = true;
        }
    }

    /// <summary>
    /// Trial run: executes the command on a clone of the context inside a Transaction that is
    /// always rolled back, so only the text it would produce is kept. A cancel or Fail is copied
    /// back to the real context; otherwise TextChanging is raised with the would-be text against
    /// the real context.
    /// </summary>
    protected virtual void ExecuteCore(CommandBase action, OperationContext context)
    {
        Transaction transaction = new Transaction(this.Snapables);

        this.Segments.Fields.BeginUpdate();

        string text = context.OriginalText;
        // The clone keeps the trial's result flags and Canceled off the real context unless the
        // trial cancels or fails.
        OperationContext tempContext = (OperationContext)context.Clone();

        try
        {
            OnExecuting(new OperationEventArgs(tempContext));

            action.Execute(this.Segments, tempContext);

            OnExecuted(new OperationEventArgs(tempContext));

            text = this.Segments.Text;
        }
        catch
        {
            tempContext.OperationResult |= OperationResult.Fail;

            throw;
        }
        finally
        {
            transaction.Rollback();
            this.Segments.Fields.EndUpdate();
        }

        if (tempContext.Canceled || ((tempContext.OperationResult & OperationResult.Fail) == OperationResult.Fail))
        {
            context.Canceled = tempContext.Canceled;
            context.OperationResult = tempContext.OperationResult;
            return;
        }

        RaiseTextChanging(text, context);
    }

    /// <summary>
    /// Raises TextChanging only when idle, enabled and the proposed text differs from OriginalText.
    /// Example: OriginalText "12" and text "123" raise it; text "12" raises nothing.
    /// </summary>
    protected virtual void RaiseTextChanging(string text, OperationContext context)
    {
        if (!this.IsIdle || !this.IsEnabled)
        {
            return;
        }

        if (text != context.OriginalText)
        {
            TextChangingEventArgs actionArgs = new TextChangingEventArgs(false, text);
            try
            {
                // IsEnabled reads false from here on, so operations run by handlers raise no
                // nested TextChanging.
                this._eventInvoking = true;

                this._textDirty_Disable = false;
                this._selectionDirty_Disable = false;

                OnTextChanging(actionArgs);

                // A handler changed the text or selection, so the context's originals move to the
                // current values and RaiseChangeEvents later compares against those.
                if (_textDirty_Disable)
                {
                    context.OriginalText = Text;
                }

                if (_selectionDirty_Disable)
                {
                    context.OriginalSelectionStart = this.Segments.SelectionStart;
                    context.OriginalSelectionEnd = this.Segments.SelectionEnd;
                }
            }
            finally
            {
                _textDirty_Disable = false;
                _selectionDirty_Disable = false;
                this._eventInvoking = false;

                // Cancel counts only when the context was created with canCanceled true; otherwise
                // the request is ignored.
                if (actionArgs.Cancel)
                {
                    if (context.CanCanceled)
                    {
                        context.Canceled = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs only when idle. ValidationFailed fires when HasInvalid, Fail or HasUnprocessedInput is
    /// set; the bound bits are added only in that case, and Fail alone yields ButtonFlags.None.
    /// </summary>
    protected virtual void RaiseChangeEvents(OperationContext context)
    {
        if (!this.IsIdle)
        {
            return;
        }

        if ((context.OperationResult & OperationResult.HasInvalid) == OperationResult.HasInvalid
            || (context.OperationResult & OperationResult.Fail) == OperationResult.Fail
            || (context.OperationResult & OperationResult.HasUnprocessedInput) == OperationResult.HasUnprocessedInput)
        {
            ButtonFlags actionError = ButtonFlags.None;

            if ((context.OperationResult & OperationResult.HasInvalid) == OperationResult.HasInvalid)
            {
                actionError |= ButtonFlags.HasInvalid;
            }

            if ((context.OperationResult & OperationResult.HasUnprocessedInput) == OperationResult.HasUnprocessedInput)
            {
                actionError |= ButtonFlags.HasUnprocessedInput;
            }

            if ((context.OperationResult & OperationResult.LessThanLowerBound) == OperationResult.LessThanLowerBound)
            {
                actionError |= ButtonFlags.LessThanLowerBound;
            }

            if ((context.OperationResult & OperationResult.GreaterThanUpperBound) == OperationResult.GreaterThanUpperBound)
            {
                actionError |= ButtonFlags.GreaterThanUpperBound;
            }

            OnValidationFailed(new ValueEventArgs(actionError));
        }

        // TextChanged and SelectionChanged compare the live segments with the context's possibly
        // rebased originals; each fires at most once per call.
        if (Segments.Text != context.OriginalText)
        {
            if (this._eventInvoking)
            {
                this._textDirty_Disable = true;
            }

            // The text changed, so the cached pre-change text must no longer be served.
            this._useCachedText = false;

            OnTextChanged(EventArgs.Empty);
        }

        if (Segments.SelectionStart != context.OriginalSelectionStart
            || Segments.SelectionEnd != context.OriginalSelectionEnd)
        {
            if (this._eventInvoking)
            {
                this._selectionDirty_Disable = true;
            }

            OnSelectionChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Used by EndChange, where the segments already hold the new text: Text is pointed at
    /// OriginalText while TextChanging runs, so handlers see the old value as on the trial path,
    /// and the override is cleared in finally.
    /// </summary>
    protected virtual void ApplyTextOverride(string text, OperationContext context)
    {
        if (!this.IsIdle || !this.IsEnabled)
        {
            return;
        }

        try
        {
            this._cachedText = context.OriginalText;
            this._useCachedText = true;

            this.RaiseTextChanging(text, context);
        }
        finally
        {
            this._useCachedText = false;
            this._cachedText = string.Empty;
        }
    }

    /// <summary>
    /// Text here may be the cached override, so OriginalText can be the pre-change text during
    /// ApplyTextOverride.
    /// </summary>
    public OperationContext CreateOperationContext(bool commit, bool autoCorrection, bool canCanceled)
    {
        return new OperationContext(this.Text, this.Segments.SelectionStart, this.Segments.SelectionEnd, commit, autoCorrection, canCanceled);
    }

    /// <summary>
    /// Registry names win; otherwise actionName is passed to Type.GetType, which returns null
    /// instead of throwing when no type matches. Activator.CreateInstance picks the constructor
    /// matching ctorArgs and throws if none does, and a created object that is not a CommandBase
    /// becomes null.
    /// </summary>
    public CommandBase CreateAction(string actionName, object[] ctorArgs)
    {
        if (string.IsNullOrEmpty(actionName))
        {
            throw new ArgumentNullException("actionName");
        }

        Type actionType = null;

        if (!_actionTypeRepository.TryGetValue(actionName, out actionType))
        {
            actionType = Type.GetType(actionName, false, false);
        }

        if (actionType != null)
        {
            return Activator.CreateInstance(actionType, ctorArgs) as CommandBase;
        }

        return null;
    }

    /// <summary>
    /// Any add, remove or reset of fields makes the current state the new undo base.
    /// </summary>
    void Fields_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        this.ClearUndo();
    }

    /// <summary>
    /// Suspend and Resume nest; Resume never takes the count below 0, so an extra Resume is
    /// ignored.
    /// </summary>
    public void Suspend()
    {
        this._stateCount++;
    }

    public void Resume()
    {
        if (this._stateCount > 0)
        {
            this._stateCount--;
        }
    }

    #region ISnapable Members

    /// <summary>
    /// Captures every registered ISnapable, including the segment target.
    /// </summary>
    public object SaveState()
    {
        return new SegmentSnapshot(this);
    }

    /// <summary>
    /// Null and non-SegmentSnapshot states are ignored; suspending during the restore keeps the
    /// executor non-idle, so its own TextChanging and change events stay held back while each
    /// object is restored.
    /// </summary>
    public void RestoreState(object state)
    {
        if (state == null)
        {
            return;
        }

        this.Suspend();
        SegmentSnapshot valueState = state as SegmentSnapshot;

        if (valueState != null)
        {
            foreach (KeyValuePair<ISnapable, object> pair in valueState.States)
            {
                pair.Key.RestoreState(pair.Value);
            }
        }

        this.Resume();
    }

    /// <summary>
    /// The getter wraps a clone of a fresh snapshot in an ExecutorSnapshot; the setter restores
    /// only when State is a SegmentSnapshot.
    /// </summary>
    public ISnapshot CurrentSnapshot
    {
        get
        {
            return new ExecutorSnapshot(((SegmentSnapshot)this.SaveState()).Clone(), string.Empty);
        }
        set
        {
            if (value.State is SegmentSnapshot)
            {
                this.RestoreState(((SegmentSnapshot)value.State).Clone());
            }
        }
    }

    /// <summary>
    /// Toggles between the base (_redoItem) and the state after the last undoable edit; _isUndoing
    /// makes UndoEnabled read false, so the EndChange inside does not call ClearUndo. Example: base
    /// "A", edit to "AB": the first call saves "AB" in _undoItem and restores "A", the second
    /// restores "AB" and clears _undoItem.
    /// </summary>
    public void ToggleUndo()
    {
        if (this.HasPendingUndo)
        {
            this._isUndoing = true;

            OperationContext context = BeginChange();

            if (this._undoItem == null)
            {
                this._undoItem = this.CurrentSnapshot;
                // Restores the base, then the next line tells the host the segments changed; that
                // cast throws InvalidCastException if Segments is not a FieldEditHost.
                this.CurrentSnapshot = this._redoItem;
                ((FieldEditHost)(object)this.Segments).OnSegmentsChanged();
            }
            else
            {
                this.CurrentSnapshot = this._undoItem;
                this._undoItem = null;
            }

            EndChange(context);

            this._isUndoing = false;
        }
    }

    /// <summary>
    /// Makes the current state the new base: the RevertToBase target and the ToggleUndo target are
    /// set from two separate snapshots, and pending undo is dropped. Does nothing while undo is
    /// disabled or during ToggleUndo.
    /// </summary>
    public void ClearUndo()
    {
        if (this.UndoEnabled)
        {
            this._cachedUndoItem = this.CurrentSnapshot;
            this._redoItem = this.CurrentSnapshot;
            this._undoItem = null;
            _canUndoConfigurable = false;
        }
    }

    public bool HasPendingUndo
    {
        get
        {
            return _canUndoConfigurable;
        }
    }

    /// <summary>
    /// Set by Execute after an undoable edit and cleared by ClearUndo and the UndoEnabled setter.
    /// </summary>
    bool _canUndoConfigurable = false;

    /// <summary>
    /// Reads false while ToggleUndo runs. Enabling captures the current state as base; disabling
    /// drops the toggle states but keeps the RevertToBase snapshot.
    /// </summary>
    public bool UndoEnabled
    {
        get
        {
            if (IsUndoing)
            {
                return false;
            }

            return this._canUndoRedo;
        }
        set
        {
            if (_canUndoRedo != value)
            {
                this._canUndoRedo = value;

                if (value)
                {
                    _cachedUndoItem = this.CurrentSnapshot;
                    this._redoItem = this.CurrentSnapshot;
                    this._undoItem = null;
                    _canUndoConfigurable = false;
                }
                else
                {
                    this._redoItem = null;
                    this._undoItem = null;
                    _canUndoConfigurable = false;
                }
            }
        }
    }

    bool _isUndoing = false;
    public bool IsUndoing
    {
        get { return _isUndoing; }
    }

    ISnapshot _cachedUndoItem;

    /// <summary>
    /// Restores the snapshot taken at the last ClearUndo or undo enable inside a
    /// BeginChange/EndChange pair, so change events fire; with no stored snapshot only the pair
    /// runs. If the text changes and undo is on, EndChange's ClearUndo then rebases on the restored
    /// state.
    /// </summary>
    public void RevertToBase()
    {
        OperationContext context = BeginChange();

        if (this._cachedUndoItem != null)
        {
            this.CurrentSnapshot = this._cachedUndoItem;
            ((FieldEditHost)(object)this.Segments).OnSegmentsChanged();
        }

        EndChange(context);
    }

    /// <summary>
    /// After this, RevertToBase restores nothing until ClearUndo or enabling undo captures a new
    /// base.
    /// </summary>
    public void ClearBaseSnapshot()
    {
        this._cachedUndoItem = null;
    }
    #endregion
}

/// <summary>
/// Default name-to-type map for CreateAction; each name equals its type's name except
/// ReplaceAction, which maps to ReplaceSelectionAction. Dictionary.Add throws on a duplicate key,
/// so adding an existing name through ActionTypes fails.
/// </summary>
internal class ActionTypeRegistry : Dictionary<string, Type>
{
    public static readonly string ShowLiteralsActionName = "ShowLiteralsAction";

    public static readonly string InsertActionActionName = "InsertAction";

    public static readonly string RemoveActionActionName = "RemoveAction";

    public static readonly string ReplaceActionActionName = "ReplaceAction";

    public static readonly string SetTextActionActionName = "SetTextAction";

    public static readonly string ClearActionActionName = "ClearAction";

    public static readonly string DeleteLeftActionActionName = "DeleteLeftAction";

    public static readonly string DeleteLeftWordActionActionName = "DeleteLeftWordAction";

    public static readonly string DeleteRightActionActionName = "DeleteRightAction";

    public static readonly string DeleteRightWordActionActionName = "DeleteRightWordAction";

    public static readonly string SelectActionActionName = "SelectAction";

    public static readonly string CaretLeftActionActionName = "CaretLeftAction";

    public static readonly string ShiftCaretLeftActionName = "ShiftCaretLeftAction";

    public static readonly string WordLeftActionActionName = "WordLeftAction";

    public static readonly string ShiftWordLeftActionName = "ShiftWordLeftAction";

    public static readonly string CaretRightActionActionName = "CaretRightAction";

    public static readonly string ShiftCaretRightActionName = "ShiftCaretRightAction";

    public static readonly string WordRightActionActionName = "WordRightAction";

    public static readonly string ShiftWordRightActionActionName = "ShiftWordRightAction";

    public static readonly string MoveToStartActionName = "MoveToStartAction";

    public static readonly string SelectToStartActionName = "SelectToStartAction";

    public static readonly string MoveToFirstActionName = "MoveToFirstAction";

    public static readonly string SelectToFirstActionName = "SelectToFirstAction";

    public static readonly string MoveToEndActionName = "MoveToEndAction";

    public static readonly string SelectToEndActionName = "SelectToEndAction";

    public static readonly string MoveToLastActionName = "MoveToLastAction";

    public static readonly string SelectToLastActionName = "SelectToLastAction";

    public static readonly string SelectWordActionName = "SelectWordAction";

    public static readonly string SelectAllActionName = "SelectAllAction";

    public ActionTypeRegistry()
    {
        Add(ShowLiteralsActionName, typeof(ShowLiteralsAction));
        Add(InsertActionActionName, typeof(InsertAction));
        Add(RemoveActionActionName, typeof(RemoveAction));
        Add(ReplaceActionActionName, typeof(ReplaceSelectionAction));
        Add(SetTextActionActionName, typeof(SetTextAction));
        Add(ClearActionActionName, typeof(ClearAction));
        Add(DeleteLeftActionActionName, typeof(DeleteLeftAction));
        Add(DeleteLeftWordActionActionName, typeof(DeleteLeftWordAction));
        Add(DeleteRightActionActionName, typeof(DeleteRightAction));
        Add(DeleteRightWordActionActionName, typeof(DeleteRightWordAction));
        Add(SelectActionActionName, typeof(SelectAction));
        Add(CaretLeftActionActionName, typeof(CaretLeftAction));
        Add(ShiftCaretLeftActionName, typeof(ShiftCaretLeftAction));
        Add(WordLeftActionActionName, typeof(WordLeftAction));
        Add(ShiftWordLeftActionName, typeof(ShiftWordLeftAction));
        Add(CaretRightActionActionName, typeof(CaretRightAction));
        Add(ShiftCaretRightActionName, typeof(ShiftCaretRightAction));
        Add(WordRightActionActionName, typeof(WordRightAction));
        Add(ShiftWordRightActionActionName, typeof(ShiftWordRightAction));
        Add(MoveToStartActionName, typeof(MoveToStartAction));
        Add(SelectToStartActionName, typeof(SelectToStartAction));
        Add(MoveToFirstActionName, typeof(MoveToFirstAction));
        Add(SelectToFirstActionName, typeof(SelectToFirstAction));
        Add(MoveToEndActionName, typeof(MoveToEndAction));
        Add(SelectToEndActionName, typeof(SelectToEndAction));
        Add(MoveToLastActionName, typeof(MoveToLastAction));
        Add(SelectToLastActionName, typeof(SelectToLastAction));
        Add(SelectWordActionName, typeof(SelectWordAction));
        Add(SelectAllActionName, typeof(SelectAllAction));
    }
}
