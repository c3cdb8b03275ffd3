/*
 * Edits a nullable DateTime through a set of input fields that belong to a GcDateTime control, and
 * keeps the editor's value, its yyyyMMddHHmmss number form, and the owner's Value and Number in
 * step. Each edit runs as an operation through SegmentsActionExecutor: the value is recorded
 * before the action, clamped to MinDateLimit/MaxDateLimit afterwards, then pushed to the owner,
 * and DateChanged and DateInputChanged are raised when it changed. Range handling follows the
 * first RangeValidator in the owner's ControlValidatorSet, whose ValueProcessAction becomes a
 * ChangeSource that decides whether an out-of-range value is moved to a bound, restored from
 * CachedValue, cleared or kept. Spinning moves the whole value by a TimeSpan or moves one field,
 * inside the narrower of the editor limits and the value holder's range, and wraps when Spin.Wrap
 * is set. Static command handlers bind F2, F5, Ctrl+Up/Down, Alt+Up/Down, F4 and Ctrl+Enter to
 * clear, set-now, drop-down and apply-recommended actions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Input;
using GrapeCity.Windows;
using GrapeCity.Windows.Views;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using GrapeCity.Windows.Text;
using System.Security;

internal class DateFieldsEditor : FieldsEditor
{

	/// <summary>
	/// The GcDateTime passed to the constructor; value syncing, range limits, display fields and
	/// validators are all read or written through it.
	/// </summary>
	private GcDateTime _owner;


	/// <summary>
	/// Value captured before each executor action and at each sync, so later handlers can tell
	/// whether the action changed the value and raise value events only then.
	/// </summary>
	private DateTime? _previousValue = null;
	/// <summary>
	/// Created on first use by ValueHolder and registered as a snapshot target in
	/// CreateSegmentsActionExecutor.
	/// </summary>
	private DateTimeEditor _valueHolder = null;
	private FieldsEditMode _editMode;
	/// <summary>
	/// Changed only through HasFocus, which refreshes literals and the caret when the flag flips.
	/// </summary>
	private bool _hasFocus = false;
	/// <summary>
	/// Created on first access of Spin, inside a lock.
	/// </summary>
	private DateSpinState _spinState = null;
	/// <summary>
	/// Classes that already have command handlers registered; RegisterCommandHandlers reads and
	/// extends it under a lock on the list itself.
	/// </summary>
	private static List<Type> _registeredTypes = null;
	/// <summary>
	/// Fourteen digits: four for the year, then two each for month, day, hour, minute and second;
	/// the number form of a value has no sub-second part.
	/// </summary>
	private const string NumberFormat = "yyyyMMddHHmmss";
	private DateDisplayController _displayController;
	private EditorAlternateTextManager _displayAlternateTextManager;
	/// <summary>
	/// Set only for the length of the owner call in SyncToDateEditor that pushes Value.
	/// </summary>
	private bool _isSyncingValue;
	/// <summary>
	/// Set only for the length of the owner call in SyncToDateEditor that pushes Number.
	/// </summary>
	private bool _isSyncingNumber;
	/// <summary>
	/// When true, RaiseDateChanged and RaiseDateInputChanged return without calling handlers.
	/// </summary>
	private bool _suppressEvents;
	/// <summary>
	/// Upper bound used by ClampValue, CheckRange, ClampToRange, CacheValidValue and
	/// TryGetSpinRange; first copied from the owner's MaxDate in the constructor.
	/// </summary>
	private DateTime _maxDateLimit;
	private DateTime _minDateLimit;
	#region Events
	/// <summary>
	/// Keys for the inherited Events handler list; static, so every instance stores its handlers
	/// under the same two keys.
	/// </summary>
	private static readonly object DateChangedKey = new object();
	private static readonly object DateInputChangedKey = new object();
	#endregion Events
	#region RangeValidator CommandResetValue
	/// <summary>
	/// Last value seen inside the limits; the restore action (_fti) writes it back when a value
	/// falls out of range.
	/// </summary>
	private DateTime? _cachedValue;
	/// <summary>
	/// Copy of the first RangeValidator's AdjustValueOnFocus, read by IsPropertyChangedValidation.
	/// </summary>
	private bool _adjustValueOnFocus;
	/// <summary>
	/// Starts as _vk, which CheckRange always treats as success, so range checks do nothing until
	/// ApplyValueProcessAction sets another action from a RangeValidator.
	/// </summary>
	private ChangeSource _pendingValidationAction = ChangeSource._vk;
	/// <summary>
	/// True only while ProcessTextInputCore runs the base text input handling.
	/// </summary>
	private bool _isProcessingTextInput;
	#endregion RangeValidator CommandResetValue

	static DateFieldsEditor()
	{
		// Only the starting capacity; the list grows as more classes register.
		_registeredTypes = new List<Type>(4);
	}

	/// <summary>
	/// The limits are copied from the owner once here; later changes must go through MaxDateLimit
	/// and MinDateLimit. The display controller is built first because the alternate text manager
	/// takes it as an argument.
	/// </summary>
	public DateFieldsEditor(GcDateTime value)
		: base(value)
	{
		_owner = value;
		MaxDateLimit = value.MaxDate;
		MinDateLimit = value.MinDate;
		_displayController = new DateDisplayController(this);
		_displayAlternateTextManager = new EditorAlternateTextManager(this, _displayController);
	}

	#region Value
	/// <summary>
	/// Lazily creates the holder that stores the actual value; unlike Spin it takes no lock.
	/// </summary>
	internal DateTimeEditor ValueHolder
	{
		get
		{
			if(_valueHolder == null)
			{
				_valueHolder = new DateTimeEditor();
			}
			return _valueHolder;
		}
	}
	#endregion Value

	internal GcDateTime DateEditor
	{
		get
		{
			return _owner;
		}
	}

	internal FieldsEditMode EditMode
	{
		get
		{
			return _editMode;
		}

		// Switches mode inside an executor operation, so the document's auto-select and editable
		// flags change as one action: LeftSide is editable without auto-select, RightSide is
		// editable with auto-select, Unfixed auto-selects but is not editable, and any other value
		// throws. A non-null value captured before the switch is written back afterwards, the
		// result is rechecked against the range with the trigger set, and literal visuals are
		// remeasured once the operation ends.
		set
		{
			if(_editMode != value)
			{
				var func = delegate(ActionTarget segs, OperationContext oc)
				{
					var oldValue = ValueHolder.Value;
					_editMode = value;

					var parts = segs as SelectionAwareDocument;
					if( parts != null )
					{
						switch( value )
						{
							case FieldsEditMode.LeftSide:
								parts.IsAutoSelect = false;
								parts.IsEditable = true;
								break;
							case FieldsEditMode.RightSide:
								parts.IsAutoSelect = true;
								parts.IsEditable = true;
								break;
							case FieldsEditMode.Unfixed:
								parts.IsAutoSelect = true;
								parts.IsEditable = false;
								break;
							default:
								throw new ArgumentException("value");
						}
						parts.MoveToDefaultSelection();
					}
					if(oldValue != null)
					{
						ValueHolder.Value = oldValue;
					}

					RevalidateValue(Value, true);
				};
				SegmentsActionExecutor.Execute(new OperationCallback(func), false, true, false);
				InvalidateLiteralFields();
			}
		}
	}

	/// <summary>
	/// Returns the same fixed _ftg value each time; the spin, spin-check and range-check code
	/// compares against it.
	/// </summary>
	internal ValidateMode DisplayMode
	{
		get
		{
			return ValidateMode._ftg;
		}
	}

	/// <summary>
	/// True when the fields yield no value while the owner does not report IsEmpty, which is the
	/// state of text that cannot be read as a date.
	/// </summary>
	internal bool HasInvalidText
	{
		get
		{
			return !Value.HasValue && !DateEditor.IsEmpty;
		}
	}

	internal bool IsSyncingValue
	{
		get
		{
			return _isSyncingValue;
		}

		set
		{
			_isSyncingValue = value;
		}
	}

	internal bool IsSyncingNumber
	{
		get
		{
			return _isSyncingNumber;
		}

		set
		{
			_isSyncingNumber = value;
		}
	}

	internal bool SuppressEvents
	{
		get
		{
			return _suppressEvents;
		}

		set
		{
			_suppressEvents = value;
		}
	}

	public override AlternateTextHolder DisplayController
	{
		get
		{
			return _displayController;
		}
	}

	public override EditorAlternateTextManager DisplayAlternateTextManager
	{
		get
		{
			return _displayAlternateTextManager;
		}
	}

	/// <summary>
	/// True only when the display controller is a DateDisplayController whose NeedsEraDisplay is
	/// set.
	/// </summary>
	internal bool IsShowingFallbackText
	{
		get
		{
			var ac = DisplayController as DateDisplayController;
			return ac != null && ac.NeedsEraDisplay;
		}
	}

	#region Value
	public DateTime? Value
	{
		get
		{
			return ValueHolder.Value;
		}

		// Equal values return at once. The executor is suspended around SetValueCore and resumed
		// in the finally block, so it resumes even when the set throws; the exception is swallowed
		// and the owner is given the editor's current Value instead. OnSetTextCompleted then runs
		// with the context, which is null on failure, and pending events are raised only when a
		// context came back.
		set
		{
			if(value == Value)
			{
				return;
			}

			OperationContext oc = null;
			SegmentsActionExecutor.Suspend();
			try
			{
				oc = SetValueCore(value);
			}
			catch
			{
				_owner.SetValueFromEditor(Value);
			}
			finally
			{
				SegmentsActionExecutor.Resume();
			}

			OnSetTextCompleted(oc);
			if(oc != null)
			{
				RaisePendingEvents(oc);
			}
		}
	}

	/// <summary>
	/// Returns null when the value is unchanged; otherwise runs one operation that stores the
	/// value, moves the caret to the default selection and ORs the range-validation result into the
	/// operation result.
	/// </summary>
	private OperationContext SetValueCore( DateTime? value )
	{
		OperationContext oc = null;
		if(value != Value)
		{
			oc = SegmentsActionExecutor.Execute(new OperationCallback((segs, context) =>
			{
				ValueHolder.Value = value;
				((FieldEditHost)segs).MoveToDefaultSelection();
				context.OperationResult |= RaiseSegmentsMaxMinValidateEvnet(true);
			}), true, true);
		}
		return oc;
	}

	/// <summary>
	/// With no fields, the value is cleared when the owner's HasNoDateFields flag is set. The owner's Value
	/// and Number are then synced, and the display text is reset when the scope is inactive.
	/// </summary>
	internal override void OnSetTextCompleted(OperationContext oc)
	{
		// Syncing to the owner below happens only when Segments is a SelectionAwareDocument.
		var part = Segments as SelectionAwareDocument;
		if( !HasFields )
		{
			var val = ValueHolder.Value;
			if( val.HasValue && DateEditor != null && DateEditor.HasNoDateFields )
			{
				ValueHolder.Value = null;
			}
		}
		if( part != null )
		{
			if(Value != _owner.Value)
			{
				_owner.SetValueFromEditor( Value );
			}
			if(Number != _owner.Number)
			{
				_owner.SetNumberFromEditor( Number );
			}
		}

		RefreshDisplayFields();

		if( UiScope.IsActive == false )
		{
			ResetDisplayText(false);
		}
		base.OnSetTextCompleted(oc);
	}

	/// <summary>
	/// The value counts as changed when it differs from the value recorded before the action or
	/// from the owner's Value; only then is it synced, Modified set (when
	/// CheckModifiedOnDropDownValueSubmission allows) and value events raised. The events come
	/// last, after literals and display fields are refreshed, so handlers see the updated display.
	/// </summary>
	internal override void OnRaisePendingTextChangedEvent(OperationContext oc)
	{
		var valueChanged = false;
		if(DateEditor != null)
		{
			if(_previousValue != Value || Value != DateEditor.Value)
			{
				valueChanged = true;
				SyncToDateEditor();
			}
		}
		DateEditor.IsInvalidText = HasInvalidText;

		base.OnRaisePendingTextChangedEvent(oc);

		if( valueChanged && CheckModifiedOnDropDownValueSubmission )
		{
			Modified = true;
		}

		RefreshDateFieldLiterals();

		if( ShowLiterals != ShowLiterals.None )
		{
			RefreshFieldLiterals();
		}

		RefreshDisplayFields();

		if( valueChanged )
		{
			RaiseValueEvents();
		}
	}
	#endregion Value

	#region Range
	internal DateTime MaxDateLimit
	{
		get
		{
			return _maxDateLimit;
		}

		set
		{
			_maxDateLimit = value;
		}
	}

	internal DateTime MinDateLimit
	{
		get
		{
			return _minDateLimit;
		}

		set
		{
			_minDateLimit = value;
		}
	}

	/// <summary>
	/// Clamps to the editor limits keeping the value's Kind. A null value, or a cleared owner HasInputFields
	/// flag, passes through unless skipHasFieldsCheck forces the clamp. A null value that is forced
	/// through stays null, because the comparisons with null are false.
	/// </summary>
	internal DateTime? ClampValue(DateTime? value, bool skipHasFieldsCheck)
	{
		if(value == null || !_owner.HasInputFields)
		{
			if(!skipHasFieldsCheck)
			{
				return value;
			}
		}

		// A value above the maximum becomes MaxDateLimit, and one below the minimum becomes
		// MinDateLimit, in both cases with the Kind of the incoming value, so a Utc value stays
		// Utc.
		if(value > MaxDateLimit)
		{
			value = DateTime.SpecifyKind(MaxDateLimit, value.Value.Kind);
		}
		else if(value < MinDateLimit)
		{
			value = DateTime.SpecifyKind(MinDateLimit, value.Value.Kind);
		}

		return value;
	}
	#endregion Range

	#region Number
	/// <summary>
	/// 获取或设置值的长整型格式表示。
	/// </summary>
	public Int64 Number
	{
		get
		{
			// Zero when there is no value; see DateTimeToNumber.
			return DateTimeToNumber(Value);
		}

		set
		{
			// Setting the current number does nothing. Otherwise the number is turned back into a
			// date with the holder's last Kind; a non-positive or unreadable number gives null,
			// which clears the value.
			if(value != Number)
			{
				Value = EmptyEnumerators(value, ValueHolder.LastKind);
			}
		}
	}
	#endregion Number

	/// <summary>
	/// Sets the value to the clamped current time as one undoable operation; see SetNowCore.
	/// </summary>
	internal void ApplyNow()
	{
		SegmentsActionExecutor.Execute(new OperationCallback(SetNowCore), true, true);
	}

	/// <summary>
	/// Records the value first, so later comparisons against _previousValue see it as synced. It
	/// pushes to the owner when the owner has never had Value or Number set, or when either
	/// differs, and each push is bracketed by the matching syncing flag.
	/// </summary>
	private void SyncToDateEditor()
	{
		_previousValue = Value;
		if((DateEditor.IsValueSet == false && DateEditor.IsNumberSet == false) || !DateEditor.Value.Equals(Value) || DateEditor.Number != Number)
		{
			if(DateEditor.Value != Value)
			{
				IsSyncingValue = true;
				DateEditor.SetValueFromEditor(Value);
				IsSyncingValue = false;
			}

			if(DateEditor.Number != Number)
			{
				IsSyncingNumber = true;
				DateEditor.SetNumberFromEditor(Number);
				IsSyncingNumber = false;
			}
		}
	}

	/// <summary>
	/// DateChanged is raised before DateInputChanged; SuppressEvents blocks both.
	/// </summary>
	private void RaiseValueEvents()
	{
		RaiseDateChanged(EventArgs.Empty);
		RaiseDateInputChanged(EventArgs.Empty);
	}

	#region AutoFormat
	/// <summary>
	/// 获取或设置一个值，指示是否根据编辑模式或验证模式自动设置格式。
	/// </summary>
	internal bool HasFocus
	{
		get
		{
			return _hasFocus;
		}

		set
		{
			if(_hasFocus != value)
			{
				_hasFocus = value;
				OnHasFocusChanged();
			}
		}
	}

	/// <summary>
	/// False in Unfixed mode whatever the focus; otherwise it needs both focus and at least one
	/// field.
	/// </summary>
	internal virtual bool IsFieldsEditing
	{
		get
		{
			if(EditMode == FieldsEditMode.Unfixed)
			{
				return false;
			}
			return HasFocus && HasFields;
		}
	}

	/// <summary>
	/// Joins the fields in order: DateInputField items contribute their _gr text, other fields
	/// their segment text. It is empty when there are no fields, and ExitOnLastCharCore writes it
	/// back to the segments.
	/// </summary>
	internal string FieldsText
	{
		get
		{
			var sb = new StringBuilder();
			if(HasFields)
			{
				foreach(Field c in Fields)
				{
					var date = c as DateInputField;
					if(date != null)
					{
						 sb.Append(date._gr);
					}
					else
					{
						sb.Append(c.Segment.Text);
					}
				}
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// The getter reads the holder's DateValue. The setter changes it inside an executor operation
	/// and then refreshes the date-field literals.
	/// </summary>
	internal DateTime RecommendedDate
	{
		get
		{
			return ValueHolder.DateValue;
		}

		set
		{
			var func = delegate(ActionTarget segs, OperationContext oc)
			{
				ValueHolder.DateValue = value;
			};
			SegmentsActionExecutor.Execute(new OperationCallback(func), false, true, false);
			RefreshDateFieldLiterals();
		}
	}

	/// <summary>
	/// 根据编辑或验证模式设置格式。
	/// </summary>
	public void ExitOnLastChar()
	{
		// Runs only while fields are being edited. The operation counts as a success when its
		// result lacks the Fail bit, and only then, when CanExitOnLastChar allows, is a key exit
		// raised as character input.
		if(IsFieldsEditing)
		{
			OperationContext result = SegmentsActionExecutor.Execute(new OperationCallback(ExitOnLastCharCore), true, true);
			var isSuccess = ((result.OperationResult & OperationResult.Fail) != OperationResult.Fail);

			if(isSuccess && CanExitOnLastChar)
			{
				OnKeyExit(new KeyExitEventArgs(ExitKey.CharInput));
			}
		}
	}
	#endregion AutoFormat

	/// <summary>
	/// Double-checked locking keeps a single DateSpinState per editor even on concurrent first
	/// access.
	/// </summary>
	internal override SpinBase Spin
	{
		get
		{
			if(_spinState == null)
			{
				lock(this)
				{
					if(_spinState == null)
					{
						_spinState = new DateSpinState();
					}
				}
			}
			return _spinState;
		}
	}

	/// <summary>
	/// The same object as Spin, typed as DateSpinState so SpinMode and SpinInterval can be read.
	/// </summary>
	internal DateSpinState SpinState
	{
		get
		{
			return Spin as DateSpinState;
		}
	}

	/// <summary>
	/// The spin is applied only when there are fields and either autoInc is true or the editor is
	/// not read-only; OnSpinUp is raised in every case, even when nothing moved. The delegate
	/// always spins upward.
	/// </summary>
	internal void SpinUpBy(TimeSpan value, bool autoInc)
	{
		var func = delegate(ActionTarget segs, OperationContext oc)
		{
			SpinByTime(value, true );
		};

		if(Segments.Fields.Count > 0)
		{
			if(autoInc == true || ReadOnly == false)
			{
				SegmentsActionExecutor.Execute(new OperationCallback(func), false, true, true);
			}
		}
		OnSpinUp(EventArgs.Empty);
	}

	/// <summary>
	/// Mirror of SpinUpBy, with the delegate always spinning downward and OnSpinDown raised in
	/// every case.
	/// </summary>
	internal void SpinDownBy(TimeSpan value, bool autoInc)
	{
		var func = delegate(ActionTarget segs, OperationContext oc)
		{
			SpinByTime(value, false);
		};

		if(Segments.Fields.Count > 0)
		{
			if(autoInc == true || ReadOnly == false)
			{
				SegmentsActionExecutor.Execute(new OperationCallback(func), false, true, true);
			}
		}
		OnSpinDown(EventArgs.Empty);
	}

	/// <summary>
	/// Spins the whole value by a time span. With wrapping (Wrap) on, stepping past high lands on
	/// low and the reverse. With it off, it stops at the bound. A value outside the range first
	/// snaps to the bound on the far side of the direction of travel.
	/// </summary>
	private void SpinByTime(TimeSpan value, bool autoInc)
	{
		if(Segments.Fields.Count <= 0)
		{
			return;
		}

		if(value == TimeSpan.Zero)
		{
			return;
		}

		// Captured before the value changes so the caret can be put back into the same field
		// afterwards.
		CharPosition pos = Segments.SelectionEnd;

		if(DisplayMode != ValidateMode._ftg)
		{
			ValueHolder.ShiftValue(autoInc ? value : -(value), Spin.Wrap);
		}
		else
		{
			DateTime high;
			DateTime low;
			// When the range is empty (low above high) no branch runs and the value stays as it
			// was.
			var hasValue = TryGetSpinRange(out low, out high);
			if(hasValue)
			{
				bool needLowerSegmentProcess = true;
				TimeSpan ts = autoInc ? value : -(value);
				if(needLowerSegmentProcess)
				{
					if(Value != null)
					{
						if(ts.Ticks > 0)
						{
							// Worked case with range low..high and a positive step: value equal to
							// high becomes low with Wrap, or stays put without it and skips the
							// final clamp; a value outside the range snaps to low whichever side
							// it lies on; anything else shifts normally.
							if(Value.Value == high){
								if(Spin.Wrap){
									ValueHolder.Value = new DateTime?(low);
								}else{
									needLowerSegmentProcess = false;
								}
							}else if(Value.Value > high || Value.Value < low){
								ValueHolder.Value = new DateTime?(low);
							}else{
								ValueHolder.ShiftValue(autoInc ? value : -(value), Spin.Wrap);
							}
						}
						else
						{
							// Negative step mirrors the positive case: at low it wraps to high or
							// stays, an out-of-range value snaps to high, anything else shifts.
							if(Value.Value == low){
								if(Spin.Wrap){
									ValueHolder.Value = new DateTime?(high);
								}else{
									needLowerSegmentProcess = false;
								}
							}else if(Value.Value < low || Value.Value > high){
								ValueHolder.Value = new DateTime?(high);
							}else{
								ValueHolder.ShiftValue(autoInc ? value : -(value), Spin.Wrap);
							}
						}
					}
					else
					{
						// With no value and empty segments the first spin seeds a bound: low going
						// up, high going down. A zero step never reaches here because of the early
						// return above.
						if(Segments.Status == SegmentStatus.Empty)
						{
							if(ts.Ticks > 0)
							{
								ValueHolder.Value = new DateTime?(low);
							}
							else if(ts.Ticks < 0)
							{
								ValueHolder.Value = new DateTime?(high);
							}
						}
						else if(Segments.Status == SegmentStatus.Part || EditMode == FieldsEditMode.Unfixed)
						{
							ValueHolder.ShiftValue(autoInc ? value : -(value), Spin.Wrap);
							//交互操作后修正（不依赖结果的特有业务）
							if(CheckRange(Value, false) != OperationResult.Success)
							{
								DateTime? adjusted = ClampToRange(Value);
								SetAdjustedValue(adjusted, Value, true);
							}
							needLowerSegmentProcess = false;
						}
					}
				}
				// Final clamp of a shifted value back into low..high, without wrapping.
				if(needLowerSegmentProcess)
				{
					if(Value.HasValue)
					{
						if(Value.Value > high){
							ValueHolder.Value = new DateTime?(high);
						}else if(Value.Value < low){
							ValueHolder.Value = new DateTime?(low);
						}
					}
				}
			}
		}

		// Puts the caret at the selection end of the field it was in before the spin, or at the
		// overall selection end when no field was selected.
		if(pos.SegmentIndex != -1)
		{
			pos = new CharPosition(pos.SegmentIndex, Segments.Fields[pos.SegmentIndex].SelectionEnd);
		}
		else
		{
			pos = Segments.SelectionEnd;
		}
		Segments.SetRawSelection(pos, pos);
	}

	/// <summary>
	/// Spins one field. A zero increment or null field does nothing, and shown alternate text is
	/// cleared first; if the segments show it but cannot clear it, the spin is abandoned.
	/// </summary>
	internal override void PerformSpinByField(ISpinTarget field, int spinIncrement, bool autoInc)
	{
		if(field == null || spinIncrement == 0)
		{
			return;
		}

		if(Segments.ShowsAlternateText)
		{
			var segs = Segments as IAlternateTextHolder;
			if(segs == null)
			{
				return;
			}
			segs.ClearAlternateText();
		}

		CharPosition lastPos = Segments.SelectionEnd;
		if(DisplayMode != ValidateMode._ftg)
		{
			field.SpinBy(autoInc ? spinIncrement : -(spinIncrement), Spin.Wrap);
		}
		else
		{
			DateTime high;
			DateTime low;
			var hasValue = TryGetSpinRange(out low, out high);
			// Only fields whose carry chain ends at a suitable era or two-digit-year entity are
			// treated as bounded; for other fields the field's own spin is allowed even at a range
			// edge.
			var isDateField = IsDateFieldSpinBounded(field as DateInputField);
			var isLowerSegmentReached = false;
			if(hasValue)
			{
				bool needLowerSegmentProcess = true;
				var increment = autoInc ? spinIncrement : -(spinIncrement);
				if(needLowerSegmentProcess)
				{
					if(Value != null)
					{
						if(increment > 0)
						{
							// Positive step: a value outside the range snaps to low. At high, or
							// when the holder is at its maximum, a field that is not bounded still
							// spins and notes whether the result reached high or beyond; a bounded
							// field spins only with Wrap at the holder maximum, jumps to low with
							// Wrap otherwise, and without Wrap stays put and skips the final
							// clamp.
							if(Value.Value > high || Value.Value < low){
								ValueHolder.Value = low;
							}else if(Value.Value == high || ValueHolder.IsAtMaximum){
								if(!isDateField) {
									field.SpinBy(autoInc ? spinIncrement : -(spinIncrement), Spin.Wrap);
									isLowerSegmentReached = Value.Value >= high;
								}
								else
								{
									if (Spin.Wrap)
									{
										if (ValueHolder.IsAtMaximum)
										{
											field.SpinBy(autoInc ? spinIncrement : -(spinIncrement), Spin.Wrap);
										}
										else
										{
											ValueHolder.Value = low;
										}
									}
									else
									{
										needLowerSegmentProcess = false;
									}
								}
							}else{
								field.SpinBy(autoInc ? spinIncrement : -(spinIncrement), Spin.Wrap);
							}
						}
						else
						{
							// Negative step mirrors the positive case with low, IsAtMinimum and a
							// snap to high.
							if(Value.Value < low || Value.Value > high){
								ValueHolder.Value = high;
							}else if(Value.Value == low || ValueHolder.IsAtMinimum){
								if(!isDateField) {
									field.SpinBy(autoInc ? spinIncrement : -(spinIncrement), Spin.Wrap);
									isLowerSegmentReached = Value.Value <= low;
								}
								else
								{
									if (Spin.Wrap)
									{
										if (ValueHolder.IsAtMinimum)
										{
											field.SpinBy(autoInc ? spinIncrement : -(spinIncrement), Spin.Wrap);
										}
										else
										{
											ValueHolder.Value = high;
										}
									}
									else
									{
										needLowerSegmentProcess = false;
									}
								}
							}else{
								field.SpinBy(autoInc ? spinIncrement : -(spinIncrement), Spin.Wrap);
							}
						}
					}
					else
					{
						// With no value, empty segments seed low for a positive increment and high
						// for a negative one.
						if(Segments.Status == SegmentStatus.Empty)
						{
							if(increment > 0)
							{
								ValueHolder.Value = low;
							}
							else if(increment < 0)
							{
								ValueHolder.Value = high;
							}
						}
						else if(Segments.Status == SegmentStatus.Part || EditMode == FieldsEditMode.Unfixed)
						{
							field.SpinBy(autoInc ? spinIncrement : -(spinIncrement), Spin.Wrap);
							//交互操作后修正（不依赖结果的特有业务）
							if(CheckRange(Value, false) != OperationResult.Success)
							{
								DateTime? adjusted = ClampToRange(Value);
								SetAdjustedValue(adjusted, Value, true);
							}
							needLowerSegmentProcess = false;
						}
					}
				}
				// Example with Wrap on: value equal to high, a field that is not bounded spins one
				// step past high, so the flag is set and the value wraps to low; without the flag
				// or without Wrap it is clamped back to high.
				if(needLowerSegmentProcess)
				{
					if( Value.HasValue )
					{
                        if (Value.Value > high)
                        {
                            if (isLowerSegmentReached && Spin.Wrap)
                            {
                                ValueHolder.Value = low;
                            }
                            else
                            {
                                ValueHolder.Value = high;
                            }
                        }
                        else if (Value.Value < low)
                        {
                            if (isLowerSegmentReached && Spin.Wrap)
                            {
                                ValueHolder.Value = high;
                            }
                            else
                            {
                                ValueHolder.Value = low;
                            }
                        }
                    }
				}
			}
		}

		if(lastPos.SegmentIndex != -1)
		{
			lastPos = new CharPosition(lastPos.SegmentIndex, Segments.Fields[lastPos.SegmentIndex].SelectionEnd);
		}
		else
		{
			lastPos = Segments.SelectionEnd;
		}
		Segments.SetRawSelection(lastPos, lastPos);
	}

	/// <summary>
	/// Takes the narrower of the editor limits and the holder's own MinValue/MaxValue, giving both
	/// the holder's last Kind. It returns false when low is above high, which makes spinning do
	/// nothing and CanSpin report false.
	/// </summary>
	private bool TryGetSpinRange( out DateTime low, out DateTime high )
	{
		low = MinDateLimit < ValueHolder.MinValue ? ValueHolder.MinValue : MinDateLimit;
		high = MaxDateLimit > ValueHolder.MaxValue ? ValueHolder.MaxValue : MaxDateLimit;
		low = DateTime.SpecifyKind(low, ValueHolder.LastKind);
		high = DateTime.SpecifyKind(high, ValueHolder.LastKind);

		return !(low > high);
	}

	/// <summary>
	/// Value mode checks a spin by SpinInterval; field mode needs a spinnable field and asks
	/// CanSpinByField with that field's increment.
	/// </summary>
	internal override bool CanSpin(bool autoInc)
	{
		if(SpinState.SpinMode == DateSpinMode.Value)
		{
			return CanSpinByTime(this.SpinState.SpinInterval, autoInc);
		}
		else
		{
			var field = GetSpinableField();
			return field != null && CanSpinByField(field, field.SpinIncrement, autoInc);
		}
	}

	/// <summary>
	/// False with no fields or an empty range. Otherwise, without Wrap, it is false only when the
	/// value sits exactly on the bound it would move past; a null value can always spin.
	/// </summary>
	internal bool CanSpinByTime(TimeSpan delta, bool autoInc)
	{
		if(Segments.Fields.Count <= 0)
		{
			return false;
		}

		bool result = true;
		if(DisplayMode != ValidateMode._ftg)
		{

		}
		else
		{
			DateTime high;
			DateTime low;
			var hasValue = TryGetSpinRange(out low, out high);
			if(hasValue)
			{
				delta = autoInc ? delta : -(delta);
				if(Spin.Wrap == false)
				{
					if(Value == high && delta > TimeSpan.Zero)
					{
						result = false;
					}
					else if(Value == low && delta < TimeSpan.Zero)
					{
						result = false;
					}
				}
			}
			else
			{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// Only bounded date fields can be blocked, and only without Wrap: moving up at high or at the
	/// holder maximum, or down at low or the holder minimum, is refused. An out-of-range value may
	/// spin because the spin snaps it back.
	/// </summary>
	internal bool CanSpinByField( ISpinTarget field, int increment, bool autoInc)
	{
		if( field == null )
		{
			return false;
		}

		var result = true;
		if(DisplayMode != ValidateMode._ftg)
		{

		}
		else
		{
			DateTime high;
			DateTime low;
			var hasValue = TryGetSpinRange(out low, out high);
			if(hasValue)
			{
				increment = autoInc ? increment : -increment;
				if( Spin.Wrap == false )
				{
					if( Value != null && IsDateFieldSpinBounded(field as DateInputField) )
					{
						var value = Value.Value;
						if( value > high || value < low )
						{
							result = true;
						}
						else if( ( increment > 0 && ( value == high || ValueHolder.IsAtMaximum ) ) ||
							 ( increment < 0 && ( value == low || ValueHolder.IsAtMinimum ) ) )
						{
							result = false;
						}
					}
				}
			}
			else
			{
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// Follows linked entities from the field's entity while the current field passes carry and the
	/// linked one takes it. It returns true only when the chain ends at an EraEntity or
	/// TwoDigitYearEditor whose field both takes and passes carry; a null field gives false.
	/// </summary>
	private bool IsDateFieldSpinBounded( DateInputField field )
	{
		if( field == null ){
			return false;
		}

		bool result = true;
		if( field != null )
		{
			var seg = field.Entity;
			while(seg != null && seg.LinkedEntity != null) {
				if( seg.Field.PassesCarry && seg.LinkedEntity.Field.TakesCarry ) {
					seg = seg.LinkedEntity;
				}
				else {
					break;
				}
			}
			if(seg == null) {
				result = false;
			}

			if( !( seg is EraEntity && seg.Field.TakesCarry && seg.Field.PassesCarry ) &&
				!( seg is TwoDigitYearEditor && seg.Field.TakesCarry && seg.Field.PassesCarry ) ) {
				result = false;
			}
		}
		return result;
	}

	/// <summary>
	/// Value mode spins the whole value by SpinInterval; any other mode spins the active field
	/// through ProcessSpinByField.
	/// </summary>
	protected override void ProcessSpin(bool autoInc)
	{
		if(SpinState.SpinMode == DateSpinMode.Value)
		{
			SpinByTime(this.SpinState.SpinInterval, autoInc);
		}
		else
		{
			ProcessSpinByField(autoInc);
		}
	}

	#region DateChanged
	public event EventHandler DateChanged
	{
		add
		{
			Events.AddHandler(DateChangedKey, value);
		}
		remove
		{
			Events.RemoveHandler(DateChangedKey, value);
		}
	}

	/// <summary>
	/// Handlers are looked up at raise time from Events; nothing is called while SuppressEvents is
	/// set.
	/// </summary>
	protected virtual void RaiseDateChanged( EventArgs e )
	{
		if(SuppressEvents)
		{
			return;
		}

		var handler = (EventHandler)Events[DateChangedKey];
		if(handler != null)
			handler(this, e);
	}
	#endregion DateChanged

	#region DateInputChanged
	public event EventHandler DateInputChanged
	{
		add
		{
			Events.AddHandler(DateInputChangedKey, value);
		}
		remove
		{
			Events.RemoveHandler(DateInputChangedKey, value);
		}
	}

	protected virtual void RaiseDateInputChanged( EventArgs e )
	{
		if(SuppressEvents)
		{
			return;
		}

		var handler = (EventHandler)Events[DateInputChangedKey];
		if(handler != null)
			handler(this, e);
	}

	#endregion DateInputChanged

	/// <summary>
	/// Rewrites the current value into the holder and updates the field text; a null value leaves
	/// both untouched.
	/// </summary>
	internal void RefreshFromValue()
	{
		var date = Value;
		if(date.HasValue)
		{
			ValueHolder.Value = date;
			UpdateFieldText();
		}
	}

	/// <summary>
	/// Lets each of the owner's display fields rebuild its text; no display fields means nothing to
	/// do.
	/// </summary>
	internal void RefreshDisplayFields()
	{
		if(_owner.DisplayFields != null)
		{
			foreach(DisplayField t in _owner.DisplayFields)
			{
				t.UpdateText();
			}
		}
	}

	/// <summary>
	/// With an executor and updateCurrentText, the alternate text update runs as an operation;
	/// otherwise the same two steps run directly.
	/// </summary>
	internal void ResetDisplayText( bool updateCurrentText )
	{
		if( SegmentsActionExecutor != null & updateCurrentText ){
			SegmentsActionExecutor.Execute( new OperationCallback(UpdateAlternateText), false, true);
		}
		else {
			AlternateTextManager.UpdateActiveSegment();
			DisplayAlternateTextManager.SelectActiveEditor();
		}
	}

	#region Fields
	internal override FieldCollection Fields
	{
		get
		{
			// A missing field set is built by coercing the owner's FieldSetProperty, except during
			// a field-set transaction, when null is returned instead.
			if( _owner.FieldSet == null )
			{
				if( IsInFieldSetTransaction ) {
					return null;
				}
				_owner.CoerceValue( GcDateTime.FieldSetProperty );
			}
			return _owner.FieldSet.FieldsInternal;
		}
	}

	/// <summary>
	/// Unlike Fields this never triggers coercion, so it is false while the owner has no field set.
	/// </summary>
	internal override bool HasFields
	{
		get
		{
			return _owner.FieldSet != null && _owner.FieldSet.HasFields;
		}
	}
	#endregion Fields

	/// <summary>
	/// Clears segments and value as one undoable operation; see ClearCore.
	/// </summary>
	public override void Clear()
	{
		SegmentsActionExecutor.Execute(new OperationCallback(ClearCore), true, true);
	}

	#region Spininterval
	/// <summary>
	/// Copies the new increment to Spin, then recoerces each DateInputField's SpinIncrementProperty
	/// with _isPushingSpinIncrement set for the length of that coercion.
	/// </summary>
	internal void OnSpinIncrementChanged(DependencyPropertyChangedEventArgs e)
	{
		Spin.Increment = (int)e.NewValue;
		if( HasFields )
		{
			foreach(var field in Fields)
			{
				var dateField = field as DateInputField;
				if( dateField != null )
				{
					dateField._isPushingSpinIncrement = true;
					dateField.CoerceValue(DateInputField.SpinIncrementProperty);
					dateField._isPushingSpinIncrement = false;
				}
			}
		}
	}
	#endregion Spininterval

	#region FieldsInputContainer
	/// <summary>
	/// When no default active field is set, falls back to the owner's input field at
	/// DefaultActiveFieldIndex; if that is null too, nothing changes.
	/// </summary>
	internal override void OnDefaultActiveFieldChanged()
	{
		var field = DefaultActiveField;
		if( field == null )
		{
			var date = _owner.GetInputField( _owner.DefaultActiveFieldIndex );
			if( date != null )
			{
				DefaultActiveField = date;
			}
		}
	}
	#endregion FieldsInputContainer

	#region CommandBind

	[SecuritySafeCritical]
	[SecurityCritical]
	internal static void RegisterCommandHandlers( Type classType )
	{
		lock( _registeredTypes )
		{
			for( int i = 0; i < _registeredTypes.Count; i++ )
			{
				if( _registeredTypes[i].IsAssignableFrom( classType ) )
				{
					return;
				}
				if( classType.IsAssignableFrom( _registeredTypes[i] ) )
				{
					throw new InvalidOperationException( SR.GetString("CanNotRegisterCommandHandler", _registeredTypes[i].Name, classType.Name) );
				}
			}
			_registeredTypes.Add( classType );
		}
		CommandHelper.RegisterClassHandler(classType, FieldsEditingCommands.Clear, Key.F2, ModifierKeys.None, new ExecutedRoutedEventHandler(FieldsEditor.OnClearCommandExecuted), new CanExecuteRoutedEventHandler(FieldsEditor.OnClearCommandCanExecute));
		CommandHelper.RegisterClassHandler(classType, GcDateTime.SetNowCommand, Key.F5, ModifierKeys.None, ExecuteSetNow, CanExecuteSetNow);
		CommandHelper.RegisterClassHandler(classType, DateEraField.ToggleDropDownCommand, ExecuteDropDownToggle, CanExecuteDropDownToggle,
							new KeyGesture( Key.Up, ModifierKeys.Control ),
							new KeyGesture( Key.Down, ModifierKeys.Control ) );
		CommandHelper.RegisterClassHandler(classType, DateMonthField.ToggleDropDownCommand, ExecuteDropDownToggle, CanExecuteDropDownToggle,
							new KeyGesture(Key.Up, ModifierKeys.Control),
							new KeyGesture(Key.Down, ModifierKeys.Control));
		CommandHelper.RegisterClassHandler(classType, GcDateTime.SwitchDropDownCommand, ExecuteSwitchDropDown, CanExecuteSwitchDropDown, 
							new KeyGesture(Key.Up, ModifierKeys.Alt),
							new KeyGesture(Key.Down, ModifierKeys.Alt),
							new KeyGesture(Key.F4, ModifierKeys.None));
		CommandHelper.RegisterClassHandler(classType, GcDateTime.ApplyRecommendedValueCommand, ExecuteApplyRecommended, CanExecuteApplyRecommended, CommandHelper.CreateKeyGesture(Key.Enter, ModifierKeys.Control));
	}

    /// <summary>
    /// Sets the current time only for an enabled, writable editor whose command source is in scope
    /// and which is not composing IME input; otherwise the event stays unhandled.
    /// </summary>
    internal static void ExecuteSetNow(object sender, ExecutedRoutedEventArgs e) {
		var owner = GetFieldsEditor(sender as FrameworkElement) as DateFieldsEditor;
		if(owner != null && owner.Enabled && !owner.ReadOnly && owner.IsSourceInScope(e.Source) && !owner.IsInIMEProcessing ) {
			var command = new ApplyNowAction(owner);
			command.Run();
			e.Handled = true;
		}
	}

	/// <remarks>
	/// 此方法在 SetNow 命令的 CanExecute 事件下。
	/// CanExecute 事件下禁止修改任何与视觉相关的 Property。
	/// </remarks>
	internal static void CanExecuteSetNow(object sender, CanExecuteRoutedEventArgs e)
	{
		var owner = GetFieldsEditor(sender as FrameworkElement );
		if(owner != null && owner.Enabled && !owner.ReadOnly )
		{
			e.CanExecute = true;
			e.Handled = true;
		}
	}

	/// <summary>
	/// Uses the sender when it is itself a drop-down, else the editor's active field. It toggles
	/// only when opening is allowed, but marks the event handled in every case.
	/// </summary>
	internal static void ExecuteDropDownToggle(object sender, ExecutedRoutedEventArgs e)
	{
		var dropDown = sender as IDropDown;
		if(dropDown == null)
		{
			var fieldsEditor = GetFieldsEditor(sender as FrameworkElement);
			if(fieldsEditor != null){
				dropDown = fieldsEditor.ActiveField as IDropDown;
			}
		}

		if(dropDown != null && dropDown.AllowDropDownOpen)
		{
			dropDown.IsDropDownOpen = !dropDown.IsDropDownOpen;
		}
		e.Handled = true;
	}

	/// <summary>
	/// Does nothing once another handler has already handled the query.
	/// </summary>
	internal static void CanExecuteDropDownToggle(object sender, CanExecuteRoutedEventArgs e)
	{
		var dropDown = sender as IDropDown;
		if(dropDown == null)
		{
			var fieldsEditor = GetFieldsEditor(sender as FrameworkElement);
			if(fieldsEditor != null) {
				dropDown = fieldsEditor.ActiveField as IDropDown;
			}
		}

		if(e.Handled == false && dropDown != null && dropDown.AllowDropDownOpen)
		{
			e.CanExecute = true;
			e.Handled = true;
		}
	}

	/// <summary>
	/// Toggles the whole GcDateTime drop-down; the event is marked handled even when the scope is
	/// not a GcDateTime.
	/// </summary>
	internal static void ExecuteSwitchDropDown(object sender, ExecutedRoutedEventArgs e)
	{
		var owner = GetFieldsEditor(sender as FrameworkElement) as DateFieldsEditor;
		if(owner != null && owner.Enabled && owner.IsSourceInScope(e.Source) && !owner.IsIMEProcessing ) {
			var gc = owner.UiScope as GcDateTime;
			if( gc != null ) {
				gc.IsDropDownOpen = !gc.IsDropDownOpen;
			}
			e.Handled = true;
		}
	}

	internal static void CanExecuteSwitchDropDown(object sender, CanExecuteRoutedEventArgs e)
	{
		var owner = GetFieldsEditor(sender as FrameworkElement);
		if(owner != null && owner.Enabled) {
			e.CanExecute = true;
			e.Handled = true;

		}
	}

	/// <summary>
	/// Ctrl+Enter commits the typed fields through ExitOnLastCharAction for an enabled, writable
	/// editor outside IME composition.
	/// </summary>
	private static void ExecuteApplyRecommended( object sender, ExecutedRoutedEventArgs e )
	{
		var owner = GetFieldsEditor( sender as FrameworkElement ) as DateFieldsEditor;
		if( owner != null && owner.Enabled && !owner.ReadOnly && !owner.IsInIMEProcessing ) {
			var command = new ExitOnLastCharAction(owner);
			command.Run();
			e.Handled = true;
		}
	}

	/// <summary>
	/// Also requires focus, so the command is unavailable while the editor is not being edited.
	/// </summary>
	private static void CanExecuteApplyRecommended( object sender, CanExecuteRoutedEventArgs e )
	{
		var owner = GetFieldsEditor(sender as FrameworkElement) as DateFieldsEditor;
		if(owner != null && owner.Enabled && !owner.ReadOnly && owner.HasFocus ) {
			e.Handled = true;
			e.CanExecute = true;
		}
	}
	#endregion CommandBind

	#region SegmentsActionProvider
	/// <summary>
	/// The value holder joins the executor's snapshots so undo restores the value along with the
	/// text, and the delete-left action is mapped to DeleteCommand.
	/// </summary>
	protected override SegmentActionExecutor CreateSegmentsActionExecutor()
	{
		var result = new SegmentActionExecutor(new SelectionAwareDocument());
		result.Snapables.Add(ValueHolder);
		result.ActionTypes[ActionTypeRegistry.DeleteLeftActionActionName] = typeof(DeleteCommand);
		return result;
	}

	/// <summary>
	/// The base handler runs first, then the value is recorded for the change check in the later
	/// executor handlers.
	/// </summary>
	protected override void SegmentsActionExecutor_BeforeExecuteAction( object sender, OperationEventArgs e )
	{
		base.SegmentsActionExecutor_BeforeExecuteAction(sender, e);
		_previousValue = Value;
	}

	/// <summary>
	/// A non-null value is clamped after every action (ClampValue only clamps while the owner has
	/// input fields). After the base handler, the recommended date is copied to the owner when it
	/// differs.
	/// </summary>
	protected override void SegmentsActionExecutor_ActionExecuted( object sender, OperationEventArgs e )
	{
		if(ValueHolder.Value != null)
		{
			var value = ClampValue(ValueHolder.Value, false);
			if(ValueHolder.Value != value)
			{
				ValueHolder.Value = value;
			}
		}
		base.SegmentsActionExecutor_ActionExecuted(sender, e);

		if(_owner.RecommendedValue != RecommendedDate)
		{
			_owner.RecommendedValue = RecommendedDate;
		}
	}

	protected override void SegmentsActionExecutor_AfterExecuteAction( object sender, OperationEventArgs e )
	{
		// Display editor and alternate mode are refreshed only for operations that were not
		// canceled, carry no Fail bit, and either changed the text or asked for text-changing
		// notification. While the owner is inactive, an empty display leaves alternate mode and a
		// non-empty one enters it.
		if( e.Context.Canceled == false && ( e.Context.OperationResult & OperationResult.Fail ) != OperationResult.Fail )
		{
			if( e.Context.NotifyTextChanging || e.Context.OriginalText != Segments.Text )
			{
				if(DisplayAlternateTextManager != null)
				{
					DisplayAlternateTextManager.SelectActiveEditor();

					if(_owner.IsActive == false)
					{
						if(DisplayController.IsEmpty )
						{
							DisplayController.ExitAlternateMode();
						}
						else
						{
							DisplayController.EnterAlternateMode();
						}
					}
				}
			}
		}
		base.SegmentsActionExecutor_AfterExecuteAction(sender, e);

		// Value sync and value events wait until the executor reports IsIdle, so they fire once
		// per action sequence rather than for each nested step.
		if(SegmentsActionExecutor.IsIdle && DateEditor != null)
		{
			if(_previousValue != Value)
			{
				SyncToDateEditor();
				RaiseValueEvents();
			}
		}

		DateEditor.IsInvalidText = HasInvalidText;

		if(!IsInFieldSetTransaction)
		{
			UpdateFieldText();
		}

		RefreshDateFieldLiterals();
	}

	/// <summary>
	/// Same change detection as OnRaisePendingTextChangedEvent but compared only with the recorded
	/// value; here the remeasure loop skips fields whose aouc text is not empty.
	/// </summary>
	protected override void SegmentsActionExecutor_TextChanged( object sender, EventArgs e )
	{
		var valueChanged = false;
		if(DateEditor != null)
		{
			if(_previousValue != Value)
			{
				valueChanged = true;
				SyncToDateEditor();
			}
		}
		DateEditor.IsInvalidText = HasInvalidText;

		base.SegmentsActionExecutor_TextChanged(sender, e);

		RefreshDateFieldLiterals();

		if( ShowLiterals != ShowLiterals.None && HasFields)
		{
			foreach(var t in Fields)
			{
				//因為 Literal 是在 OnPreparingDisplayItemContainer 時一起顯示，
				//所以修改 Text 後需要 InvalidateMeasure 強制再呼叫OnPreparingDisplayItemContainer。
				if( t.IsInputable && string.IsNullOrEmpty( t.aouc ) && t._visual != null )
				{
					t._visual.InvalidateMeasure();
				}
			}
		}

		RefreshDisplayFields();

		if(valueChanged)
		{
			RaiseValueEvents();
		}
	}
	#endregion SegmentsActionProvider

	#region YmdToNumber
	/// <summary>
	/// Turns a yyyyMMddHHmmss number back into a date of the given Kind. Non-positive numbers give
	/// null, and digits are left-padded with zeros to fourteen before an invariant-culture exact
	/// parse. For example 12345 becomes 00000000012345, whose year 0000 fails the parse, so the
	/// FormatException is caught and null is returned.
	/// </summary>
	internal static DateTime? EmptyEnumerators(Int64 number, DateTimeKind kind)
	{
		if(number <= 0)
			return null;

		try
		{
			var dateStr = number.ToString().PadLeft(NumberFormat.Length, '0');
			var dt = DateTime.ParseExact(dateStr, NumberFormat, CultureInfo.InvariantCulture);
			return DateTime.SpecifyKind(dt, kind);
		}
		catch(FormatException)
		{ }
		return null;
	}

	/// <summary>
	/// Null gives 0. Otherwise the 14-digit text is parsed as a number, so leading zeros vanish:
	/// DateTime.MinValue formats as 00010101000000 and yields 10101000000. Fractions of a second
	/// are dropped.
	/// </summary>
	internal static Int64 DateTimeToNumber(DateTime? date)
	{
		if(date != null)
		{
			return Int64.Parse(date.Value.ToString(NumberFormat, CultureInfo.InvariantCulture));
		}
		return 0L;
	}
	#endregion YmdToNumber

	#region Snap
	/// <summary>
	/// Direction for RoundToSecond.
	/// </summary>
	internal enum RoundingMode : int
	{
		Floor = 0,
		Ceiling = 1,
	}
	#endregion Snap

	#region Round
	/// <summary>
	/// One second is 10,000,000 ticks. A remainder of 2,500,000 ticks is subtracted for Floor, and
	/// 7,500,000 ticks are added for Ceiling; a Ceiling that would reach DateTime.MaxValue's ticks
	/// or beyond returns MaxValue with the input's Kind instead.
	/// </summary>
	internal static DateTime RoundToSecond(DateTime date, RoundingMode type)
	{
		long lTemp = date.Ticks % 10000000;
		if(lTemp == 0){
			return date;
		}

		if(type == RoundingMode.Floor) {
			return date.AddTicks(0 - lTemp);
		}
		else {
			long lmaxVal = DateTime.MaxValue.Ticks;
			long tmpVal = date.Ticks + (10000000 - lTemp);
			if(tmpVal < lmaxVal) {
				return date.AddTicks(10000000 - lTemp);
			}
			else {
				return DateTime.SpecifyKind(DateTime.MaxValue, date.Kind);
			}
		}
	}
	#endregion Round


	/// <summary>
	/// Display fields are refreshed before the base raises the event; the value is then cached if
	/// in range, and passing false keeps a null value from clearing the cache.
	/// </summary>
	protected override void OnTextChanged(EventArgs e)
	{
		RefreshDisplayFields();
		base.OnTextChanged(e);

		CacheValidValue(false);
	}

	/// <summary>
	/// The alternate text is refreshed as an operation before the value is rechecked against the
	/// range without the trigger flag.
	/// </summary>
	internal override void OnFieldsCollectionChanged(NotifyCollectionChangedEventArgs e)
	{
		base.OnFieldsCollectionChanged(e);
		SegmentsActionExecutor.Execute( new OperationCallback(RefreshAlternateText), true, true, false );
		RevalidateValue(this.Value, false);
	}

	/// <summary>
	/// True only when the base reports open and the GcDateTime drop-down window exists and is open.
	/// </summary>
	internal override bool IsDropDownOpenInternal
	{
		get
		{
			var isOpen = false;
			var gc = UiScope as GcDateTime;
			if( gc != null && gc.DropDownWindow != null )
			{
				isOpen = gc.DropDownWindow.IsOpen;
			}
			return base.IsDropDownOpenInternal & isOpen;
		}
	}

	/// <summary>
	/// Nothing is raised before UiScope is initialized. The result is forced to Success, and
	/// TextChanging is raised first when the text differs from the operation's original text.
	/// </summary>
	protected override void TryRaisePendingEvents(OperationContext oc)
	{
		if(UiScope.IsInitialized)
		{
			oc.OperationResult = OperationResult.Success;
			if(oc.OriginalText != Text)
			{
				OnTextChanging(new TextChangingEventArgs( false, Text ));
			}
			RaisePendingEvents(oc);
		}
	}

	#region RangeValidator CommandResetValue
	internal DateTime? CachedValue
	{
		get
		{
			return _cachedValue;
		}
		// Also mirrors the value into the owner's LastValidValue.Date when that object exists.
		set
		{
			_cachedValue = value;
			if( _owner.LastValidValue != null ) {
				_owner.LastValidValue.Date = value;
			}
		}
	}


	/// <summary>
	/// ResultChanged is hooked only when Segments is a SelectionAwareDocument; UnwireEvents removes
	/// it with a new delegate, which matches because delegates compare by target and method.
	/// </summary>
	protected override void WireEvents()
	{
		base.WireEvents();
		var segs = Segments as SelectionAwareDocument;
		if( segs != null )
		{
			segs.ResultChanged += new EventHandler<TextOperationEventArgs>( OnSegmentsResultChanged );
		}
	}

	protected override void UnwireEvents()
	{
		base.UnwireEvents();
		var segs = Segments as SelectionAwareDocument;
		if( segs != null )
		{
			segs.ResultChanged -= new EventHandler<TextOperationEventArgs>( OnSegmentsResultChanged );
		}
	}

	/// <summary>
	/// Checks the current value against the range with the action resolved from the event. An
	/// out-of-range value is adjusted at once; under CancelInput the result also carries Fail,
	/// otherwise it carries only the bound result.
	/// </summary>
	private void OnSegmentsResultChanged( object sender, TextOperationEventArgs e)
	{
		var oldValue = Value;
		var action = ResolveChangeSource(e.SecondaryValue);
		var result = CheckRange(oldValue, false, action);
		if( result != OperationResult.Success )
		{
			ApplyOutOfRangeAction(oldValue, true, action);
			if( action == ChangeSource.CancelInput )
			{
				e.Result = OperationResult.Fail | result;
			}
			else
			{
				e.Result = result;
			}
		}
	}
	#endregion RangeValidator CommandResetValue

	#region HasFields
	/// <summary>
	/// Only in-range non-null values replace the cache, so an out-of-range value keeps the last
	/// good one. A null value clears the cache only when called just before editing starts.
	/// </summary>
	internal void CacheValidValue(bool isOnBeforeEditing)
	{
		if( Value != null )
		{
			if( Value <= MaxDateLimit && Value >= MinDateLimit )
			{
				CachedValue = Value;
			}
		}
		else
		{
			if(isOnBeforeEditing)
			{
				CachedValue = null;
			}
		}
	}
	#endregion HasFields

	#region RangeValidate

	internal OperationResult CheckRange(DateTime? value, bool validateTrigger)
	{
		return CheckRange(value, validateTrigger, PendingValidationAction);
	}

	/// <summary>
	/// Checks run in order: _vk always passes; without the trigger flag a disabled range check
	/// passes; null passes; then the bounds. For example a value one tick below MinDateLimit gives
	/// LessThanLowerBound.
	/// </summary>
	internal OperationResult CheckRange(DateTime? value, bool validateTrigger, ChangeSource action)
	{
		if(action == ChangeSource._vk )
		{
			return OperationResult.Success;
		}

		if( validateTrigger == false && IsRangeCheckEnabled() == false )
		{
			return OperationResult.Success;
		}

		if(value == null)
			return OperationResult.Success;
		if(value < MinDateLimit)
			return OperationResult.LessThanLowerBound;
		else if(value > MaxDateLimit)
			return OperationResult.GreaterThanUpperBound;

		return OperationResult.Success;
	}

	/// <summary>
	/// Range checking is off when the owner has no field set or no fields, in Unfixed edit mode, or
	/// when DisplayMode is not _ftg.
	/// </summary>
	private bool IsRangeCheckEnabled()
	{
		var gc = _owner;
		if( gc != null )
		{
			if( gc.MaxDate > DateTime.MaxValue && gc.MinDate <= DateTime.MinValue )
			{
				return false;
			}

			if( gc.FieldSet == null || gc.FieldSet.HasFields == false )
			{
				return false;
			}

			if( gc.FieldsEditMode == FieldsEditMode.Unfixed )
			{
				return false;
			}
		}

		if( DisplayMode != ValidateMode._ftg )
		{
			return false;
		}

		return true;
	}

	internal void ApplyOutOfRangeAction(DateTime? value, bool isForceAdjust)
	{
		ApplyOutOfRangeAction( value, isForceAdjust, PendingValidationAction);
	}

	/// <summary>
	/// Does nothing while a template is applied outside layout loading. _fth moves a value to the
	/// bound it crossed and leaves in-range or null values alone; _fti restores the cached value,
	/// which may be null; Clear sets null; CancelInput and _vk leave the value as it is.
	/// </summary>
	internal void ApplyOutOfRangeAction( DateTime? value, bool isForceAdjust, ChangeSource action )
	{
		if( UiScope._isLoadingLayout == false && UiScope._isApplyingTemplate )
		{
			return;
		}

		switch( action )
		{
		case ChangeSource._fth:
			if(value < MinDateLimit) {
				SetAdjustedValue( MinDateLimit, value, isForceAdjust );
			}
			else if(value > MaxDateLimit) {
				SetAdjustedValue( MaxDateLimit, value, isForceAdjust );
			}
		break;

		case ChangeSource._fti:
			SetAdjustedValue(CachedValue, value, isForceAdjust );
		break;

		case ChangeSource.Clear:
			SetAdjustedValue( null, value, isForceAdjust );
		break;

		case ChangeSource.CancelInput:
		case ChangeSource._vk:
		break;
		}
	}

	/// <summary>
	/// A target outside the owner's MinDate/MaxDate becomes null, and the Kind follows the old
	/// value. With isValueChanged the holder is written directly; otherwise the write gets its own
	/// executor operation. The caret then returns to the default selection.
	/// </summary>
	private void SetAdjustedValue(DateTime? value, DateTime? oldValue, bool isValueChanged)
	{
		if(value != null)
		{
			if(value < _owner.MinDate || value > _owner.MaxDate)
			{
				value = null;
			}
		}

		value = MatchKind(value, oldValue);

		if(isValueChanged)
		{
			ValueHolder.Value = value;
		}
		else
		{
			var func = delegate(ActionTarget segs, OperationContext oc)
			{
				ValueHolder.Value = value;
			};
			SegmentsActionExecutor.Execute(new OperationCallback(func), true, true);
		}

		var parts = Segments as FieldEditHost;
		if(parts != null)
		{
			parts.MoveToDefaultSelection();
		}
	}

	/// <summary>
	/// With _vk it returns before touching the cache. The range check uses the trigger flag, so it
	/// applies even when IsRangeCheckEnabled is false, and the action is applied to the current
	/// Value before the cache and undo history are reset.
	/// </summary>
	internal void RevalidateValue(DateTime? value, bool isValidateTrigger)
	{
		var action = PendingValidationAction;
		if(action == ChangeSource._vk)
		{
			return;
		}

		var isKeep = CheckRange(value, true);
		if(isKeep != OperationResult.Success)
		{
			ApplyOutOfRangeAction( Value, isValidateTrigger );
		}

		ResetCachedValue();
	}

	/// <summary>
	/// Clearing also drops the undo history, but only while range checking is enabled.
	/// </summary>
	internal void ResetCachedValue()
	{
		if( IsRangeCheckEnabled() )
		{
			CachedValue = null;
			ClearUndo();
		}
	}

	/// <summary>
	/// Like ClampValue but returns the bound with its own Kind and never skips the clamp.
	/// </summary>
	internal DateTime? ClampToRange(DateTime? value)
	{
		if(value == null)
			return value;

		if(value < MinDateLimit)
			return MinDateLimit;
		else if(value > MaxDateLimit)
			return MaxDateLimit;

		return value;
	}

	/// <summary>
	/// Gives value the Kind of top; when either is null, value is returned unchanged.
	/// </summary>
	private static DateTime? MatchKind(DateTime? value, DateTime? top)
	{
		if(value != null && top != null)
		{
			value = DateTime.SpecifyKind( value.Value, top.Value.Kind );
		}
		return value;
	}
	#endregion RangeValidate

	/// <summary>
	/// With no fields, the raw segment text is parsed with DateTime.TryParse using the current
	/// culture; unreadable text counts as in range. With fields, a null value counts as in range.
	/// </summary>
	protected override bool IsValueOutOfRange()
	{
		if(Fields.Count == 0) {
			DateTime p;
			if(DateTime.TryParse(((SelectionAwareDocument)Segments).Text, out p)) {
				if(CheckRange( p, true ) != OperationResult.Success) {
					return true;
				}
			}
		}
		else {
			if(Value != null && CheckRange(Value.Value, true) != OperationResult.Success) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Passing true lets a null value clear the cache when editing starts.
	/// </summary>
	protected internal override void OnBeforeEditing()
	{
		base.OnBeforeEditing();
		CacheValidValue(true);
	}

	/// <summary>
	/// With isAdjust the pending action is passed to the document; otherwise null is passed.
	/// </summary>
	internal override OperationResult RaiseSegmentsMaxMinValidateEvnet(bool isAdjust)
	{
		ChangeSource? action = null;
		if(isAdjust)
		{
			action = PendingValidationAction;
		}
		return ((SelectionAwareDocument)Segments).RaiseOperation(action);
	}

	#region ControlValidatorSet
	internal ChangeSource PendingValidationAction
	{
		get
		{
			return _pendingValidationAction;
		}
	}

	internal bool AdjustValueOnFocus
	{
		get
		{
			return _adjustValueOnFocus;
		}
	}

	/// <summary>
	/// Moves the collection-change handler and the RangeValidator handlers from the old validator
	/// set to the new one, then recomputes the pending action and focus flag and checks the current
	/// value.
	/// </summary>
	internal void OnControlValidatorSetChanged(DependencyPropertyChangedEventArgs e)
	{
		var oldValidatorSet = e.OldValue as ControlValidatorSet;
		var val2 = e.NewValue as ControlValidatorSet;
		if(oldValidatorSet != null)
		{
			oldValidatorSet.ControlValidators.CollectionChanged -= OnValidatorsChanged;
			DetachRangeValidator(oldValidatorSet.ControlValidators);
		}
		if(val2 != null)
		{
			val2.ControlValidators.CollectionChanged += OnValidatorsChanged;
			AttachRangeValidator(val2.ControlValidators);
		}

		ApplyValueProcessAction(GetValueProcessAction());
		UpdateAdjustOnFocus();
		ValidateCurrentValue();
	}

	/// <summary>
	/// Rehooks against the owner's current validator set rather than the sender, then recomputes
	/// settings; the current value is checked even when the sender is not a validator collection.
	/// </summary>
	internal void OnValidatorsChanged( object sender, NotifyCollectionChangedEventArgs e )
	{
		var validators = sender as ControlValidatorCollection;
		if( validators != null )
		{
			DetachRangeValidator( _owner.ControlValidatorSet.ControlValidators );
			AttachRangeValidator( _owner.ControlValidatorSet.ControlValidators );
			ApplyValueProcessAction( GetValueProcessAction() );
			UpdateAdjustOnFocus();
		}
		ValidateCurrentValue();
	}

	/// <summary>
	/// Only the first RangeValidator found is hooked; later ones are ignored, matching
	/// GetValueProcessAction and UpdateAdjustOnFocus.
	/// </summary>
	private void AttachRangeValidator( ControlValidatorCollection validators )
	{
		foreach( var v in validators )
		{
			var rangeValidator = v as RangeValidator;
			if( rangeValidator != null )
			{
				rangeValidator._a += OnValueProcessActionChanged;
				rangeValidator._b += OnAdjustValueOnFocusChanged;
				break;
			}
		}
	}

	private void DetachRangeValidator( ControlValidatorCollection validators )
	{
		foreach(var v in validators)
		{
			var rangeValidator = v as RangeValidator;
			if(rangeValidator != null)
			{
				rangeValidator._a -= OnValueProcessActionChanged;
				rangeValidator._b -= OnAdjustValueOnFocusChanged;
				break;
			}
		}
	}

	private void OnValueProcessActionChanged( object sender, EventArgs e )
	{
		var target = sender as RangeValidator;
		if( target != null )
		{
			ApplyValueProcessAction( target.ValueProcessAction );
		}
	}

	private void OnAdjustValueOnFocusChanged( object sender, EventArgs e )
	{
		var target = sender as RangeValidator;
		if(target != null)
		{
			_adjustValueOnFocus = target.AdjustValueOnFocus;
		}
	}

	/// <summary>
	/// Uses the first RangeValidator's action; with no set or no RangeValidator it returns Keep,
	/// which maps to _vk and turns range handling off.
	/// </summary>
	private ValueProcessAction GetValueProcessAction()
	{
		if(_owner.ControlValidatorSet != null)
		{
			foreach(var v in _owner.ControlValidatorSet.ControlValidators)
			{
				var rangeValidator = v as RangeValidator;
				if(rangeValidator != null) {
					return rangeValidator.ValueProcessAction;
				}
			}
		}
		return ValueProcessAction.Keep;
	}

	/// <summary>
	/// AdjustToMinMax maps to _fth, Clear to Clear, Keep to _vk, Restore to _fti; any other value
	/// leaves the pending action unchanged.
	/// </summary>
	internal void ApplyValueProcessAction( ValueProcessAction type )
	{
		switch( type )
		{
		case ValueProcessAction.AdjustToMinMax: _pendingValidationAction = ChangeSource._fth; break;
		case ValueProcessAction.Clear: _pendingValidationAction = ChangeSource.Clear; break;
		case ValueProcessAction.Keep: _pendingValidationAction = ChangeSource._vk; break;
		case ValueProcessAction.Restore: _pendingValidationAction = ChangeSource._fti; break;
		}
	}

	/// <summary>
	/// With no RangeValidator the previous flag value is kept.
	/// </summary>
	internal void UpdateAdjustOnFocus()
	{
		if(_owner.ControlValidatorSet != null)
		{
			foreach(var v in _owner.ControlValidatorSet.ControlValidators)
			{
				var rangeValidator = v as RangeValidator;
				if(rangeValidator != null)
				{
					_adjustValueOnFocus = rangeValidator.AdjustValueOnFocus;
					return;
				}
			}
		}
	}

	/// <summary>
	/// An explicit action always wins. Without one, the pending action applies only under
	/// property-changed validation; otherwise _vk makes the check a no-op.
	/// </summary>
	private ChangeSource ResolveChangeSource(ChangeSource? action)
	{
		if(action.HasValue)
		{
			return action.Value;
		}

		if( IsPropertyChangedValidation == false )
		{
			return ChangeSource._vk;
		}

		return PendingValidationAction;
	}

	/// <summary>
	/// True only while the scope is active, AdjustValueOnFocus is set, and the owner validates on
	/// PropertyChanged.
	/// </summary>
	private bool IsPropertyChangedValidation
	{
		get
		{
			return UiScope.IsActive && AdjustValueOnFocus
					&& ( _owner.ValidationTrigger == ValidationTrigger.PropertyChanged );
		}
	}

	/// <summary>
	/// Uses no trigger flag, so nothing happens while range checking is disabled; the adjustment,
	/// if any, runs as its own operation.
	/// </summary>
	private void ValidateCurrentValue()
	{
		var result = CheckRange(Value, false);
		if(result != OperationResult.Success)
		{
			ApplyOutOfRangeAction( Value, false );
		}
	}
	#endregion ControlValidatorSet

	/// <summary>
	/// Forces a remeasure of every inputable field's visual so literals are redrawn; unlike the
	/// text-changed loop it does not look at aouc.
	/// </summary>
	private void InvalidateLiteralFields()
	{
		if(ShowLiterals != ShowLiterals.None && HasFields)
		{
			foreach(var t in Fields)
			{
				//因為 Literal 是在 OnPreparingDisplayItemContainer 時一起顯示，
				//所以修改 Text 後需要 InvalidateMeasure 強制再呼叫OnPreparingDisplayItemContainer。
				if( t.IsInputable && t._visual != null )
				{
					t._visual.InvalidateMeasure();
				}
			}
		}
	}

	/// <summary>
	/// Notifies the input container, detaches removed display fields and attaches added ones to
	/// this editor, then picks the display editor. An empty display leaves alternate mode; a
	/// non-empty one enters it unless the user is typing. Finally all display fields rebuild their
	/// text and the editor refreshes.
	/// </summary>
	internal void OnDisplayFieldsChanged(NotifyCollectionChangedEventArgs e)
	{
		var container = InputContainer as FieldsInputContainer;
		if(container != null) {
			container.OnDisplayFieldsCollectionChanged( e );
		}

		if( e.OldItems != null )
		{
			foreach( var item in e.OldItems )
			{
				var field = item as DisplayField;
				field.Detach();
			}
		}
		if( e.NewItems != null )
		{
			foreach( var item in e.NewItems )
			{
				var field = item as DisplayField;
				field.Attach( this );
			}
		}
		DisplayAlternateTextManager.SelectActiveEditor();
		if( DisplayController.IsEmpty )
		{
			DisplayController.ExitAlternateMode();
		}
		else if( IsTyping == false )
		{
			DisplayController.EnterAlternateMode();
		}
		foreach( var field in _owner.DisplayFields )
		{
			field.UpdateText();
		}
		Refresh();
	}

	/// <summary>
	/// Literals are refreshed on every focus change; the caret is updated only when the scope is
	/// active and a field is active.
	/// </summary>
	private void OnHasFocusChanged()
	{
		//Sync Text
		RefreshFieldLiterals();
		if(UiScope.IsActive && ActiveField != null)
		{
			UpdateCaretOnField(ActiveField);
		}
	}

	/// <summary>
	/// Calls _wb on the visual of each input field, and on display field visuals only while the
	/// owner GcDateTime is inactive and has a display field set.
	/// </summary>
	public override void InvalidateRenderScopeVisual()
	{
		base.InvalidateRenderScopeVisual();
		if(HasFields)
		{
			foreach(var field in Fields)
			{
				if(field._visual != null) {
					field._visual._wb();
				}
			}
		}

		var gc = UiScope as GcDateTime;
		if(gc != null && gc.IsActive == false)
		{
			if( gc.DisplayFieldSet != null )
			{
				foreach( var field in gc.DisplayFields )
				{
					if( field._visual != null )
					{
						field._visual._wb();
					}
				}
			}
		}
	}

	/// <summary>
	/// During IME composition, display fields are hidden when there is no value or an era display
	/// is needed and alternate text exists, then the base update runs. An inactive editor in
	/// alternate mode with display fields shows them and hides the watermark without calling the
	/// base, except in that same hidden case. Otherwise display fields are hidden and the base
	/// runs.
	/// </summary>
	internal override void UpdateVisual()
	{
		if(IsInIMEProcessing)
		{
			// ドロップダウン外観上に、ユーザーが「日付」を入力する場合、
			// Display という UI の再構成を防止する必要です。
			if(Value == null || ((DateDisplayController)DisplayController).NeedsEraDisplay){
				if(DisplayAlternateTextManager.Holder.HasAlternateText){
					HideDisplayFields();
				}
			}
			base.UpdateVisual();
		}
		else if(DisplayController.IsAlternateActive && UiScope.IsActive == false && this._owner.DisplayFields != null && this._owner.DisplayFields.Count > 0)
		{
			{
				//根据条件添加字符串 值不为空 的条件
				if(Value == null || ((DateDisplayController)DisplayController).NeedsEraDisplay){
					if(DisplayAlternateTextManager.Holder.HasAlternateText){
						HideDisplayFields();
						base.UpdateVisual();
						return;
					}
				}
				var container = InputContainer as FieldsInputContainer;
				if(container != null) {
					HideWatermark();
				}
				ShowDisplayFields();
			}
		}
		else
		{
			HideDisplayFields();
			base.UpdateVisual();
		}
	}

	/// <summary>
	/// Does nothing without a FieldsInputContainer; otherwise sets the flag, forces layout, and
	/// calls _wb on each display field's visual.
	/// </summary>
	private void ShowDisplayFields()
	{
		var container = InputContainer as FieldsInputContainer;
		if(container != null) {
			container.ShouldShowDisplayFields = true;
			container.InvalidateMeasure(); //InputFields 显示绑定的displayfields 必要
			container.InvalidateArrange();
			foreach(var field in _owner.DisplayFields)
			{
				if(field._visual != null) {
					field._visual._wb();
				}
			}
		}
	}

	private void HideDisplayFields()
	{
		var container = InputContainer as FieldsInputContainer;
		if(container != null) {
			container.ShouldShowDisplayFields = false;
			container.InvalidateMeasure(); //显示 字段
			container.InvalidateArrange();
		}
	}

	#region ImeProcessed
	internal bool IsProcessingTextInput
	{
		get
		{
			return _isProcessingTextInput;
		}
		private set
		{
			_isProcessingTextInput = value;
		}
	}

	protected override void ProcessTextInputCore(string textInput)
	{
		IsProcessingTextInput = true;
		base.ProcessTextInputCore(textInput);
		IsProcessingTextInput = false;
	}

	/// <summary>
	/// In Unfixed mode a click position is shifted left by the width of the prompt characters a
	/// date field has yet to fill. For example a field with MinimumLength 2 and an aouc text of
	/// length 1 subtracts the width of one prompt character. Optional integer segments use
	/// MaximumLength instead.
	/// </summary>
	protected override int GetCharPositionOffset(Field field, Point p)
	{
		if(EditMode == FieldsEditMode.Unfixed)
		{
			var dateField = field as DateInputField;
			if(dateField != null)
			{
				int rest = dateField.Segment is OptionalIntegerSegment ? dateField.Segment.MaximumLength : dateField.Segment.MinimumLength;
				rest = rest - dateField.aouc.Length;
				if(rest > 0)
				{
					var size = TextMeasurer.MeasureText(new string(dateField.PromptChar, rest), dateField);
					p = new Point(p.X - size.Width, p.Y);
				}
			}
		}
		return base.GetCharPositionOffset(field, p);
	}
	#endregion ImeProcessed

	#region Text Logical

	/// <summary>
	/// Literal の可用性を更新。
	/// </summary>
	internal void RefreshFieldLiterals()
	{
		// Calls nbnu on each inputable field whatever the edit state; RefreshDateFieldLiterals
		// does the same only for DateInputField items and only while fields are being edited.
		if( HasFields )
		{
			foreach( var field in Fields )
			{
				if( field.IsInputable )
				{
					field.nbnu();
				}
			}
		}
	}

	private void RefreshDateFieldLiterals()
	{
		if(IsFieldsEditing && HasFields)
		{
			foreach(var field in Fields)
			{
				var dateField = field as DateInputField;
				if( dateField != null )
				{
					dateField.nbnu();
				}
			}
		}
	}

	#endregion Text Logical

	/// <summary>
	/// The current input field is captured before the base handles the input, and its visual is
	/// remeasured afterwards in Unfixed mode while the IME is on.
	/// </summary>
	protected internal override void OnTextInput(TextCompositionEventArgs e)
	{
		var ci = CurrentInputField;
		base.OnTextInput(e);
		RefreshDateFieldLiterals();

		if( ci != null && EditMode == FieldsEditMode.Unfixed && InputMethod.Current.ImeState == InputMethodState.On )
		{
			ci._visual.InvalidateMeasure();
		}
	}

	/// <summary>
	/// Base logical children followed by the owner's display fields; with none, the shared empty
	/// enumerator is returned instead of an empty list.
	/// </summary>
	internal override System.Collections.IEnumerator GetLogicalChildren()
	{
		var ie = base.GetLogicalChildren();
		var list = new ArrayList();
		while(ie.MoveNext())
		{
			list.Add(ie.Current);
		}
		if( _owner.DisplayFields != null ) {
			list.AddRange(_owner.DisplayFields);
		}
		if(list.Count == 0) {
			return EmptyEnumerator.Instance;
		}
		return list.GetEnumerator();
	}

	#region Action
	/// <summary>
	/// Local current time, clamped only while the owner has input fields. Validation runs with no
	/// adjust action, and its result is ORed into the operation.
	/// </summary>
	private void SetNowCore(ActionTarget segs, OperationContext oc)
	{
		ValueHolder.Value = ClampValue(new DateTime?(DateTime.Now), false);
		((FieldEditHost)segs).MoveToDefaultSelection();
		oc.OperationResult |= RaiseSegmentsMaxMinValidateEvnet(false);
	}

	/// <summary>
	/// Clears alternate text, writes the joined field text back through SetText and marks Fail if
	/// that does not succeed. Under property-changed validation an out-of-range value adds its
	/// bound result (plus Fail under CancelInput) and is adjusted directly. The caret finally goes
	/// to the last position.
	/// </summary>
	private void ExitOnLastCharCore(ActionTarget segs, OperationContext oc)
	{
		var seg = segs as IAlternateTextHolder;
		if(seg != null && seg.HasAlternateText)
		{
			seg.ClearAlternateText();
		}

		var text = FieldsText;
		var result = segs.SetText(ref text);
		if(result != OperationResult.Success)
		{
			oc.OperationResult = OperationResult.Fail;
		}

		if(IsPropertyChangedValidation)
		{
			var date = Value;
			result = CheckRange(date, false);
			if(result != OperationResult.Success)
			{
				if(PendingValidationAction == ChangeSource.CancelInput)
				{
					oc.OperationResult |= OperationResult.Fail | result;
				}
				else
				{
					oc.OperationResult |= result;
				}
				ApplyOutOfRangeAction( date, true );
			}
		}

		var pos = CursorNavigator.GetLastPosition(segs, true, false);
		segs.SetRawSelection(pos, pos);
	}

	private void UpdateAlternateText(ActionTarget segs, OperationContext oc)
	{
		AlternateTextManager.UpdateActiveSegment();
		DisplayAlternateTextManager.SelectActiveEditor();
	}

	/// <summary>
	/// Segments and value are cleared inside the operation, and the display text is reset without
	/// starting another one.
	/// </summary>
	private void ClearCore(ActionTarget segs, OperationContext oc)
	{
		segs.Clear();
		ValueHolder.Value = null;
		ResetDisplayText(false);
	}

	private void RefreshAlternateText(ActionTarget segs, OperationContext oc)
	{
		AlternateTextManager.UpdateActiveSegment();
		DisplayAlternateTextManager.SelectActiveEditor();
	}
	#endregion Action

	#region Commands
	/// <summary>
	/// Base for the editor's command actions; Editor is Owner cast to DateFieldsEditor.
	/// </summary>
	public abstract class FieldsActionBase : FieldsEditor.AbstractFieldsEditorAction
	{
		public FieldsActionBase(DateFieldsEditor editor)
			: base(editor)
		{
		}

		public DateFieldsEditor Editor
		{
			get
			{
				return Owner as DateFieldsEditor;
			}
		}
	}

	protected class ApplyNowAction : FieldsActionBase
	{
		public ApplyNowAction(DateFieldsEditor editor)
			: base(editor)
		{
		}

		/// <summary>
		/// Skipped while a drop-down is open. NeedCheckModified stays set only for the duration of
		/// the action and is reset in finally; an inactive editor also revalidates the new value.
		/// </summary>
		public override void Run()
		{
			if(IgnoreActionWhenDropDownOpen)
			{
				return;
			}

			Editor.NeedCheckModified = true;
			try
			{
				Editor.ApplyNow();
				if(!Editor.UiScope.IsActive)
				{
					Editor.RevalidateValue(Editor.Value, false);
				}
			}
			finally
			{
				Editor.NeedCheckModified = false;
			}
		}
	}

	protected class ExitOnLastCharAction : FieldsActionBase
	{
		public ExitOnLastCharAction(DateFieldsEditor editor)
			: base(editor)
		{
		}

		/// <summary>
		/// Same pattern as ApplyNowAction but commits the typed fields through ExitOnLastChar.
		/// </summary>
		public override void Run()
		{
			if(IgnoreActionWhenDropDownOpen)
			{
				return;
			}

			Editor.NeedCheckModified = true;
			try
			{
				Editor.ExitOnLastChar();
				if(!Editor.UiScope.IsActive)
				{
					Editor.RevalidateValue(Editor.Value, false);
				}
			}
			finally
			{
				Editor.NeedCheckModified = false;
			}
		}
	}
	#endregion Commands
}
