/*
 * Implements the field-based editing logic behind a GcNumber control, holding a signed decimal
 * value in a SignedNumericEditor segment model and mirroring it back to the owning control. Edits
 * such as typing, spins, clears, sign toggles, three-zero insertion, committed values and
 * field-set transactions run as operation callbacks through the segment action executor, often on
 * small nested context objects. The executor's after-action, text-changed and pending-event hooks
 * then refresh field and display-field text, sync the control's Value, and raise ValueChanged by
 * comparing against lastValue. Two range systems coexist: MinValue/MaxValue, capped by the integer
 * and fraction digit counts, and MinValueLimit/MaxValueLimit, which the validation path checks and
 * corrects according to the first RangeValidator in the control's validator set. The static
 * RegisterCommands wires routed commands and key gestures to nested action classes that call the
 * editor's public operations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using GrapeCity.Windows.Text;
using GrapeCity.Windows.Views;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

/// <summary>
/// Represents a field logic display for gcnumber.
/// </summary>
internal partial class NumberFieldsEditor : FieldsEditor
{
    /// <summary>
    /// Created on first use by the Spin property under a lock; CanSpin reads this field directly.
    /// </summary>
    private NumberSpinSettings spinSettings;
    /// <summary>
    /// True only while the editor pushes its value into the control and reads back any adjustment;
    /// visible through IsUpdatingValue.
    /// </summary>
    private bool isUpdatingValue;
    private GcNumber numberControl;
    /// <summary>
    /// Last value that was synced or reported. The text-changed, after-action and pending-event
    /// hooks compare against it to decide whether ValueChanged must be raised.
    /// </summary>
    private decimal? lastValue;
    /// <summary>
    /// Types accepted by RegisterCommands, guarded by a lock on the list itself.
    /// </summary>
    private static List<Type> registeredCommandTypes;
    private SegmentActionExecutor actionExecutor;
    /// <summary>
    /// Backing store for MaxValue, already clamped by its setter; the getter still caps it by the
    /// segment digit counts.
    /// </summary>
    private decimal maxValue;
    private decimal minValue;
    private NumberOverrideController displayController;
    private EditorAlternateTextManager displayAlternateTextManager;
    /// <summary>
    /// A change makes each field re-render its display text.
    /// </summary>
    private bool fieldsActive;
    /// <summary>
    /// Written only inside FieldSetValueContext.ApplyFieldSetValue: the segment value on success,
    /// or zero when the segments rejected the value.
    /// </summary>
    private decimal committedValue;
    /// <summary>
    /// Suppresses the RecommendedValue coercion in SegmentsActionExecutor_AfterExecuteAction while
    /// ApplyCommittedValue runs.
    /// </summary>
    private bool isSettingCommittedValue;
    /// <summary>
    /// While CommitText runs, the Value setter skips raising pending events and updating lastValue.
    /// </summary>
    private bool isCommittingText;
    /// <summary>
    /// Outer numeric bounds, set by the static constructor to twenty-eight nines of either sign;
    /// the range and limit setters clamp against them.
    /// </summary>
    public static decimal MaxNumericValue;
    public static decimal MinNumericValue;
    private static readonly object ValueChangedEventKey;
    /// <summary>
    /// Set by SpinByDigit and cleared at the end of each after-action hook.
    /// </summary>
    private bool hasPendingValueChange;
    /// <summary>
    /// Value held aside between BeginFieldSetTransaction and EndFieldSetTransaction.
    /// </summary>
    private decimal? savedTransactionValue;
    /// <summary>
    /// Last value seen inside the limits (see UpdateRangeState); the Restore process action writes
    /// it back.
    /// </summary>
    private decimal? cachedRecommendedValue;
    /// <summary>
    /// Built on first use from the limits by ValueRange and updated by the limit setters.
    /// </summary>
    private DecimalRange valueRange;
    /// <summary>
    /// How an out-of-range value is treated, mapped from the first RangeValidator's
    /// ValueProcessAction by ApplyValueProcessAction.
    /// </summary>
    private ChangeSource valueProcessAction;
    private bool adjustValueOnFocus;

    /// <summary>
    /// Handlers live in the shared Events list under ValueChangedEventKey rather than in a delegate
    /// field.
    /// </summary>
    public event EventHandler ValueChanged
    {
        add
        {
            Events.AddHandler(ValueChangedEventKey, value);
        }
        remove
        {
            Events.RemoveHandler(ValueChangedEventKey, value);
        }
    }

    /// <summary>
    /// Before notifying, pushes Value to the control when the two differ in any bit (so 1.0 and
    /// 1.00 count as different) and value sync is not suspended. If the control ends up holding
    /// another value, the editor takes it back, which reenters the Value setter.
    /// </summary>
    protected virtual void RaiseValueChanged(EventArgs e)
    {
        if (!this.AreIdentical(Value, this.numberControl.Value) && !this.numberControl.IsValueSyncSuspended)
        {
            // Kept true for the whole round trip, including the write-back below.
            this.isUpdatingValue = true;
            this.numberControl.SetValueFromEditor(Value);
            // Numeric comparison here: the control's version is adopted only if it now differs
            // numerically or in presence from the editor's value.
            if (!Nullable.Equals(this.numberControl.Value, Value))
                Value = this.numberControl.Value;
            this.isUpdatingValue = false;
        }
        // Visual state is refreshed before handlers run, whether or not a sync happened.
        this.numberControl.UpdateVisualState();
        var handler = (EventHandler)Events[ValueChangedEventKey];
        handler?.Invoke(this, e);
    }

    /// <summary>
    /// Runs before any instance is built, so the instance field initializers below can read
    /// MaxNumericValue and MinNumericValue.
    /// </summary>
    static NumberFieldsEditor()
    {
        // Twenty-eight nines still fits in decimal, whose largest value has twenty-nine digits.
        MaxNumericValue = decimal.Parse(new string('9', 28));
        // decimal.Parse without a provider uses the current culture, so the prefix is taken from
        // that same culture's negative sign.
        MinNumericValue = decimal.Parse(string.Format("{0}{1}", Thread.CurrentThread.CurrentCulture.NumberFormat.NegativeSign, new string('9', 28)));
        ValueChangedEventKey = new object();
        // Initial capacity only; the list grows as types register.
        registeredCommandTypes = new List<Type>(4);
    }

    /// <summary>
    /// Initialized here and set again to the same values in the constructor.
    /// </summary>
    private decimal maxValueLimit = MaxNumericValue;
    private decimal minValueLimit = MinNumericValue;

    /// <summary>
    /// Value bounds and limits start at the full numeric range; lastValue takes the starting
    /// segment value so the first real change is detected.
    /// </summary>
    public NumberFieldsEditor(GcNumber owner) : base(owner)
    {
        this.numberControl = owner;
        // CreateSegmentsActionExecutor later configures and returns this same executor instance.
        this.actionExecutor = new SegmentActionExecutor(new SignedNumericEditor());
        this.minValue = MinNumericValue;
        this.maxValue = MaxNumericValue;
        this.minValueLimit = MinNumericValue;
        this.maxValueLimit = MaxNumericValue;
        // The display controller is created before the alternate text manager because the manager
        // takes it as an argument.
        this.displayController = new NumberOverrideController(this);
        this.displayAlternateTextManager = new EditorAlternateTextManager(this, this.displayController);
        this.lastValue = Value;
    }

    /// <summary>
    /// Toggling re-renders each field's display text and, when the control is active, repositions
    /// the caret on the active field.
    /// </summary>
    public bool FieldsActive
    {
        get
        {
            return this.fieldsActive;
        }
        set
        {
            if (this.fieldsActive != value)
            {
                this.fieldsActive = value;
                if (HasFields)
                {
                    foreach (Field item in Fields)
                    {
                        item.RefreshDisplayText();
                    }
                }
                if (UiScope.IsActive && ActiveField != null)
                {
                    UpdateCaretOnField(ActiveField);
                }
            }
        }
    }

    /// <summary>
    /// Setting writes through the segments first, then re-renders the fields only while field
    /// editing is active.
    /// </summary>
    public decimal CommittedValue
    {
        get
        {
            return this.committedValue;
        }
        set
        {
            this.ApplyCommittedValue(value);
            if (this.FieldsActive && HasFields)
            {
                foreach (Field item in Fields)
                {
                    item.RefreshDisplayText();
                }
            }
        }
    }

    /// <summary>
    /// Does nothing unless a FieldSet exists with exactly the five fields this class indexes: sign
    /// prefix, integer part, separator, fraction part and sign suffix.
    /// </summary>
    private void ApplyCommittedValue(decimal newValue)
    {
        FieldSetValueContext context = new FieldSetValueContext();
        context.Owner = this;
        context.NewValue = newValue;
        if (this.numberControl.FieldSet == null || this.Fields.Count != 5)
        {
            return;
        }
        context.HasChanged = false;
        try
        {
            // The flag and the executor suspension stay on for the callback and are undone in
            // finally even if it throws.
            this.isSettingCommittedValue = true;
            SegmentsActionExecutor.Suspend();
            SegmentsActionExecutor.Execute(new OperationCallback(context.ApplyFieldSetValue), true, false);
        }
        catch
        {
            // A throwing callback is recorded as a change on the context instead of propagating.
            context.HasChanged = true;
        }
        finally
        {
            SegmentsActionExecutor.Resume();
            this.isSettingCommittedValue = false;
        }
    }

    /// <summary>
    /// Derived types can override when CommitText treats the editor as in field editing.
    /// </summary>
    protected virtual bool IsEditingFields
    {
        get
        {
            return this.FieldsActive;
        }
    }

    /// <summary>
    /// Concatenates the five fields in display order; the separator contributes its visible text.
    /// Example: fields '-', '1,234', '.', '50' and an empty suffix give '-1,234.50'.
    /// </summary>
    internal string FormattedText
    {
        get
        {
            NumberSignPrefixField signPrefixField = Fields[0] as NumberSignPrefixField;
            NumberIntegerPartField integerPartField = Fields[1] as NumberIntegerPartField;
            NumberDecimalSeparatorField separatorField = Fields[2] as NumberDecimalSeparatorField;
            NumberDecimalPartField decimalPartField = Fields[3] as NumberDecimalPartField;
            NumberSignSuffixField signSuffixField = Fields[4] as NumberSignSuffixField;
            StringBuilder builder = new StringBuilder();
            builder.Append(signPrefixField.DisplayText);
            builder.Append(integerPartField.DisplayText);
            builder.Append(separatorField.VisibleSeparatorText);
            builder.Append(decimalPartField.DisplayText);
            builder.Append(signSuffixField.DisplayText);
            return builder.ToString();
        }
    }

    /// <summary>
    /// Only acts while IsEditingFields. Commits FormattedText into the segments through
    /// CommitTextCore with modification checking on; when the operation did not fail and
    /// CanExitOnLastChar holds, a key exit with ExitKey.CharInput is raised.
    /// </summary>
    internal void CommitText()
    {
        if (this.IsEditingFields)
        {
            try
            {
                this.isCommittingText = true;
                NeedCheckModified = true;
                OperationContext context = SegmentsActionExecutor.Execute(new OperationCallback(this.CommitTextCore), true, true);
                NeedCheckModified = false;
                // Fail is a flag, so success means only that the Fail bit is clear; other bits may
                // still be set.
                bool succeeded = (context.OperationResult & OperationResult.Fail) != OperationResult.Fail;
                if (succeeded && CanExitOnLastChar)
                {
                    OnKeyExit(new KeyExitEventArgs(ExitKey.CharInput));
                }
            }
            finally
            {
                // Cleared in finally so an exception cannot leave the Value setter suppressing
                // events.
                this.isCommittingText = false;
            }
        }
    }

    /// <summary>
    /// With a value, rebuilds the number from the fields' parsed parts rather than from Value: sign
    /// Negative, integer 12 and fraction 0.5 give -12.5. Without a value, falls back to
    /// CommittedValue.
    /// </summary>
    internal decimal NumericValue
    {
        get
        {
            if (Value.HasValue)
            {
                NumberSignPrefixField signPrefixField = Fields[0] as NumberSignPrefixField;
                SignState sign = signPrefixField.ParsedSign;
                NumberIntegerPartField integerPartField = Fields[1] as NumberIntegerPartField;
                decimal integerPart = integerPartField.ParsedValue;
                NumberDecimalPartField decimalPartField = Fields[3] as NumberDecimalPartField;
                decimal decimalPart = decimalPartField.ParsedDecimalValue;
                if (sign == SignState.Negative)
                {
                    return decimal.Negate(integerPart + decimalPart);
                }
                return integerPart + decimalPart;
            }
            return this.CommittedValue;
        }
    }

    /// <summary>
    /// Coercing FieldSetProperty first lets the control build its FieldSet before FieldsInternal is
    /// read.
    /// </summary>
    internal override FieldCollection Fields
    {
        get
        {
            if (this.numberControl.FieldSet == null)
            {
                this.numberControl.CoerceValue(GcNumber.FieldSetProperty);
            }
            return this.numberControl.FieldSet.FieldsInternal;
        }
    }

    internal override bool HasFields
    {
        get
        {
            return this.numberControl.FieldSet != null && this.numberControl.FieldSet.HasFields;
        }
    }

    /// <summary>
    /// Maps the four delete actions to this editor's operation types before handing back the
    /// executor created in the constructor.
    /// </summary>
    protected override SegmentActionExecutor CreateSegmentsActionExecutor()
    {
        this.actionExecutor.ActionTypes[ActionTypeRegistry.DeleteLeftActionActionName] = typeof(BackspaceOperation);
        this.actionExecutor.ActionTypes[ActionTypeRegistry.DeleteRightActionActionName] = typeof(DeleteForwardOperation);
        this.actionExecutor.ActionTypes[ActionTypeRegistry.DeleteLeftWordActionActionName] = typeof(RemoveToSegmentStartOperation);
        this.actionExecutor.ActionTypes[ActionTypeRegistry.DeleteRightWordActionActionName] = typeof(DeleteToSegmentEndOperation);
        return this.actionExecutor;
    }

    /// <summary>
    /// Double-checked creation under a lock on this instance.
    /// </summary>
    internal override SpinBase Spin
    {
        get
        {
            if (this.spinSettings == null)
            {
                lock (this)
                {
                    if (this.spinSettings == null)
                    {
                        this.spinSettings = new NumberSpinSettings();
                    }
                }
            }
            return this.spinSettings;
        }
    }

    internal NumberSpinSettings NumberSpin
    {
        get
        {
            return Spin as NumberSpinSettings;
        }
    }

    /// <summary>
    /// Reads straight from the segments. Setting drops a value whose sign conflicts with ValueSign
    /// (a positive value when only negatives are allowed becomes null; zero passes either way),
    /// applies the change with the executor suspended, finishes text and control sync, then raises
    /// pending events and updates lastValue unless CommitText is running or nothing changed.
    /// </summary>
    public decimal? Value
    {
        get
        {
            return this.NumberSegments.Value;
        }
        set
        {
            decimal? newValue = value;
            if (value.HasValue && value.Value > 0m && ValueSign == ValueSignControl.Negative)
            {
                newValue = null;
            }
            if (value.HasValue && value.Value < 0m && ValueSign == ValueSignControl.Positive)
            {
                newValue = null;
            }
            OperationContext context = null;
            SegmentsActionExecutor.Suspend();
            try
            {
                context = this.SetValueCore(newValue);
            }
            catch
            {
                this.numberControl.SetValueFromEditor(Value);
            }
            finally
            {
                SegmentsActionExecutor.Resume();
            }
            // Runs even when the context is null, so the control and display fields are resynced
            // after every set.
            this.CompleteSetText(context);
            if (context != null && !this.isCommittingText)
            {
                RaisePendingEvents(context);
                this.lastValue = Value;
            }
        }
    }

    /// <summary>
    /// Digit cap first: IntegerPart.MaxDigits nines, a point, then as many nines as the fraction
    /// may use within SignedNumericEditor.MaxTotalDigits; with three integer and two fraction
    /// digits inside that total the cap is 999.99. A stored maxValue at or below the cap replaces
    /// it. When only negatives are allowed a positive result becomes zero at the fraction's scale,
    /// e.g. 0.00 for a length of two.
    /// </summary>
    public decimal MaxValue
    {
        get
        {
            decimal result;
            string text = new string('9', this.NumberSegments.IntegerPart.MaxDigits) + "." + new string('9', Math.Min(SignedNumericEditor.MaxTotalDigits - this.NumberSegments.IntegerPart.MaxDigits, this.NumberSegments.FractionPart.MaxDigits));
            if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out result))
            {
                // All-ones bits with scale zero are decimal.MaxValue, used when the cap text
                // cannot be parsed.
                result = new decimal(-1, -1, -1, false, 0);
            }
            if (this.maxValue <= result)
            {
                result = this.maxValue;
            }
            if (ValueSign == ValueSignControl.Negative)
            {
                if (!(result > 0m))
                {
                    return result;
                }
                return new decimal(0, 0, 0, false, (byte)this.NumberSegments.FractionPart.Length);
            }
            return result;
        }
        // A value below the digit cap and not below MinValue is kept; one below MinValue becomes
        // MinValue; anything else leaves the cap. Example with cap 999.99 and MinValue 0: 500
        // stays, -5 becomes 0, 5000 becomes 999.99. The result is then held within
        // MaxNumericValue.
        set
        {
            decimal result;
            string text = new string('9', this.NumberSegments.IntegerPart.MaxDigits) + "." + new string('9', Math.Min(SignedNumericEditor.MaxTotalDigits - this.NumberSegments.IntegerPart.MaxDigits, this.NumberSegments.FractionPart.MaxDigits));
            if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out result))
            {
                result = new decimal(-1, -1, -1, false, 0);
            }
            if (value < result && value >= MinValue)
            {
                result = value;
            }
            else if (value < MinValue)
            {
                result = MinValue;
            }
            if (result > MaxNumericValue)
            {
                result = MaxNumericValue;
            }
            this.maxValue = result;
        }
    }

    /// <summary>
    /// Mirror of MaxValue: a negative digit cap such as -999.99, replaced by a stored minValue at
    /// or above it. When only positives are allowed, a negative result becomes zero at the
    /// fraction's scale.
    /// </summary>
    public decimal MinValue
    {
        get
        {
            decimal result;
            string text = "-" + new string('9', this.NumberSegments.IntegerPart.MaxDigits) + "." + new string('9', Math.Min(SignedNumericEditor.MaxTotalDigits - this.NumberSegments.IntegerPart.MaxDigits, this.NumberSegments.FractionPart.MaxDigits));
            if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out result))
            {
                // decimal.MinValue is the fallback when the cap text cannot be parsed.
                result = new decimal(-1, -1, -1, true, 0);
            }
            if (this.minValue >= result)
            {
                result = this.minValue;
            }
            if (ValueSign == ValueSignControl.Positive)
            {
                if (!(result < 0m))
                {
                    return result;
                }
                return new decimal(0, 0, 0, false, (byte)this.NumberSegments.FractionPart.Length);
            }
            return result;
        }
        // Kept when above the negative cap and not above MaxValue; above MaxValue becomes
        // MaxValue; otherwise the cap stays. The result is then held within MinNumericValue.
        set
        {
            decimal result;
            string text = "-" + new string('9', this.NumberSegments.IntegerPart.MaxDigits) + "." + new string('9', Math.Min(SignedNumericEditor.MaxTotalDigits - this.NumberSegments.IntegerPart.MaxDigits, this.NumberSegments.FractionPart.MaxDigits));
            if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out result))
            {
                result = new decimal(-1, -1, -1, true, 0);
            }
            if (value > result && value <= MaxValue)
            {
                result = value;
            }
            else if (value > MaxValue)
            {
                result = MaxValue;
            }
            if (result < MinNumericValue)
            {
                result = MinNumericValue;
            }
            this.minValue = result;
        }
    }

    /// <summary>
    /// Truncation goes toward zero: -3.7 gives -3; null when empty.
    /// </summary>
    public decimal? IntegerValue
    {
        get
        {
            decimal? value = Value;
            if (value.HasValue)
            {
                return decimal.Truncate(value.Value);
            }
            return default(decimal?);
        }
    }

    /// <summary>
    /// Keeps the sign of the value: -3.7 gives -0.7; null when empty.
    /// </summary>
    public decimal? FractionalValue
    {
        get
        {
            decimal? value = this.Value;
            if (value.HasValue)
            {
                return value.Value - decimal.Truncate(value.Value);
            }
            return default(decimal?);
        }
    }

    /// <summary>
    /// Only a different sign does anything. The sign is applied through ValueSignContext inside the
    /// executor, which also revalidates; CommittedValue is then zeroed if it now has the forbidden
    /// sign, and otherwise brought in line with the control's RecommendedValue.
    /// </summary>
    public ValueSignControl ValueSign
    {
        get
        {
            return this.NumberSegments.ValueSign;
        }
        set
        {
            ValueSignContext context = new ValueSignContext();
            context.Owner = this;
            context.NewSign = value;
            if (context.NewSign != this.ValueSign)
            {
                this.SegmentsActionExecutor.Execute(new OperationCallback(context.ApplyValueSign), false, true, false);
                if ((this.CommittedValue > 0m && this.ValueSign == ValueSignControl.Negative) || (this.CommittedValue < 0m && this.ValueSign == ValueSignControl.Positive))
                {
                    this.CommittedValue = 0m;
                    return;
                }
                if (this.CommittedValue != this.numberControl.RecommendedValue)
                {
                    this.CommittedValue = this.numberControl.RecommendedValue;
                }
            }
        }
    }

    public SignState SignState
    {
        get
        {
            return this.NumberSegments.CurrentSign;
        }
    }

    internal SignedNumericEditor NumberSegments
    {
        get
        {
            return this.Segments as SignedNumericEditor;
        }
    }

    internal bool IsUpdatingValue
    {
        get
        {
            return this.isUpdatingValue;
        }
    }

    public override EditorAlternateTextManager DisplayAlternateTextManager
    {
        get
        {
            return this.displayAlternateTextManager;
        }
    }

    public override AlternateTextHolder DisplayController
    {
        get
        {
            return this.displayController;
        }
    }

    internal bool HasPendingValueChange
    {
        get
        {
            return this.hasPendingValueChange;
        }
        set
        {
            this.hasPendingValueChange = value;
        }
    }

    private bool IsSettingCommittedValue
    {
        get
        {
            return this.isSettingCommittedValue;
        }
        set
        {
            this.isSettingCommittedValue = value;
        }
    }

    /// <summary>
    /// Stored on the segments as IsClearable.
    /// </summary>
    public bool IsEmptyAllowed
    {
        get
        {
            return this.NumberSegments.IsClearable;
        }
        set
        {
            this.NumberSegments.IsClearable = value;
        }
    }

    /// <summary>
    /// Smaller of the segments' own maximum and the control's MaxValue rounded down to the fraction
    /// digits; a control maximum of 10.005 with two fraction digits gives 10.
    /// </summary>
    internal decimal MaxAllowedValue
    {
        get
        {
            return Math.Min(this.NumberSegments.MaxValue, AdjustToDigits(this.numberControl.MaxValue, this.NumberSegments.FractionPart.MaxDigits, false));
        }
    }

    /// <summary>
    /// Larger of the segments' minimum and the control's MinValue rounded up to the fraction
    /// digits; -10.005 with two digits gives -10.
    /// </summary>
    internal decimal MinAllowedValue
    {
        get
        {
            return Math.Max(this.NumberSegments.MinValue, AdjustToDigits(this.numberControl.MinValue, this.NumberSegments.FractionPart.MaxDigits, true));
        }
    }

    /// <summary>
    /// Rounds value to digits fraction places, up toward positive infinity when roundUp is true,
    /// otherwise down. With positive digits the integer part is split off first so only the
    /// fraction is scaled: 12.345 with two digits gives 12.35 up and 12.34 down, and -12.345 gives
    /// -12.34 up. Zero digits rounds the whole value; negative digits round to tens, hundreds and
    /// so on, so 1234 with -2 rounded down gives 1200.
    /// </summary>
    public static decimal AdjustToDigits(decimal value, int digits, bool roundUp)
    {
        decimal integerPart = default(decimal);
        if (digits > 0)
        {
            integerPart = decimal.Truncate(value);
            value -= integerPart;
        }
        int shift = digits;
        while (shift != 0)
        {
            if (shift > 0)
            {
                value *= 10m;
                shift--;
                continue;
            }
            if (shift < 0)
            {
                value /= 10m;
                shift++;
            }
        }
        // Only a value with a fraction left after scaling is rounded, so a value already at that
        // precision comes back unchanged.
        decimal truncated = decimal.Truncate(value);
        if (value - truncated != 0m)
        {
            if (roundUp)
            {
                value = decimal.Ceiling(value);
            }
            else
            {
                value = decimal.Floor(value);
            }
        }
        while (digits != 0)
        {
            if (digits > 0)
            {
                value /= 10m;
                digits--;
            }
            else if (digits < 0)
            {
                value *= 10m;
                digits++;
            }
        }
        // Added back only when it was split off; when digits is not positive it stays zero.
        if (integerPart != 0m)
        {
            value += integerPart;
        }
        return value;
    }

    /// <summary>
    /// Digits mode needs only a spinnable field at the caret; Field mode also needs a non-empty
    /// range and room toward the bound; Value mode checks the range against SpinIncrement.
    /// </summary>
    internal override bool CanSpin(bool increasing)
    {
        bool result = false;
        ISpinTarget spinField = this.GetSpinableField();
        switch (this.spinSettings.SpinMode)
        {
            case NumberSpinMode.Digits:
                result = this.CanSpinByDigits(spinField, increasing);
                break;
            case NumberSpinMode.Field:
                if (spinField != null)
                {
                    result = this.CanSpinByField(spinField, spinField is NumberIntegerPartField
                    ? (spinField as NumberIntegerPartField).SpinIncrement
                    : (spinField as NumberDecimalPartField).SpinIncrement, increasing);
                }
                break;
            case NumberSpinMode.Value:
                result = this.CanSpinByValue(NumberSpin.SpinIncrement, increasing);
                break;
        }
        return result;
    }

    /// <summary>
    /// False when the allowed range is empty, or when wrap is off and the value already sits on the
    /// bound the increment moves toward. A zero increment meets neither bound test, so it passes
    /// whenever the range exists.
    /// </summary>
    private bool CanSpinByValue(decimal increment, bool increasing)
    {
        increment = (increasing ? increment : (0m - increment));
        decimal min;
        decimal max;
        bool hasRange = this.TryGetSpinRange(out min, out max);
        bool result = true;
        if (hasRange)
        {
            if (!Spin.Wrap && Value.HasValue)
            {
                if ((increment > 0m && Value == max) || (increment < 0m && Value == min))
                {
                    result = false;
                }
            }
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Same range and bound test as CanSpinByValue, plus the field must allow at least one digit.
    /// </summary>
    internal bool CanSpinByField(ISpinTarget field, decimal increment, bool increasing)
    {
        if (field != null)
        {
            decimal min;
            decimal max;
            if (!this.TryGetSpinRange(out min, out max))
            {
                return false;
            }
            increment = (increasing ? increment : (0m - increment));
            if (!Spin.Wrap && Value.HasValue)
            {
                if ((increment > 0m && Value == max) || (increment < 0m && Value == min))
                {
                    return false;
                }
            }
            return this.HasSpinnableDigits(field);
        }
        return false;
    }

    internal bool CanSpinByDigits(ISpinTarget field, bool increasing)
    {
        if (field != null)
        {
            return this.HasSpinnableDigits(field);
        }
        return false;
    }

    /// <summary>
    /// Only integer and fraction fields qualify, and only with a positive MaxDigits.
    /// </summary>
    private bool HasSpinnableDigits(ISpinTarget field)
    {
        if (field != null)
        {
            bool result = false;
            if (field is NumberIntegerPartField)
            {
                result = (field as NumberIntegerPartField).MaxDigits > 0;
            }
            else if (field is NumberDecimalPartField)
            {
                result = (field as NumberDecimalPartField).MaxDigits > 0;
            }
            return result;
        }
        return false;
    }

    /// <summary>
    /// The range is empty when the rounded minimum exceeds the rounded maximum; control bounds
    /// 0.001 to 0.009 with two fraction digits round to 0.01 and 0, so spinning is refused.
    /// </summary>
    private bool TryGetSpinRange(out decimal min, out decimal max)
    {
        max = this.MaxAllowedValue;
        min = this.MinAllowedValue;
        return min <= max;
    }

    /// <summary>
    /// Adds nothing to the base behavior.
    /// </summary>
    protected override void SegmentsActionExecutor_BeforeExecuteAction(object sender, OperationEventArgs e)
    {
        base.SegmentsActionExecutor_BeforeExecuteAction(sender, e);
    }

    /// <summary>
    /// Post-processing for each executed action, in this order: on a successful action that changed
    /// text, select the display editor, switch alternate mode when the control is inactive (exit
    /// when empty, enter otherwise) and update field text; refresh visual state; run the base hook
    /// only when a FieldSet exists; raise ValueChanged when the value differs from lastValue and
    /// the executor is idle; clear the pending spin flag; finally recoerce RecommendedValue.
    /// </summary>
    protected override void SegmentsActionExecutor_AfterExecuteAction(object sender, OperationEventArgs e)
    {
        if (!e.OperationContext.Canceled && (e.OperationContext.OperationResult & OperationResult.Fail) != OperationResult.Fail)
        {
            if (e.OperationContext.NotifyTextChanging || e.OperationContext.OriginalText != this.NumberSegments.Text)
            {
                if (DisplayAlternateTextManager != null)
                {
                    DisplayAlternateTextManager.SelectActiveEditor();
                    if (!this.numberControl.IsActive)
                    {
                        if (DisplayController.IsEmpty)
                        {
                            DisplayController.ExitAlternateMode();
                        }
                        else
                        {
                            DisplayController.EnterAlternateMode();
                        }
                    }
                }
                UpdateFieldText();
            }
        }
        this.numberControl.UpdateVisualState();
        if (UiScope != null && (UiScope as GcNumber).FieldSet != null)
        {
            base.SegmentsActionExecutor_AfterExecuteAction(sender, e);
        }
        if (e.OperationContext.NotifyTextChanging || e.OperationContext.OriginalText != this.NumberSegments.Text)
        {
            decimal? value = Value;
            if (!Nullable.Equals(this.lastValue, value) && SegmentsActionExecutor.IsIdle)
            {
                this.lastValue = value;
                this.RaiseValueChanged(EventArgs.Empty);
            }
        }
        if (this.HasPendingValueChange)
        {
            this.HasPendingValueChange = false;
        }
        if (!this.IsSettingCommittedValue)
        {
            // Skipped during ApplyCommittedValue so writing the committed value does not recoerce
            // the recommended value mid-update.
            UiScope.CoerceValue(GcNumber.RecommendedValueProperty);
        }
    }

    /// <summary>
    /// Input status is updated only for successful, text-changing, uncanceled actions and only once
    /// the control has a FieldSet.
    /// </summary>
    protected override void SegmentsActionExecutor_ActionExecuted(object sender, OperationEventArgs e)
    {
        if (e.OperationContext.NotifyTextChanging && !e.OperationContext.Canceled && (e.OperationContext.OperationResult & OperationResult.Fail) != OperationResult.Fail && UiScope != null && (UiScope as GcNumber).FieldSet != null)
        {
            UpdateInputStatus();
        }
    }

    /// <summary>
    /// hasFluctuated is measured against lastValue before the sync below overwrites it. It ignores
    /// scale while the sync test uses AreIdentical, so a change from 1.0 to 1.00 is synced to the
    /// control but does not raise ValueChanged here.
    /// </summary>
    protected override void SegmentsActionExecutor_TextChanged(object sender, EventArgs e)
    {
        bool hasFluctuated = false;
        decimal? num = null;
        if (this.numberControl != null)
        {
            num = this.lastValue;
            decimal? value = this.Value;
            if (!((num ?? 0m) == (value ?? 0m) && num.HasValue == value.HasValue))
            {
                hasFluctuated = true;
            }
        }
        // Same round trip as in RaiseValueChanged: push to the control, then adopt the control's
        // value if it differs.
        if (!this.AreIdentical(Value, this.lastValue) && !this.numberControl.IsValueSyncSuspended)
        {
            this.lastValue = Value;
            this.isUpdatingValue = true;
            this.numberControl.SetValueFromEditor(Value);
            num = this.numberControl.Value;
            decimal? value = this.Value;
            if (!((num ?? 0m) == (value ?? 0m) && num.HasValue == value.HasValue))
            {
                Value = this.numberControl.Value;
            }
            this.isUpdatingValue = false;
        }
        base.SegmentsActionExecutor_TextChanged(sender, e);
        // Sign prefix and suffix fields are redrawn after the base hook has run.
        this.numberControl.FieldSet.SignPrefix.RefreshDisplayText();
        this.numberControl.FieldSet.SignSuffix.RefreshDisplayText();
        if (this.numberControl.DisplayFields != null)
        {
            foreach (DisplayField item in this.numberControl.DisplayFields)
            {
                item.UpdateText();
            }
        }
        // ValueChanged here waits for an idle executor.
        if (hasFluctuated && SegmentsActionExecutor.IsIdle)
        {
            this.RaiseValueChanged(EventArgs.Empty);
        }
        this.numberControl.UpdateVisualState();
    }

    protected internal override void OnAfterEditing()
    {
        base.OnAfterEditing();
    }

    /// <summary>
    /// Maps the boolean property value onto highlighting the whole text or nothing.
    /// </summary>
    internal override void OnHighlightTextChanged(DependencyPropertyChangedEventArgs e)
    {
        if ((bool)e.NewValue)
        {
            HighlightText = HighlightText.All;
        }
        else
        {
            HighlightText = HighlightText.None;
        }
    }

    /// <summary>
    /// Goes to this class's OnTextChanged, which also runs UpdateRangeState(false).
    /// </summary>
    internal override void RaiseTextChangedEvents(EventArgs e)
    {
        this.OnTextChanged(e);
    }

    /// <summary>
    /// Spins by an explicit amount inside the executor when segments exist; OnSpinUp is raised
    /// either way.
    /// </summary>
    public void ExecuteSpinUp(decimal amount)
    {
        SpinUpContext context = new SpinUpContext();
        context.Owner = this;
        context.Amount = amount;
        if (this.NumberSegments.SegmentList.Count > 0)
        {
            SegmentsActionExecutor.Execute(new OperationCallback(context.ApplySpinUp), false, true, true);
        }
        this.OnSpinUp(EventArgs.Empty);
    }

    /// <summary>
    /// Spin-down counterpart of ExecuteSpinUp using the CaretAwareSegment context; OnSpinDown is
    /// raised even with no segments.
    /// </summary>
    public void ExecuteSpinDown(decimal amount)
    {
        CaretAwareSegment context = new CaretAwareSegment();
        context.Owner = this;
        context.Amount = amount;
        if (this.NumberSegments.SegmentList.Count > 0)
        {
            SegmentsActionExecutor.Execute(new OperationCallback(context.ApplySpinDown), false, true, true);
        }
        this.OnSpinDown(EventArgs.Empty);
    }

    /// <summary>
    /// Modes other than Value and Digits fall through to field spinning.
    /// </summary>
    protected override void ProcessSpin(bool increasing)
    {
        NumberSpinSettings numberSpin = Spin as NumberSpinSettings;
        if (numberSpin.SpinMode == NumberSpinMode.Value)
        {
            this.SpinByValue(numberSpin.SpinIncrement, increasing);
        }
        else if (numberSpin.SpinMode == NumberSpinMode.Digits)
        {
            this.SpinByDigit(increasing);
        }
        else
        {
            this.ProcessSpinByField(increasing);
        }
    }

    /// <summary>
    /// A zero amount or no segments does nothing; otherwise the signed amount goes to
    /// SetValueBySpin with the spin wrap setting.
    /// </summary>
    protected void SpinByValue(decimal amount, bool increasing)
    {
        if (this.NumberSegments.SegmentList.Count <= 0 || amount == 0m)
        {
            return;
        }
        this.SetValueBySpin(increasing ? amount : (-amount), Spin.Wrap);
    }

    /// <summary>
    /// Changes the single digit at the caret in the integer or fraction field and turns that into a
    /// value delta. A negative SpinIncrement is made positive and flips the direction; zero
    /// disables spinning. After the delta the value is rounded to the fraction digits, the caret is
    /// kept in place and HasPendingValueChange is set.
    /// </summary>
    protected void SpinByDigit(bool increasing)
    {
        if (this.NumberSegments.SegmentList.Count <= 0)
        {
            return;
        }
        // The caret's segment index must name an existing field; sign or separator fields end the
        // spin below.
        int segmentIndex = CaretPosition.SegmentIndex;
        if (segmentIndex < 0 || !HasFields || segmentIndex >= Fields.Count)
        {
            return;
        }
        NumberIntegerPartField numberIntegerPartField = null;
        NumberDecimalPartField numberDecimalPartField = null;
        int step = 0;
        numberIntegerPartField = Fields[segmentIndex] as NumberIntegerPartField;
        if (numberIntegerPartField != null)
        {
            if (numberIntegerPartField.SpinIncrement == 0)
            {
                return;
            }
            if (numberIntegerPartField.SpinIncrement < 0)
            {
                step = -numberIntegerPartField.SpinIncrement;
                increasing = !increasing;
            }
            else
            {
                step = numberIntegerPartField.SpinIncrement;
            }
        }
        else
        {
            numberDecimalPartField = Fields[segmentIndex] as NumberDecimalPartField;
            if (numberDecimalPartField != null)
            {
                if (numberDecimalPartField.SpinIncrement == 0)
                {
                    return;
                }
                if (numberDecimalPartField.SpinIncrement < 0)
                {
                    step = -numberDecimalPartField.SpinIncrement;
                    increasing = !increasing;
                }
                else
                {
                    step = numberDecimalPartField.SpinIncrement;
                }
            }
            else
            {
                return;
            }
        }
        decimal delta = 0m;
        if (numberIntegerPartField != null)
        {
            // SelectionEnd indexes the character at the caret, group separators included; a caret
            // past the last character does nothing.
            string text = numberIntegerPartField.Segment.Text;
            int position = numberIntegerPartField.Segment.SelectionEnd;
            if (position >= text.Length || position < 0)
            {
                return;
            }
            int digit = 0;
            // A non-digit at the caret, such as a group separator, ends the spin.
            if (!int.TryParse(text.Substring(position, 1), out digit))
            {
                return;
            }
            int newDigit = this.SpinDigit(digit, step, increasing, Spin.Wrap);
            // When the leading digit would become 0 and the field has more digits than MinDigits,
            // it is replaced so it stays non-zero: with wrap on an increase becomes 1 and a
            // decrease 9, with wrap off a decrease becomes 1.
            if (newDigit == 0 && position == 0 && text.Replace(numberIntegerPartField.GroupSeparator.ToString(), "").Length > numberIntegerPartField.MinDigits)
            {
                if (increasing)
                {
                    if ((Spin.Wrap && step > 0) || (!Spin.Wrap && step < 0))
                    {
                        newDigit = 1;
                    }
                    else
                    {
                        newDigit = 9;
                    }
                }
                else if ((Spin.Wrap && step > 0) || (!Spin.Wrap && step < 0))
                {
                    newDigit = 9;
                }
                else
                {
                    newDigit = 1;
                }
            }
            // The place value counts digits from the caret to the end with separators removed.
            // Example: text '1,234' with the caret at index 2 leaves '234', three digits, so the
            // place is 10^2 and raising 2 to 3 adds 100.
            position = text.Substring(position).Replace(numberIntegerPartField.GroupSeparator.ToString(), "")
                .Length;
            if (position > 0)
            {
                position--;
            }
            delta = (decimal)(newDigit - digit) * (decimal)Math.Pow(10.0, (double)position);
        }
        else if (numberDecimalPartField != null)
        {
            // Fraction places count from the left: caret index 1 in '05' is the hundredths digit,
            // so changing 5 to 6 adds 10^-2, that is 0.01.
            string text2 = numberDecimalPartField.Segment.Text;
            int selectionEnd = numberDecimalPartField.Segment.SelectionEnd;
            if (selectionEnd < 0 || selectionEnd >= text2.Length)
            {
                return;
            }
            int digit2 = 0;
            if (!int.TryParse(text2.Substring(selectionEnd, 1), out digit2))
            {
                return;
            }
            int newDigit2 = this.SpinDigit(digit2, step, increasing, Spin.Wrap);
            selectionEnd++;
            delta = (decimal)(newDigit2 - digit2) * (decimal)Math.Pow(10.0, (double)(-selectionEnd));
        }
        // Digits are shown without sign, so on a negative value the delta is inverted; raising the
        // last digit of -12 gives -13.
        if (this.SignState == SignState.Negative)
        {
            delta *= -1m;
        }
        decimal newValue = (Value.HasValue ? Value.Value : 0m) + delta;
        // Rounds the sum to the fraction digits the segments can show.
        newValue = Math.Round(newValue, this.NumberSegments.FractionPart.MaxDigits, MidpointRounding.AwayFromZero);
        CharPosition selectionEnd2 = this.NumberSegments.SelectionEnd;
        // The caret is saved and restored around SetValue so the next spin hits the same digit.
        this.NumberSegments.SetValue(newValue, true);
        this.NumberSegments.SetSelection(selectionEnd2, selectionEnd2);
        this.HasPendingValueChange = true;
    }

    /// <summary>
    /// Moves one digit by step and clamps to 0..9 instead of carrying: 7 up by 5 gives 9, 3 down by
    /// 5 gives 0. Only a digit already at the edge wraps, and only with wrap on: 9 up gives 0, 0
    /// down gives 9, while 8 up by 5 still gives 9. A zero step matches neither branch and returns
    /// 0.
    /// </summary>
    private int SpinDigit(int digit, int step, bool increasing, bool wrap)
    {
        int result = 0;
        int sum;
        if (increasing && step > 0 || !increasing && step < 0)
        {
            step = ((step <= 0) ? (-step) : step);
            sum = step + digit;
            if (sum > 9)
            {
                if (digit == 9 && wrap)
                {
                    result = 0;
                }
                else
                {
                    result = 9;
                }
            }
            else
            {
                result = sum;
            }
        }
        else if (!increasing && step > 0 || increasing && step < 0)
        {
            step = ((step <= 0) ? (-step) : step);
            sum = digit - step;
            if (sum < 0)
            {
                if (digit == 0 && wrap)
                {
                    result = 9;
                }
                else
                {
                    result = 0;
                }
            }
            else
            {
                result = sum;
            }
        }
        return result;
    }

    /// <summary>
    /// Adds amount within MinAllowedValue..MaxAllowedValue. At the bound being approached it stops,
    /// or with wrap jumps to the opposite bound; a value outside the range snaps to min when rising
    /// and max when falling; an overshooting sum clamps to the bound. Example with 0..10: 8 plus 5
    /// gives 10, then 10 plus 5 gives 0 with wrap and no change without.
    /// </summary>
    internal void SetValueBySpin(decimal amount, bool wrap)
    {
        if (amount == 0m)
        {
            return;
        }
        decimal? newValue = 0m;
        decimal? current = Value;
        decimal max = this.MaxAllowedValue;
        decimal min = this.MinAllowedValue;
        // An empty range clears the value instead of spinning.
        if (max < min)
        {
            newValue = default(decimal?);
        }
        else
        {
            if (current.HasValue)
            {
                newValue = current.Value;
                if (amount > 0m)
                {
                    if (newValue == max)
                    {
                        if (!wrap)
                        {
                            return;
                        }
                        newValue = min;
                    }
                    else if (newValue > max || newValue < min)
                    {
                        newValue = min;
                    }
                    else
                    {
                        try
                        {
                            newValue = newValue + amount;
                            if (newValue > max || newValue < min)
                            {
                                if (current.Value >= min && current.Value <= max)
                                {
                                    newValue = max;
                                }
                                else
                                {
                                    newValue = min;
                                }
                            }
                        }
                        catch (OverflowException)
                        {
                            // Decimal overflow also clamps to the bound in the spin direction.
                            newValue = max;
                        }
                    }
                }
                else
                {
                    if (newValue == min)
                    {
                        if (!wrap)
                        {
                            return;
                        }
                        newValue = max;
                    }
                    else if (newValue > max || newValue < min)
                    {
                        newValue = max;
                    }
                    else
                    {
                        try
                        {
                            newValue = newValue + amount;
                            if (newValue < min || newValue > max)
                            {
                                if (current.Value >= min && current.Value <= max)
                                {
                                    newValue = min;
                                }
                                else
                                {
                                    newValue = max;
                                }
                            }
                        }
                        catch (OverflowException)
                        {
                            newValue = min;
                        }
                    }
                }
            }
            else
            {
                // An empty value starts at min for a positive amount and at max for a negative
                // one.
                newValue = ((amount >= 0m) ? min : max);
            }
            // Rounded to the displayable fraction digits; the early returns above leave the
            // segments untouched.
            newValue = Math.Round(newValue.Value, this.NumberSegments.FractionPart.MaxDigits, MidpointRounding.AwayFromZero);
        }
        CharPosition selectionEnd = this.NumberSegments.SelectionEnd;
        this.NumberSegments.SetValue(newValue, true);
        this.NumberSegments.SetSelection(selectionEnd, selectionEnd);
    }

    /// <summary>
    /// If the control's value lies outside MinValue..MaxValue, the segments are reverted to the
    /// executor's base snapshot and input status is updated; the snapshot is cleared either way.
    /// </summary>
    internal void SyncRangeStatus()
    {
        GcNumber number = UiScope as GcNumber;
        if (number.Value.HasValue)
        {
            if (number.Value.Value < MinValue || number.Value.Value > MaxValue)
            {
                SegmentsActionExecutor.RevertToBase();
                UpdateInputStatus();
            }
        }
        SegmentsActionExecutor.ClearBaseSnapshot();
    }

    /// <summary>
    /// Runs ClearValueCore, which sets zero rather than an empty value.
    /// </summary>
    public void ClearValue()
    {
        SegmentsActionExecutor.Execute(new OperationCallback(this.ClearValueCore), false, true);
    }

    /// <summary>
    /// Inserts '000' at the caret through the executor; 12 with the caret at the end becomes 12000.
    /// </summary>
    public void InsertThreeZeros()
    {
        SegmentsActionExecutor.Execute(new OperationCallback(this.InsertThreeZerosCore), true, true);
    }

    /// <summary>
    /// Toggles by feeding a sign key through ProcessCharKey: '-' for a positive value, '+' for a
    /// negative one, and '-' for an unsigned empty value; an unsigned value that exists is left
    /// alone.
    /// </summary>
    public void ToggleSign()
    {
        int selectionStart = SelectionStart;
        int selectionLength = SelectionLength;
        CharPosition segmentsSelectionStart = this.NumberSegments.SelectionStart;
        CharPosition segmentsSelectionEnd = this.NumberSegments.SelectionEnd;
        switch (this.NumberSegments.CurrentSign)
        {
            case SignState.None:
                if (!Value.HasValue)
                {
                    ProcessCharKey('-');
                }
                break;
            case SignState.Positive:
                ProcessCharKey('-');
                break;
            case SignState.Negative:
                ProcessCharKey('+');
                break;
        }
        // If the overall selection moved while the segment selection stayed where it was,
        // SelectionChanged is raised here.
        if (selectionStart != SelectionStart || selectionLength != SelectionLength)
        {
            if (segmentsSelectionStart == this.NumberSegments.SelectionStart && segmentsSelectionEnd == this.NumberSegments.SelectionEnd)
            {
                OnSelectionChanged(new EventArgs());
            }
        }
    }

    /// <summary>
    /// Registers the class handlers for the command.
    /// </summary>
    /// <param name="type"> class</param>
    /// <param name="registerBindings"> Set class binding or not.</param>
    [System.Security.SecuritySafeCritical]
    [System.Security.SecurityCritical]
    public static void RegisterCommands(Type type, bool registerBindings)
    {
        // Only the duplicate and hierarchy check runs under the lock; handler registration happens
        // after it is released.
        lock (registeredCommandTypes)
        {
            for (int i = 0; i < registeredCommandTypes.Count; i++)
            {
                // The same type or a subclass of a registered type returns without registering
                // anything.
                if (registeredCommandTypes[i].IsAssignableFrom(type))
                {
                    return;
                }
                // Registering a base of an already registered type is refused with an
                // InvalidOperationException.
                if (type.IsAssignableFrom(registeredCommandTypes[i]))
                {
                    throw new InvalidOperationException(SR.GetString("CanNotRegisterCommandHandler", new object[] { registeredCommandTypes[i].Name, type.Name }));
                }
            }
            registeredCommandTypes.Add(type);
        }
        // Drop-down toggling is always registered, with Alt+Up, Alt+Down and F4 gestures.
        CommandHelper.RegisterCommandHandler(type, GcNumber.SwitchDropDownCommand, new ExecutedRoutedEventHandler(OnToggleDropDownExecuted), new CanExecuteRoutedEventHandler(OnToggleDropDownCanExecute), new InputGesture[] { new KeyGesture(Key.Up, ModifierKeys.Alt), new KeyGesture(Key.Down, ModifierKeys.Alt), new KeyGesture(Key.F4, ModifierKeys.None) });
        // The remaining commands are registered only when registerBindings is true; SetZero takes
        // its gesture from resources, ApplyRecommendedValue uses Ctrl+Enter, and SwitchSign gets
        // no gesture.
        if (registerBindings)
        {
            CommandManager.RegisterClassCommandBinding(type, new CommandBinding(GcNumber.ThreeZeroCommand, new ExecutedRoutedEventHandler(OnInsertThreeZerosExecuted), new CanExecuteRoutedEventHandler(OnInsertThreeZerosCanExecute)));
            CommandManager.RegisterClassCommandBinding(type, new CommandBinding(FieldsEditingCommands.Clear, new ExecutedRoutedEventHandler(FieldsEditor.OnClearCommandExecuted), new CanExecuteRoutedEventHandler(FieldsEditor.OnClearCommandCanExecute)));
            InputGesture[] setZeroGestures = new KeyGesture[] { CommandHelper.ParseKeyGesture(SR.GetString("GcNumber.SetZero"), SR.GetString("GcNumber.SetZeroDisplayString")) };
            CommandHelper.RegisterCommandHandler(type, GcNumber.SetZeroCommand, new ExecutedRoutedEventHandler(OnClearValueExecuted), new CanExecuteRoutedEventHandler(OnClearValueCanExecute), setZeroGestures);
            CommandHelper.RegisterCommandHandler(type, GcNumber.SwitchSignCommand, new ExecutedRoutedEventHandler(OnToggleSignExecuted), new CanExecuteRoutedEventHandler(OnToggleSignCanExecute), Array.Empty<InputGesture>());
            CommandHelper.RegisterCommandHandler(type, GcNumber.ApplyRecommendedValueCommand, new ExecutedRoutedEventHandler(OnApplyRecommendedValueExecuted), new CanExecuteRoutedEventHandler(OnApplyRecommendedValueCanExecute), new InputGesture[] { CommandHelper.CreateKeyGesture(Key.Enter, ModifierKeys.Control) });
        }
    }

    /// <summary>
    /// Runs only for an editable, enabled editor when the command came from inside its scope and no
    /// IME composition is under way.
    /// </summary>
    internal static void OnClearValueExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        NumberFieldsEditor editor = FieldsEditor.GetFieldsEditor(sender as FrameworkElement) as NumberFieldsEditor;
        if (editor != null && !editor.ReadOnly && editor.Enabled && editor.IsSourceInScope(e.Source) && !editor.IsInIMEProcessing)
        {
            new ClearValueAction(editor).Run();
            e.Handled = true;
        }
    }

    /// <summary>
    /// CanExecute is set only for an editable, enabled editor; otherwise the event is left
    /// unhandled.
    /// </summary>
    internal static void OnClearValueCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        NumberFieldsEditor editor = FieldsEditor.GetFieldsEditor(sender as FrameworkElement) as NumberFieldsEditor;
        if (editor != null && !editor.ReadOnly && editor.Enabled)
        {
            e.CanExecute = true;
            e.Handled = true;
        }
    }

    /// <summary>
    /// Same gate as OnClearValueExecuted, then inserts three zeros.
    /// </summary>
    internal static void OnInsertThreeZerosExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        NumberFieldsEditor editor = FieldsEditor.GetFieldsEditor(sender as FrameworkElement) as NumberFieldsEditor;
        if (editor != null && !editor.ReadOnly && editor.Enabled && editor.IsSourceInScope(e.Source) && !editor.IsInIMEProcessing)
        {
            new InsertThreeZerosAction(editor).Run();
            e.Handled = true;
        }
    }

    internal static void OnInsertThreeZerosCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        NumberFieldsEditor editor = FieldsEditor.GetFieldsEditor(sender as FrameworkElement) as NumberFieldsEditor;
        if (editor != null && !editor.ReadOnly && editor.Enabled)
        {
            e.CanExecute = true;
            e.Handled = true;
        }
    }

    /// <summary>
    /// Checks only ReadOnly and source scope before toggling the sign.
    /// </summary>
    internal static void OnToggleSignExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        NumberFieldsEditor editor = FieldsEditor.GetFieldsEditor(sender as FrameworkElement) as NumberFieldsEditor;
        if (editor != null && !editor.ReadOnly && editor.IsSourceInScope(e.Source))
        {
            new ToggleSignAction(editor).Run();
            e.Handled = true;
        }
    }

    internal static void OnToggleSignCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        NumberFieldsEditor editor = FieldsEditor.GetFieldsEditor(sender as FrameworkElement) as NumberFieldsEditor;
        if (editor != null && !editor.ReadOnly && editor.Enabled)
        {
            e.CanExecute = true;
            e.Handled = true;
        }
    }

    /// <summary>
    /// Commits the current field text via CommitTextAction when the editor is enabled, editable and
    /// not in IME composition.
    /// </summary>
    private static void OnApplyRecommendedValueExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        NumberFieldsEditor editor = FieldsEditor.GetFieldsEditor(sender as FrameworkElement) as NumberFieldsEditor;
        if (editor != null && editor.Enabled && !editor.ReadOnly && !editor.IsInIMEProcessing)
        {
            new CommitTextAction(editor).Run();
            e.Handled = true;
        }
    }

    /// <summary>
    /// Available only while the control is active and the fields are in editing mode.
    /// </summary>
    private static void OnApplyRecommendedValueCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        NumberFieldsEditor editor = FieldsEditor.GetFieldsEditor(sender as FrameworkElement) as NumberFieldsEditor;
        if (editor != null && editor.Enabled && !editor.ReadOnly && editor.UiScope.IsActive && editor.FieldsActive)
        {
            e.Handled = true;
            e.CanExecute = true;
        }
    }

    /// <summary>
    /// Finishes a Value set: pushes text to the UI scope when both the operation's original text
    /// and the scope's text differ from the editor text, pushes the segment value to the control
    /// when it differs, and redraws display fields. It calls the base OnSetTextCompleted directly,
    /// so the override below does not run on this path.
    /// </summary>
    private void CompleteSetText(OperationContext context)
    {
        if (context != null && context.OriginalText != this.Text && this.UiScope.Text != this.Text)
        {
            this.UiScope.SetTextFromEditor(this.Text);
        }
        SignedNumericEditor segments = this.NumberSegments;
        if (segments != null)
        {
            decimal? value = segments.Value;
            decimal? value2 = this.numberControl.Value;
            if (!((value ?? 0m) == (value2 ?? 0m) && value.HasValue == value2.HasValue))
            {
                this.numberControl.SetValueFromEditor(segments.Value);
            }
        }
        if (this.numberControl.DisplayFields != null)
        {
            foreach (DisplayField item in this.numberControl.DisplayFields)
            {
                item.UpdateText();
            }
        }
        base.OnSetTextCompleted(context);
    }

    /// <summary>
    /// Completion for other text sets: the same value sync and display-field redraw, and when the
    /// control is inactive it also updates the alternate-text segment and selects the display
    /// editor.
    /// </summary>
    internal override void OnSetTextCompleted(OperationContext context)
    {
        SignedNumericEditor segments = this.NumberSegments;
        if (segments != null)
        {
            decimal? value = Value;
            decimal? value2 = this.numberControl.Value;
            if (!((value ?? 0m) == (value2 ?? 0m) && value.HasValue == value2.HasValue))
            {
                this.numberControl.SetValueFromEditor(Value);
            }
        }
        if (this.numberControl.DisplayFields != null)
        {
            foreach (DisplayField item in this.numberControl.DisplayFields)
            {
                item.UpdateText();
            }
        }
        if (!this.UiScope.IsActive)
        {
            this.AlternateTextManager.UpdateActiveSegment();
            this.DisplayAlternateTextManager.SelectActiveEditor();
        }
        base.OnSetTextCompleted(context);
    }

    /// <summary>
    /// Returns null without touching the segments when the new value equals the current one
    /// numerically and in presence, so 1.0 versus 1.00 counts as unchanged. While value sync is
    /// suspended the control coerces the value first, with the second argument true when keyboard
    /// focus is outside the control. Each field re-renders after the operation.
    /// </summary>
    private OperationContext SetValueCore(decimal? newValue)
    {
        ValueChangeContext changeContext = new ValueChangeContext();
        changeContext.Owner = this;
        OperationContext operationContext = null;
        decimal? value = newValue;
        decimal? value2 = this.Value;
        if (!((value ?? 0m) == (value2 ?? 0m) && value.HasValue == value2.HasValue))
        {
            changeContext.PendingValue = newValue;
            if (this.numberControl.IsValueSyncSuspended)
            {
                changeContext.PendingValue = this.numberControl.CoerceEditorValue(newValue, !this.numberControl.IsKeyboardFocusWithin);
            }
            operationContext = this.SegmentsActionExecutor.Execute(new OperationCallback(changeContext.ApplyValueChange), false, true);
            foreach (Field item in this.Fields)
            {
                item.RefreshDisplayText();
            }
        }
        return operationContext;
    }

    /// <summary>
    /// Stricter than numeric equality: two values match only with identical bits, which include the
    /// scale, so 1.0 and 1.00 differ. Two nulls match; null and 0 do not.
    /// </summary>
    private bool AreIdentical(decimal? first, decimal? second)
    {
        if (first.HasValue && second.HasValue)
        {
            if (first.Value == second.Value)
            {
                int[] bits = decimal.GetBits(first.Value);
                int[] bits2 = decimal.GetBits(second.Value);
                return bits[0] == bits2[0] && bits[1] == bits2[1] && bits[2] == bits2[2] && bits[3] == bits2[3];
            }
            return false;
        }
        decimal? num = first;
        decimal? num2 = second;
        return (num ?? 0m) == (num2 ?? 0m) && num.HasValue == num2.HasValue;
    }

    /// <summary>
    /// Like SegmentsActionExecutor_TextChanged: detect a numeric change against lastValue before
    /// syncing, sync with the control, then run the base. Here ValueChanged is raised without
    /// waiting for an idle executor, and Modified is set when
    /// CheckModifiedOnDropDownValueSubmission is on.
    /// </summary>
    internal override void OnRaisePendingTextChangedEvent(OperationContext context)
    {
        bool hasFluctuated = false;
        decimal? num = null;
        if (this.numberControl != null)
        {
            num = this.lastValue;
            decimal? value = Value;
            if (!((num ?? 0m) == (value ?? 0m) && num.HasValue == value.HasValue))
            {
                hasFluctuated = true;
            }
        }
        if (!this.AreIdentical(Value, this.lastValue) && !this.numberControl.IsValueSyncSuspended)
        {
            this.lastValue = Value;
            this.isUpdatingValue = true;
            this.numberControl.SetValueFromEditor(Value);
            num = this.numberControl.Value;
            decimal? value = Value;
            if (!((num ?? 0m) == (value ?? 0m) && num.HasValue == value.HasValue))
            {
                Value = this.numberControl.Value;
            }
            this.isUpdatingValue = false;
        }
        base.OnRaisePendingTextChangedEvent(context);
        if (hasFluctuated && CheckModifiedOnDropDownValueSubmission)
        {
            Modified = true;
        }
        if (hasFluctuated)
        {
            this.RaiseValueChanged(EventArgs.Empty);
        }
        if (this.numberControl.DisplayFields != null)
        {
            foreach (DisplayField item in this.numberControl.DisplayFields)
            {
                item.UpdateText();
            }
        }
    }

    /// <summary>
    /// True when the integer part, ignoring sign and fraction, fits in the integer segment's
    /// MaxDigits. With three digits the limit is 999, so -999.5 fits and 1000 does not; with zero
    /// digits only values whose integer part is 0 fit. False without segments or an integer
    /// segment.
    /// </summary>
    internal bool FitsIntegerDigits(decimal value)
    {
        if (this.SegmentsActionExecutor == null || this.NumberSegments == null)
        {
            return false;
        }
        IntegerPartSegment segmentOfType = this.NumberSegments.SegmentList.GetSegmentOfType<IntegerPartSegment>();
        if (segmentOfType != null)
        {
            decimal num = (segmentOfType.MaxDigits == 0) ? 0m : decimal.Parse(new string('9', segmentOfType.MaxDigits));
            return num >= Math.Abs(decimal.Truncate(value));
        }
        return false;
    }

    /// <summary>
    /// This pads value with trailing fraction zeros until it has as many fraction digits as the
    /// current value. With a current value of 1.250 and a value of 3.5, the result is 3.500. The
    /// padding uses the text form, so ToString and TryParse use the invariant culture.
    /// </summary>
    internal decimal PadFractionDigits(decimal value)
    {
        // Digit counts come from each fraction's invariant text with point and sign removed, so
        // 0.25 counts as '025'; both sides carry the same leading 0. A value with no fraction gets
        // a point before the zeros: current 1.25 and value 3 give '3.00'. Without a current value,
        // or when parsing fails, value comes back unchanged.
        if (this.Value.HasValue)
        {
            decimal current = this.Value.Value;
            decimal valueFraction = value - decimal.Truncate(value);
            decimal currentFraction = current - decimal.Truncate(current);
            string text = valueFraction.ToString(CultureInfo.InvariantCulture).Replace(".", "");
            text = text.Replace("-", "");
            string text2 = currentFraction.ToString(CultureInfo.InvariantCulture).Replace(".", "");
            text2 = text2.Replace("-", "");
            if (text2.Length > text.Length)
            {
                decimal result = 0m;
                string text3 = string.Empty;
                text3 = ((valueFraction == 0m) ? (value.ToString(CultureInfo.InvariantCulture) + "." + new string('0', text2.Length - text.Length)) : (value.ToString(CultureInfo.InvariantCulture) + new string('0', text2.Length - text.Length)));
                if (decimal.TryParse(text3, NumberStyles.Number, CultureInfo.InvariantCulture, out result))
                {
                    return result;
                }
            }
        }
        return value;
    }

    private decimal? SavedTransactionValue
    {
        get
        {
            return this.savedTransactionValue;
        }
        set
        {
            this.savedTransactionValue = value;
        }
    }

    /// <summary>
    /// After the base begins, a present value is saved and the segments are parked at zero for the
    /// transaction, but only once the UI scope is initialized.
    /// </summary>
    internal override void BeginFieldSetTransaction()
    {
        base.BeginFieldSetTransaction();
        if (Value != null && UiScope.IsInitialized)
        {
            this.SavedTransactionValue = Value;
            this.NumberSegments.SetValue(0m, false);
        }
    }

    /// <summary>
    /// Restores the saved value through the executor before the base ends the transaction; a
    /// restore that leaves no value clears the target.
    /// </summary>
    internal override void EndFieldSetTransaction(OperationContext context)
    {
        decimal? num = this.SavedTransactionValue;
        if (num != null && UiScope.IsInitialized)
        {
            SegmentsActionExecutor.Execute(new OperationCallback(this.RestoreTransactionValue));
            this.SavedTransactionValue = null;
        }
        base.EndFieldSetTransaction(context);
    }

    /// <summary>
    /// While field editing is active, a field collection change recoerces RecommendedValue and
    /// re-renders each field.
    /// </summary>
    internal override void OnFieldsCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        base.OnFieldsCollectionChanged(e);
        if (this.FieldsActive && HasFields)
        {
            this.numberControl.CoerceValue(GcNumber.RecommendedValueProperty);
            foreach (Field item in Fields)
            {
                item.RefreshDisplayText();
            }
        }
    }

    /// <summary>
    /// Forwards the change to the input container, detaches removed display fields and attaches
    /// added ones to this editor, then reselects the display editor: alternate mode is left when
    /// the controller is empty and entered when the user is not typing. Every display field then
    /// updates its text before a refresh.
    /// </summary>
    internal void OnDisplayFieldsChanged(NotifyCollectionChangedEventArgs e)
    {
        FieldsInputContainer fieldsInputContainer = InputContainer as FieldsInputContainer;
        if (fieldsInputContainer != null)
        {
            fieldsInputContainer.OnDisplayFieldsCollectionChanged(e);
        }
        if (e.OldItems != null)
        {
            foreach (object oldItem in e.OldItems)
            {
                (oldItem as DisplayField).Detach();
            }
        }
        if (e.NewItems != null)
        {
            foreach (object newItem in e.NewItems)
            {
                (newItem as DisplayField).Attach(this);
            }
        }
        DisplayAlternateTextManager.SelectActiveEditor();
        if (DisplayController.IsEmpty)
        {
            DisplayController.ExitAlternateMode();
        }
        else if (!IsTyping)
        {
            DisplayController.EnterAlternateMode();
        }
        foreach (DisplayField display in this.numberControl.DisplayFields)
        {
            display.UpdateText();
        }
        Refresh();
    }

    /// <summary>
    /// Does nothing until the UI scope is initialized; otherwise the operation is marked
    /// successful, TextChanging fires if the text moved, and pending events are raised.
    /// </summary>
    protected override void TryRaisePendingEvents(OperationContext context)
    {
        if (this.UiScope.IsInitialized)
        {
            context.OperationResult = OperationResult.Success;
            if (context.OriginalText != this.Text)
            {
                this.OnTextChanging(new TextChangingEventArgs(false, this.Text));
            }
            this.RaisePendingEvents(context);
        }
    }

    /// <summary>
    /// Flips IsDropDownOpen on the owning GcNumber.
    /// </summary>
    internal static void OnToggleDropDownExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        NumberFieldsEditor editor = FieldsEditor.GetFieldsEditor(sender as FrameworkElement) as NumberFieldsEditor;
        if (editor != null && editor.Enabled && editor.IsSourceInScope(e.Source) && !editor.IsIMEProcessing)
        {
            GcNumber number = editor.UiScope as GcNumber;
            if (number != null)
            {
                number.IsDropDownOpen = !number.IsDropDownOpen;
            }
            e.Handled = true;
        }
    }

    /// <summary>
    /// Being enabled is the only condition.
    /// </summary>
    internal static void OnToggleDropDownCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        FieldsEditor editor = FieldsEditor.GetFieldsEditor(sender as FrameworkElement);
        if (editor != null && editor.Enabled)
        {
            e.CanExecute = true;
            e.Handled = true;
        }
    }

    /// <summary>
    /// Open only when the base reports open and the drop-down window exists and is open.
    /// </summary>
    internal override bool IsDropDownOpenInternal
    {
        get
        {
            bool flag = false;
            var num = UiScope as GcNumber;
            if (num != null && num.DropDownWindow != null)
            {
                flag = num.DropDownWindow.IsOpen;
            }
            return base.IsDropDownOpenInternal && flag;
        }
    }

    /// <summary>
    /// The stored limit and ValueRange are capped at MaxNumericValue; the raw value then goes to
    /// MaxValue, whose setter applies the digit cap and MinValue.
    /// </summary>
    public decimal MaxValueLimit
    {
        get
        {
            return this.maxValueLimit;
        }
        set
        {
            decimal num = Math.Min(value, MaxNumericValue);
            this.ValueRange.MaxValue = num;
            this.maxValueLimit = num;
            MaxValue = value;
        }
    }

    /// <summary>
    /// The stored limit and ValueRange are held at or above MinNumericValue; the raw value then
    /// goes to MinValue, whose setter applies its own rules.
    /// </summary>
    public decimal MinValueLimit
    {
        get
        {
            return this.minValueLimit;
        }
        set
        {
            decimal num = Math.Max(value, MinNumericValue);
            this.ValueRange.MinValue = num;
            this.minValueLimit = num;
            MinValue = value;
        }
    }

    /// <summary>
    /// Writes are mirrored into the control's RecommendedValueHolder when it has one.
    /// </summary>
    internal decimal? CachedRecommendedValue
    {
        get
        {
            return this.cachedRecommendedValue;
        }
        set
        {
            this.cachedRecommendedValue = value;
            if (this.numberControl.RecommendedValueHolder != null)
            {
                this.numberControl.RecommendedValueHolder.StoredValue = value;
            }
        }
    }

    /// <summary>
    /// Segment value changes are routed to OnSegmentsValueChanged; UnwireEvents removes the same
    /// handler.
    /// </summary>
    protected override void WireEvents()
    {
        base.WireEvents();
        if (this.NumberSegments != null)
        {
            this.NumberSegments.ValueChanged += new EventHandler<TextOperationEventArgs>(this.OnSegmentsValueChanged);
        }
    }

    protected override void UnwireEvents()
    {
        base.UnwireEvents();
        if (this.NumberSegments != null)
        {
            this.NumberSegments.ValueChanged -= new EventHandler<TextOperationEventArgs>(this.OnSegmentsValueChanged);
        }
    }

    /// <summary>
    /// Validates each new segment value with the action from the event or, failing that, the live
    /// action. A value outside the limits is corrected straight into the segments and the bound
    /// result reported back. CancelInput has no correction branch in
    /// ApplyOutOfRangeValueWithAction, so the value stays and the result gains Fail to reject the
    /// edit.
    /// </summary>
    private void OnSegmentsValueChanged(object sender, TextOperationEventArgs e)
    {
        decimal? value = Value;
        ChangeSource action = this.ResolveValueProcessAction(e.SecondaryValue);
        OperationResult result = this.ValidateValueWithAction(value, false, e.IsCompleted, action);
        if (result != 0)
        {
            this.ApplyOutOfRangeValueWithAction(value, true, action);
            if (action == ChangeSource.CancelInput)
            {
                e.Result = OperationResult.Fail | result;
                return;
            }
            e.Result = result;
        }
    }

    /// <summary>
    /// Built on first use from the current limits.
    /// </summary>
    private DecimalRange ValueRange
    {
        get
        {
            if (this.valueRange == null)
            {
                this.valueRange = new DecimalRange(this.MinValueLimit, this.MaxValueLimit);
            }
            return this.valueRange;
        }
    }

    /// <summary>
    /// Remembers the value as the Restore target only when it lies within
    /// MinValueLimit..MaxValueLimit; an out-of-range value keeps the old cache. An empty value
    /// clears the cache only when updateUndoValue is true, which OnBeforeEditing passes and
    /// OnTextChanged does not.
    /// </summary>
    internal void UpdateRangeState(bool updateUndoValue)
    {
        decimal? num = Value;
        if (num == null)
        {
            if (updateUndoValue)
            {
                num = default(decimal?);
                this.CachedRecommendedValue = num;
            }
        }
        else
        {
            num = Value;
            if (num != null)
            {
                num = Value;
                if ((num ?? 0m) <= this.MaxValueLimit)
                {
                    num = Value;
                    if ((num ?? 0m) >= this.MinValueLimit)
                    {
                        this.CachedRecommendedValue = Value;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the action currently loaded from the range validator.
    /// </summary>
    internal OperationResult ValidateValue(decimal? value, bool forceCheck, bool checkRange)
    {
        return this.ValidateValueWithAction(value, forceCheck, checkRange, this.CurrentValueProcessAction);
    }

    /// <summary>
    /// Success in these cases, checked in order: action Keep; range checking disabled and not
    /// forced; empty value; value within MinValueLimit..MaxValueLimit; checkRange set and
    /// ValueRange containing it. Otherwise reports the crossed bound, lower first. Example with
    /// limits 0..100: 150 gives GreaterThanUpperBound unless ValueRange accepts it under
    /// checkRange.
    /// </summary>
    internal OperationResult ValidateValueWithAction(decimal? value, bool forceCheck, bool checkRange, ChangeSource valueProcessAction)
    {
        if (valueProcessAction == ChangeSource.Keep)
        {
            return OperationResult.Success;
        }
        if (!forceCheck && !this.IsRangeCheckEnabled())
        {
            return OperationResult.Success;
        }
        if (!value.HasValue)
        {
            return OperationResult.Success;
        }
        bool belowMin;
        bool aboveMax;
        decimal? num = value;
        decimal num2 = this.MinValueLimit;
        belowMin = ((num ?? 0m) < num2 && num.HasValue);
        num = value;
        num2 = this.MaxValueLimit;
        aboveMax = ((num ?? 0m) > num2 && num.HasValue);
        if (!belowMin && !aboveMax)
        {
            return OperationResult.Success;
        }
        if (checkRange && this.ValueRange.Contains(value.Value, out belowMin, out aboveMax))
        {
            return OperationResult.Success;
        }
        if (belowMin)
        {
            return OperationResult.LessThanLowerBound;
        }
        if (aboveMax)
        {
            return OperationResult.GreaterThanUpperBound;
        }
        return OperationResult.Success;
    }

    /// <summary>
    /// Range checking is off when the control's bounds span the whole numeric range, when there are
    /// no fields, or in Digits spin mode; it is on when none of these holds or the control is null.
    /// </summary>
    private bool IsRangeCheckEnabled()
    {
        GcNumber number = this.numberControl;
        if (number != null)
        {
            if (number.MaxValue >= MaxNumericValue && number.MinValue <= MinNumericValue)
            {
                return false;
            }
            if (number.FieldSet == null || !number.FieldSet.HasFields)
            {
                return false;
            }
            if (number.SpinMode == NumberSpinMode.Digits)
            {
                return false;
            }
        }
        return true;
    }

    internal void ApplyOutOfRangeValue(decimal? value, bool setDirectly)
    {
        this.ApplyOutOfRangeValueWithAction(value, setDirectly, this.CurrentValueProcessAction);
    }

    /// <summary>
    /// Skipped while the control initializes its value without permission to adjust it.
    /// AdjustToMinMax replaces a value below the lower limit with that limit rounded up to the
    /// fraction digits and one above the upper limit with that limit rounded down, so a minimum of
    /// 0.125 with two digits becomes 0.13. Clear empties the value, Restore writes the cached
    /// in-range value, other actions change nothing.
    /// </summary>
    internal void ApplyOutOfRangeValueWithAction(decimal? value, bool setDirectly, ChangeSource valueProcessAction)
    {
        if (!this.UiScope.CanAdjustValue && this.UiScope.IsInitializingValue)
        {
            return;
        }
        switch (valueProcessAction)
        {
            case ChangeSource.AdjustToMinMax:
                {
                    decimal? num = value;
                    decimal num2 = this.MinValueLimit;
                    if ((num ?? 0m) < num2 && num.HasValue)
                    {
                        this.ApplyAdjustedValue(AdjustToDigits(this.MinValueLimit, this.NumberSegments.FractionPart.MaxDigits, true), setDirectly);
                        break;
                    }
                    num = value;
                    num2 = this.MaxValueLimit;
                    if ((num ?? 0m) > num2 && num.HasValue)
                    {
                        this.ApplyAdjustedValue(AdjustToDigits(this.MaxValueLimit, this.NumberSegments.FractionPart.MaxDigits, false), setDirectly);
                    }
                    break;
                }
            case ChangeSource.Clear:
                this.ApplyAdjustedValue(default(decimal?), setDirectly);
                break;
            case ChangeSource.Restore:
                this.ApplyAdjustedValue(this.CachedRecommendedValue, setDirectly);
                break;
        }
    }

    /// <summary>
    /// Empties the value when MinValue exceeds MaxValue or the value lies outside the control's
    /// MinValue..MaxValue. setDirectly writes into the segments; otherwise the write goes through
    /// the executor with the sign check. The segments redraw either way.
    /// </summary>
    private void ApplyAdjustedValue(decimal? value, bool setDirectly)
    {
        if (this.MaxValue < this.MinValue || (value.HasValue && (value.Value < this.numberControl.MinValue || value.Value > this.numberControl.MaxValue)))
        {
            value = default(decimal?);
        }
        if (setDirectly)
        {
            this.NumberSegments.SetValue(value, false);
        }
        else
        {
            this.SetValueWithSign(value);
        }
        FieldEditHost host = this.NumberSegments;
        if (host != null)
        {
            host.RefreshText();
        }
    }

    /// <summary>
    /// Values forbidden by ValueSign become empty; if the segments refuse the value, they are
    /// cleared instead.
    /// </summary>
    private void SetValueWithSign(decimal? value)
    {
        ValueSetContext context = new ValueSetContext();
        context.Owner = this;
        context.NewValue = value;
        if (context.NewValue.HasValue)
        {
            if (context.NewValue.HasValue && context.NewValue.Value > 0m && ValueSign == ValueSignControl.Negative)
            {
                context.NewValue = default(decimal?);
            }
            if (context.NewValue.HasValue && context.NewValue.Value < 0m && ValueSign == ValueSignControl.Positive)
            {
                context.NewValue = default(decimal?);
            }
        }
        this.SegmentsActionExecutor.Execute(new OperationCallback(context.ApplyValueSet), true, true);
    }

    /// <summary>
    /// Forced validation that ignores whether range checking is enabled; an out-of-range result
    /// corrects the current Value rather than the argument. ResetRecommendedIfNoRange runs whether
    /// or not a correction happened, and Keep skips everything.
    /// </summary>
    internal void ReapplyValidation(decimal? value, bool setDirectly)
    {
        ChangeSource action = this.CurrentValueProcessAction;
        if (action == ChangeSource.Keep)
        {
            return;
        }
        OperationResult operationResult = this.ValidateValue(value, true, false);
        if (operationResult != 0)
        {
            this.ApplyOutOfRangeValue(Value, setDirectly);
        }
        this.ResetRecommendedIfNoRange();
    }

    /// <summary>
    /// Clears the cached recommended value and the undo history when IsRangeCheckEnabled returns
    /// true.
    /// </summary>
    internal void ResetRecommendedIfNoRange()
    {
        if (this.IsRangeCheckEnabled())
        {
            this.CachedRecommendedValue = default(decimal?);
            ClearUndo();
        }
    }

    /// <summary>
    /// Same inward rounding as AdjustToMinMax, but returns the result instead of applying it;
    /// in-range and empty values pass through.
    /// </summary>
    internal decimal? ClampToRange(decimal? value)
    {
        if (!value.HasValue)
        {
            return value;
        }
        decimal? num = value;
        decimal num2 = this.MinValueLimit;
        if ((num ?? 0m) < num2 && num.HasValue)
        {
            return AdjustToDigits(this.MinValueLimit, this.NumberSegments.FractionPart.MaxDigits, true);
        }
        num = value;
        num2 = this.MaxValueLimit;
        if ((num ?? 0m) > num2 && num.HasValue)
        {
            return AdjustToDigits(this.MaxValueLimit, this.NumberSegments.FractionPart.MaxDigits, false);
        }
        return value;
    }

    /// <summary>
    /// Forced check, so it answers even when range checking is otherwise disabled.
    /// </summary>
    protected override bool IsValueOutOfRange()
    {
        return ValidateValue(Value, true, false) != OperationResult.Success;
    }

    public static decimal AdjustDecimalToDigits(decimal value, int digits, bool roundUp)
    {
        return AdjustToDigits(value, digits, roundUp);
    }

    internal void HandleTextCommit(string text)
    {
        this.ReapplyValidation(Value, false);
    }

    /// <summary>
    /// After each text change, records an in-range value as the Restore target without clearing the
    /// cache on empty.
    /// </summary>
    protected override void OnTextChanged(EventArgs e)
    {
        base.OnTextChanged(e);
        this.UpdateRangeState(false);
    }

    /// <summary>
    /// At the start of editing an empty value also clears the cache.
    /// </summary>
    protected internal override void OnBeforeEditing()
    {
        base.OnBeforeEditing();
        this.UpdateRangeState(true);
    }

    /// <summary>
    /// With forceUpdateText the current action is passed to RaiseEdit; without it the action is
    /// null and RaiseEdit's flag is true.
    /// </summary>
    internal override OperationResult RaiseSegmentsMaxMinValidateEvnet(bool forceUpdateText)
    {
        ChangeSource? valueProcessAction = null;
        if (forceUpdateText)
        {
            valueProcessAction = this.CurrentValueProcessAction;
        }
        OperationResult result = this.NumberSegments.RaiseEdit(valueProcessAction, !forceUpdateText);
        return result;
    }

    internal ChangeSource CurrentValueProcessAction
    {
        get
        {
            return this.valueProcessAction;
        }
    }

    internal bool AdjustValueOnFocus
    {
        get
        {
            return this.adjustValueOnFocus;
        }
    }

    /// <summary>
    /// Moves the collection-change subscription and range validator hooks from the old set to the
    /// new one, then reloads the action and focus flag and validates the current value.
    /// </summary>
    internal void OnControlValidatorSetChanged(DependencyPropertyChangedEventArgs e)
    {
        ControlValidatorSet oldValue = e.OldValue as ControlValidatorSet;
        ControlValidatorSet newValue = e.NewValue as ControlValidatorSet;
        if (oldValue != null)
        {
            oldValue.ControlValidators.CollectionChanged -= this.OnControlValidatorsChanged;
            this.DetachRangeValidator(oldValue.ControlValidators);
        }
        if (newValue != null)
        {
            newValue.ControlValidators.CollectionChanged += this.OnControlValidatorsChanged;
            this.AttachRangeValidator(newValue.ControlValidators);
        }
        this.ApplyValueProcessAction(this.GetValueProcessAction());
        this.LoadAdjustValueOnFocus();
        this.ValidateCurrentValue();
    }

    /// <summary>
    /// A change rehooks the first range validator and reloads settings; the value is validated even
    /// when the sender is not a ControlValidatorCollection.
    /// </summary>
    internal void OnControlValidatorsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        ControlValidatorCollection controlValidatorCollection = sender as ControlValidatorCollection;
        if (controlValidatorCollection != null)
        {
            this.DetachRangeValidator(this.numberControl.ControlValidatorSet.ControlValidators);
            this.AttachRangeValidator(this.numberControl.ControlValidatorSet.ControlValidators);
            this.ApplyValueProcessAction(this.GetValueProcessAction());
            this.LoadAdjustValueOnFocus();
        }
        this.ValidateCurrentValue();
    }

    /// <summary>
    /// Only the first RangeValidator is hooked; the loop stops there, and DetachRangeValidator
    /// mirrors it.
    /// </summary>
    private void AttachRangeValidator(ControlValidatorCollection validators)
    {
        foreach (ControlValidator item in validators)
        {
            if (item is RangeValidator rangeValidator)
            {
                rangeValidator.ValueProcessActionChanged += this.OnRangeValidatorValueProcessActionChanged;
                rangeValidator.AdjustValueOnFocusChanged += this.OnRangeValidatorAdjustValueOnFocusChanged;
                break;
            }
        }
    }

    private void DetachRangeValidator(ControlValidatorCollection validators)
    {
        foreach (ControlValidator item in validators)
        {
            if (item is RangeValidator rangeValidator)
            {
                rangeValidator.ValueProcessActionChanged -= this.OnRangeValidatorValueProcessActionChanged;
                rangeValidator.AdjustValueOnFocusChanged -= this.OnRangeValidatorAdjustValueOnFocusChanged;
                break;
            }
        }
    }

    private void OnRangeValidatorValueProcessActionChanged(object sender, EventArgs e)
    {
        RangeValidator rangeValidator = sender as RangeValidator;
        if (rangeValidator != null)
        {
            this.ApplyValueProcessAction(rangeValidator.ValueProcessAction);
        }
    }

    private void OnRangeValidatorAdjustValueOnFocusChanged(object sender, EventArgs e)
    {
        RangeValidator rangeValidator = sender as RangeValidator;
        if (rangeValidator != null)
        {
            this.adjustValueOnFocus = rangeValidator.AdjustValueOnFocus;
        }
    }

    /// <summary>
    /// The first RangeValidator's setting wins; Keep when there is no validator set or no range
    /// validator.
    /// </summary>
    private ValueProcessAction GetValueProcessAction()
    {
        if (this.numberControl.ControlValidatorSet != null)
        {
            foreach (ControlValidator item in this.numberControl.ControlValidatorSet.ControlValidators)
            {
                if (item is RangeValidator rangeValidator)
                {
                    return rangeValidator.ValueProcessAction;
                }
            }
        }
        return ValueProcessAction.Keep;
    }

    /// <summary>
    /// Values without a case leave the current action unchanged.
    /// </summary>
    internal void ApplyValueProcessAction(ValueProcessAction action)
    {
        switch (action)
        {
            case ValueProcessAction.AdjustToMinMax:
                this.valueProcessAction = ChangeSource.AdjustToMinMax;
                break;
            case ValueProcessAction.Clear:
                this.valueProcessAction = ChangeSource.Clear;
                break;
            case ValueProcessAction.Keep:
                this.valueProcessAction = ChangeSource.Keep;
                break;
            case ValueProcessAction.Restore:
                this.valueProcessAction = ChangeSource.Restore;
                break;
        }
    }

    internal void LoadAdjustValueOnFocus()
    {
        if (this.numberControl.ControlValidatorSet != null)
        {
            foreach (ControlValidator item in this.numberControl.ControlValidatorSet.ControlValidators)
            {
                if (item is RangeValidator rangeValidator)
                {
                    this.adjustValueOnFocus = rangeValidator.AdjustValueOnFocus;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// An explicit action from the event wins; otherwise the configured action applies only during
    /// live validation, and Keep applies outside it.
    /// </summary>
    private ChangeSource ResolveValueProcessAction(ChangeSource? action)
    {
        if (action.HasValue)
        {
            return action.Value;
        }
        if (!this.IsLiveValidation)
        {
            return ChangeSource.Keep;
        }
        return this.CurrentValueProcessAction;
    }

    /// <summary>
    /// Live validation needs the control active, the range validator asking to adjust on focus, and
    /// validation triggered on property changes.
    /// </summary>
    private bool IsLiveValidation
    {
        get
        {
            if (UiScope.IsActive && this.AdjustValueOnFocus)
            {
                return this.numberControl.ValidationTrigger == ValidationTrigger.PropertyChanged;
            }
            return false;
        }
    }

    /// <summary>
    /// Non-forced check whose correction goes through the executor.
    /// </summary>
    private void ValidateCurrentValue()
    {
        OperationResult operationResult = this.ValidateValue(Value, false, false);
        if (operationResult != 0)
        {
            this.ApplyOutOfRangeValue(Value, false);
        }
    }

    /// <summary>
    /// Field text presenters are invalidated when fields exist; display field presenters only while
    /// the control is inactive and has a DisplayFieldSet.
    /// </summary>
    public override void InvalidateRenderScopeVisual()
    {
        base.InvalidateRenderScopeVisual();
        if (this.HasFields)
        {
            foreach (NumberField field in this.Fields)
            {
                if (field.TextPresenter != null)
                {
                    field.TextPresenter.InvalidateText();
                }
            }
        }
        GcNumber gcNumber = this.UiScope as GcNumber;
        if (gcNumber != null && !gcNumber.IsActive && gcNumber.DisplayFieldSet != null)
        {
            foreach (DisplayField item in gcNumber.DisplayFields)
            {
                if (item.TextPresenter != null)
                {
                    item.TextPresenter.InvalidateText();
                }
            }
        }
    }

    /// <summary>
    /// Chooses between editing fields and display fields. During IME composition display fields are
    /// hidden only for an empty or zero value with alternate text, and the base always draws. With
    /// alternate mode on, the control inactive and display fields present, display fields are shown
    /// unless the value is empty or zero with alternate text. Every other case hides them and lets
    /// the base draw.
    /// </summary>
    internal override void UpdateVisual()
    {
        if (this.IsInIMEProcessing)
        {
            if ((!Value.HasValue || Value.Value == 0m) && DisplayAlternateTextManager.Holder.HasAlternateText)
            {
                this.HideDisplayFields();
            }
            base.UpdateVisual();
        }
        else if (DisplayController.IsAlternateActive && !UiScope.IsActive && this.numberControl.DisplayFields != null && this.numberControl.DisplayFields.Count > 0)
        {
            if ((!Value.HasValue || Value.Value == 0m) && DisplayAlternateTextManager.Holder.HasAlternateText)
            {
                this.HideDisplayFields();
                base.UpdateVisual();
            }
            else
            {
                FieldsInputContainer fieldsInputContainer = this.InputContainer as FieldsInputContainer;
                if (fieldsInputContainer != null)
                {
                    this.HideWatermark();
                }
                this.ShowDisplayFields();
            }
        }
        else
        {
            this.HideDisplayFields();
            base.UpdateVisual();
        }
    }

    /// <summary>
    /// Flags the container to show display fields, invalidates layout and redraws each display
    /// field's text.
    /// </summary>
    private void ShowDisplayFields()
    {
        FieldsInputContainer fieldsInputContainer = this.InputContainer as FieldsInputContainer;
        if (fieldsInputContainer != null && this.DisplayController != null)
        {
            fieldsInputContainer.ShouldShowDisplayFields = true;
            fieldsInputContainer.InvalidateMeasure();
            fieldsInputContainer.InvalidateArrange();
            foreach (DisplayField item in this.numberControl.DisplayFields)
            {
                if (item.TextPresenter != null)
                {
                    item.TextPresenter.InvalidateText();
                }
            }
        }
    }

    /// <summary>
    /// Only clears the flag and invalidates layout.
    /// </summary>
    private void HideDisplayFields()
    {
        FieldsInputContainer fieldsInputContainer = this.InputContainer as FieldsInputContainer;
        if (fieldsInputContainer != null && this.DisplayController != null)
        {
            fieldsInputContainer.ShouldShowDisplayFields = false;
            fieldsInputContainer.InvalidateMeasure();
            fieldsInputContainer.InvalidateArrange();
        }
    }

    internal override TextDecorationCollection RecommendedTextDecorations
    {
        get
        {
            return base.UiScope.TextDecorations;
        }
    }

    public override void InvalidateRecommendedDecorations()
    {
    }

    /// <summary>
    /// Display fields are appended to the base's children so they join the logical tree; an empty
    /// result uses the shared empty enumerator.
    /// </summary>
    internal override IEnumerator GetLogicalChildren()
    {
        IEnumerator logicalChildren = base.GetLogicalChildren();
        ArrayList arrayList = new ArrayList();
        while (logicalChildren.MoveNext())
        {
            arrayList.Add(logicalChildren.Current);
        }
        if (this.numberControl.DisplayFields != null)
        {
            arrayList.AddRange((ICollection)this.numberControl.DisplayFields);
        }
        if (arrayList.Count == 0)
        {
            return EmptyEnumerator.Instance;
        }
        return arrayList.GetEnumerator();
    }

    /// <summary>
    /// When the integer field shows more characters than its segment holds, the leading extra text
    /// is measured and its width subtracted from the point, so hit testing lands on the segment's
    /// own characters.
    /// </summary>
    protected override int GetCharPositionOffset(Field field, Point point)
    {
        NumberIntegerPartField numberIntegerPartField = field as NumberIntegerPartField;
        if (numberIntegerPartField != null && numberIntegerPartField.HasActiveText)
        {
            int currentLength = numberIntegerPartField.Segment.CurrentLength;
            string value = numberIntegerPartField.DisplayText ?? string.Empty;
            if (value.Length > currentLength)
            {
                string text = value.Substring(0, value.Length - currentLength);
                Size size = TextSizeHelper.MeasureText(text, (Control)field);
                point = new Point(point.X - size.Width, point.Y);
            }
        }
        return base.GetCharPositionOffset(field, point);
    }

    /// <summary>
    /// Clears alternate text, writes FormattedText into the target and marks failure when that
    /// write returns non-zero. Under live validation the new value is checked; CancelInput adds
    /// Fail to the bound result, then the correction is applied. The caret ends at the last
    /// position.
    /// </summary>
    private void CommitTextCore(ActionTarget target, OperationContext context)
    {
        IAlternateTextHolder holder = target as IAlternateTextHolder;
        if (holder != null && holder.HasAlternateText)
        {
            holder.ClearAlternateText();
        }
        string text = this.FormattedText;
        OperationResult operationResult = target.SetText(ref text);
        if (operationResult != 0)
        {
            context.OperationResult = OperationResult.Fail;
        }
        if (this.IsLiveValidation)
        {
            decimal? value = this.Value;
            operationResult = this.ValidateValue(value, false, false);
            if (operationResult != 0)
            {
                if (this.CurrentValueProcessAction == ChangeSource.CancelInput)
                {
                    context.OperationResult |= OperationResult.Fail | operationResult;
                }
                else
                {
                    context.OperationResult |= operationResult;
                }
                this.ApplyOutOfRangeValue(value, true);
            }
        }
        CharPosition charPosition = CursorNavigator.GetLastPosition(target, true, false);
        target.SetSelection(charPosition, charPosition);
    }

    /// <summary>
    /// Clearing sets zero, not an empty value; validation follows the same pattern as
    /// CommitTextCore before the alternate text managers update.
    /// </summary>
    private void ClearValueCore(ActionTarget target, OperationContext context)
    {
        context.OperationResult = this.NumberSegments.SetValue(0m, false);
        if (this.IsLiveValidation)
        {
            decimal? value = this.Value;
            OperationResult operationResult = this.ValidateValue(value, false, false);
            if (operationResult != 0)
            {
                if (this.CurrentValueProcessAction == ChangeSource.CancelInput)
                {
                    context.OperationResult |= OperationResult.Fail | operationResult;
                }
                else
                {
                    context.OperationResult |= operationResult;
                }
                this.ApplyOutOfRangeValue(value, true);
            }
        }
        AlternateTextManager.UpdateActiveSegment();
        DisplayAlternateTextManager.SelectActiveEditor();
    }

    /// <summary>
    /// Inserts at the target's current position; validation as in CommitTextCore, without moving
    /// the caret.
    /// </summary>
    private void InsertThreeZerosCore(ActionTarget target, OperationContext context)
    {
        string text = "000";
        target.Insert(ref text);
        if (this.IsLiveValidation)
        {
            decimal? value = this.Value;
            OperationResult operationResult = this.ValidateValue(value, false, false);
            if (operationResult != 0)
            {
                if (this.CurrentValueProcessAction == ChangeSource.CancelInput)
                {
                    context.OperationResult |= OperationResult.Fail | operationResult;
                }
                else
                {
                    context.OperationResult |= operationResult;
                }
                this.ApplyOutOfRangeValue(value, true);
            }
        }
    }

    /// <summary>
    /// Puts back the value saved by BeginFieldSetTransaction; a null result clears the target.
    /// </summary>
    private void RestoreTransactionValue(ActionTarget target, OperationContext context)
    {
        SignedNumericEditor editor = target as SignedNumericEditor;
        editor.SetValue(this.SavedTransactionValue, false);
        if (editor.Value == null)
        {
            target.Clear();
        }
    }

    /// <summary>
    /// Base for the nested actions; Editor is the owner cast to this type.
    /// </summary>
    public abstract class NumberEditorAction : FieldsEditor.AbstractFieldsEditorAction
    {
        public NumberEditorAction(NumberFieldsEditor editor)
            : base(editor)
        {
        }

        public NumberFieldsEditor Editor
        {
            get
            {
                return base.Owner as NumberFieldsEditor;
            }
        }
    }

    protected class ClearValueAction : NumberEditorAction
    {
        public ClearValueAction(NumberFieldsEditor editor)
            : base(editor)
        {
        }

        /// <summary>
        /// Ignored while the drop-down is open. NeedCheckModified stays on for the clear and is
        /// reset in finally. An inactive control gets a forced revalidation here because live
        /// validation requires an active control. The caret reset is queued at background priority
        /// so it runs after pending dispatcher work.
        /// </summary>
        public override void Run()
        {
            if (base.IgnoreActionWhenDropDownOpen)
            {
                return;
            }
            this.Editor.NeedCheckModified = true;
            try
            {
                this.Editor.ClearValue();
                if (!this.Editor.UiScope.IsActive)
                {
                    this.Editor.ReapplyValidation(this.Editor.Value, false);
                }
            }
            finally
            {
                this.Editor.NeedCheckModified = false;
            }
            this.Editor.UiScope.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(this.RefreshActiveField));
        }

        private void RefreshActiveField()
        {
            if (this.Editor.ActiveField != null)
            {
                this.Editor.ActiveField.ResetCaretPosition();
                this.Editor.UpdateCaret();
            }
        }
    }

    protected class InsertThreeZerosAction : NumberEditorAction
    {
        public InsertThreeZerosAction(NumberFieldsEditor editor)
            : base(editor)
        {
        }

        /// <summary>
        /// Same sequence as ClearValueAction.Run, with three-zero insertion.
        /// </summary>
        public override void Run()
        {
            if (base.IgnoreActionWhenDropDownOpen)
            {
                return;
            }
            this.Editor.NeedCheckModified = true;
            try
            {
                this.Editor.InsertThreeZeros();
                if (!this.Editor.UiScope.IsActive)
                {
                    this.Editor.ReapplyValidation(this.Editor.Value, false);
                }
            }
            finally
            {
                this.Editor.NeedCheckModified = false;
            }
            this.Editor.UiScope.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(this.RefreshActiveField));
        }

        private void RefreshActiveField()
        {
            if (this.Editor.ActiveField != null)
            {
                this.Editor.ActiveField.ResetCaretPosition();
                this.Editor.UpdateCaret();
            }
        }
    }

    protected class ToggleSignAction : NumberEditorAction
    {
        public ToggleSignAction(NumberFieldsEditor editor)
            : base(editor)
        {
        }

        /// <summary>
        /// Same flow as the other actions but without the deferred caret reset.
        /// </summary>
        public override void Run()
        {
            if (base.IgnoreActionWhenDropDownOpen)
            {
                return;
            }
            this.Editor.NeedCheckModified = true;
            try
            {
                this.Editor.ToggleSign();
                if (!this.Editor.UiScope.IsActive)
                {
                    this.Editor.ReapplyValidation(this.Editor.Value, false);
                }
            }
            finally
            {
                this.Editor.NeedCheckModified = false;
            }
        }
    }

    protected class CommitTextAction : NumberEditorAction
    {
        public CommitTextAction(NumberFieldsEditor editor)
            : base(editor)
        {
        }

        /// <summary>
        /// Commit followed by forced revalidation when the control is inactive.
        /// </summary>
        public override void Run()
        {
            if (base.IgnoreActionWhenDropDownOpen)
            {
                return;
            }
            this.Editor.NeedCheckModified = true;
            try
            {
                this.Editor.CommitText();
                if (!this.Editor.UiScope.IsActive)
                {
                    this.Editor.ReapplyValidation(this.Editor.Value, false);
                }
            }
            finally
            {
                this.Editor.NeedCheckModified = false;
            }
        }
    }

    /// <summary>
    /// Carries the amount into the executor callback, which spins upward by value.
    /// </summary>
    private sealed class SpinUpContext
    {
        public NumberFieldsEditor Owner;

        public decimal Amount;

        internal void ApplySpinUp(ActionTarget target, OperationContext context)
        {
            this.Owner.SpinByValue(this.Amount, true);
        }
    }

    /// <summary>
    /// Spin-down counterpart of SpinUpContext.
    /// </summary>
    private sealed class CaretAwareSegment
    {
        public NumberFieldsEditor Owner;

        public decimal Amount;

        internal void ApplySpinDown(ActionTarget target, OperationContext context)
        {
            this.Owner.SpinByValue(this.Amount, false);
        }
    }

    private sealed class ValueChangeContext
    {
        public NumberFieldsEditor Owner;

        public decimal? PendingValue;

        /// <summary>
        /// Sets the pending value, redraws, and ORs in the min/max validation result with forced
        /// text update.
        /// </summary>
        internal void ApplyValueChange(ActionTarget target, OperationContext context)
        {
            context.OperationResult = this.Owner.NumberSegments.SetValue(this.PendingValue, false);
            this.Owner.NumberSegments.RefreshText();
            context.OperationResult |= this.Owner.RaiseSegmentsMaxMinValidateEvnet(true);
        }
    }

    private sealed class ValueSetContext
    {
        public NumberFieldsEditor Owner;

        public decimal? NewValue;

        /// <summary>
        /// A failed set falls back to an empty value.
        /// </summary>
        internal void ApplyValueSet(ActionTarget target, OperationContext context)
        {
            context.OperationResult = this.Owner.NumberSegments.SetValue(this.NewValue, false);
            if ((context.OperationResult & OperationResult.Fail) == OperationResult.Fail)
            {
                this.Owner.NumberSegments.SetValue(default(decimal?), false);
            }
        }
    }

    private sealed class FieldSetValueContext
    {
        public NumberFieldsEditor Owner;

        public decimal NewValue;

        public bool HasChanged;

        /// <summary>
        /// Sets the committed value; on any non-zero result committedValue and the segments are
        /// reset to zero. Each sign field's stored sign and each number field's display text and
        /// stored value are then copied from their segments, setting HasChanged on any difference.
        /// </summary>
        internal void ApplyFieldSetValue(ActionTarget target, OperationContext context)
        {
            context.OperationResult = this.Owner.NumberSegments.SetValue(this.NewValue, false);
            if (context.OperationResult != 0)
            {
                this.Owner.committedValue = default(decimal);
                this.Owner.NumberSegments.SetValue(0m, false);
            }
            else
            {
                this.Owner.committedValue = this.Owner.Value ?? 0m;
            }
            NumberSignPrefixField numberSignPrefixField = this.Owner.Fields[0] as NumberSignPrefixField;
            NumberIntegerPartField numberIntegerPartField = this.Owner.Fields[1] as NumberIntegerPartField;
            NumberDecimalPartField numberDecimalPartField = this.Owner.Fields[3] as NumberDecimalPartField;
            NumberSignSuffixField numberSignSuffixField = this.Owner.Fields[4] as NumberSignSuffixField;
            if (numberSignPrefixField.Segment != null && numberSignPrefixField.StoredSign != numberSignPrefixField.SignState)
            {
                numberSignPrefixField.StoredSign = numberSignPrefixField.SignState;
                this.HasChanged = true;
            }
            IntegerPartSegment segment = numberIntegerPartField.Segment as IntegerPartSegment;
            if (segment != null)
            {
                string previousText = numberIntegerPartField.DisplayText;
                numberIntegerPartField.DisplayText = segment.Text;
                numberIntegerPartField.StoredDecimal = segment.Value ?? 0m;
                if (numberIntegerPartField.DisplayText != previousText)
                {
                    this.HasChanged = true;
                }
            }
            FractionPartSegment segment2 = numberDecimalPartField.Segment as FractionPartSegment;
            if (segment2 != null)
            {
                string previousText2 = numberDecimalPartField.DisplayText;
                numberDecimalPartField.DisplayText = segment2.Text;
                numberDecimalPartField.StoredDecimal = segment2.Value ?? 0m;
                if (numberDecimalPartField.DisplayText != previousText2)
                {
                    this.HasChanged = true;
                }
            }
            if (numberSignSuffixField.Segment != null && numberSignSuffixField.StoredSign != numberSignSuffixField.SignState)
            {
                numberSignSuffixField.StoredSign = numberSignSuffixField.SignState;
                this.HasChanged = true;
            }
            context.OperationResult = OperationResult.Fail;
        }
    }

    private sealed class ValueSignContext
    {
        public NumberFieldsEditor Owner;

        public ValueSignControl NewSign;

        /// <summary>
        /// Applies the sign and revalidates the current value directly into the segments.
        /// </summary>
        internal void ApplyValueSign(ActionTarget target, OperationContext context)
        {
            this.Owner.NumberSegments.ValueSign = this.NewSign;
            this.Owner.ReapplyValidation(this.Owner.Value, true);
        }
    }
}
