/*
 * Implements the fraction-digit field of a segmented number editor: a nullable decimal Value that
 * stays in step with the editor's fraction segment, plus digit-count limits, pending typed text,
 * spinning and XML persistence. Changes to Value flow into the SignedNumericEditor through
 * SegmentsExecutor in HandleValueChanged and CoerceValueCore. Segment changes flow back through
 * SyncValueWithSegment, which sets IsSyncing or IsInternalCoerce so the callbacks do not push the
 * value into the segments again. While no editor is attached, Value, MinDigits and MaxDigits are
 * only stored, and OnAttached and ApplyLocalDigits apply them later. DoSpinUp and DoSpinDown hand
 * spins to Editor.PerformSpinByField, and ISpinTarget.OnSpinned runs PerformSpin to change the
 * parent value by one fraction step.
 */
#nullable disable

using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using GrapeCity.Windows.Text;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// 表示小数配置项。
    /// </summary>
    [DesignTimeVisible(false)]
    public class NumberDecimalPartField : NumberField, ISpinable, ISpinTarget
    {
        #region NumberDecimalIntegerField.Properties.cs

        /// <summary>
        /// Shares the editor-level SpinIncrement property through AddOwner, so the field inherits
        /// the value from its ancestors unless it is set on the field itself.
        /// </summary>
        public static readonly DependencyProperty SpinIncrementProperty;
        /// <summary>
        /// Nullable fraction value; only values in the range 0 to below 1 pass CoerceValueCore.
        /// </summary>
        public static readonly DependencyProperty ValueProperty;

        private decimal _storedDecimal;
        /// <summary>
        /// Characters held beyond the committed Text; DisplayText appends their tail to Text, and
        /// the IME and pending-range members read it.
        /// </summary>
        private string _pendingText;

        static NumberDecimalPartField()
        {
            NumberField.EnsureStaticInitialized();
            Type ownerType = typeof(NumberDecimalPartField);
            // Default 1 with Inherits. CoerceSpinIncrement can replace the value with the editor's
            // Spin.Increment during an internal coerce.
            SpinIncrementProperty = FieldsEditorControl.SpinIncrementProperty.AddOwner(ownerType,
                new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.Inherits, null,
                    new CoerceValueCallback(CoerceSpinIncrement)));
            // Default 0m, two-way binding by default, journaled, animation prohibited, and the
            // binding source is updated on LostFocus.
            ValueProperty = DependencyProperty.Register(nameof(Value), typeof(decimal?), ownerType,
                new FrameworkPropertyMetadata(0m,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.Journal,
                    new PropertyChangedCallback(OnValuePropertyChanged),
                    new CoerceValueCallback(CoerceValueProperty),
                    true,
                    UpdateSourceTrigger.LostFocus));
            // Points the default style key at this type, so a style keyed by
            // NumberDecimalPartField is picked up.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(ownerType, new FrameworkPropertyMetadata(ownerType));
        }

        /// <summary>
        /// The converter lets markup strings be turned into the decimal value.
        /// </summary>
        [TypeConverter(typeof(DecimalConverter))]
        internal decimal? Value
        {
            get { return (decimal?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Substitutes the editor's Spin.Increment only when all of these hold: an internal coerce
        /// is running, an editor is attached, and SpinIncrement has no local value on this field.
        /// In every other case the requested value is kept.
        /// </summary>
        private static object CoerceSpinIncrement(DependencyObject d, object baseValue)
        {
            NumberDecimalPartField field = d as NumberDecimalPartField;
            if (field != null && field.IsInternalCoerce && field.Editor != null
                && field.ReadLocalValue(SpinIncrementProperty) == DependencyProperty.UnsetValue)
                return field.Editor.Spin.Increment;
            return baseValue;
        }

        /// <summary>
        /// After the base class handles the change, pulls the segment's current fraction back into
        /// Value.
        /// </summary>
        internal override void OnDependencyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnDependencyChanged(e);
            SyncValueWithSegment();
        }

        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumberDecimalPartField field = d as NumberDecimalPartField;
            if (field != null)
                field.HandleValueChanged(e);
        }

        /// <summary>
        /// With no editor, the value is stored and later applied by OnAttached or
        /// SyncValueFromProperty. With an editor, the value is pushed into the segments unless the
        /// change came from a sync or an internal coerce. Pushing in those cases would loop,
        /// because those changes already started from the segments.
        /// </summary>
        private void HandleValueChanged(DependencyPropertyChangedEventArgs e)
        {
            if (Editor == null)
            {
                StoreLocalValue(ValueProperty, e.NewValue);
                return;
            }

            // A value that still comes from the property default and has not been coerced is run
            // through coercion, so the default is checked like any other value.
            ValueSource source = DependencyPropertyHelper.GetValueSource(this, e.Property);
            if (source.BaseValueSource == BaseValueSource.Default && !source.IsCoerced && !IsValueUpdating)
                CoerceValue(e.Property);

            if (SegmentsExecutor != null && !IsSyncing && !IsInternalCoerce)
            {
                OperationContext context = null;
                // BeginUpdate and EndUpdate are paired in try/finally, so the executor leaves
                // update mode even if the action throws.
                SegmentsExecutor.BeginUpdate();
                try
                {
                    context = SegmentsExecutor.ExecuteAction(
                        new OperationCallback((target, operation) => ApplyValueChange(target, operation, e)), true, true);
                }
                finally
                {
                    SegmentsExecutor.EndUpdate();
                }
                // Text is refreshed from the segment after the update, and then the events queued
                // in the operation context are raised.
                TextInternal = Segment.Text;
                Editor.RaisePendingEvents(context);
            }
        }

        /// <summary>
        /// Applies a new fraction to the whole number, keeping the integer part the segments
        /// already hold.
        /// </summary>
        private void ApplyValueChange(ActionTarget target, OperationContext context, DependencyPropertyChangedEventArgs e)
        {
            SignedNumericEditor segments = target as SignedNumericEditor;
            decimal? newValue = (decimal?)e.NewValue;
            // The fraction alone cannot be cleared while an integer part exists. Instead, Value is
            // reset from the segment.
            if (newValue == null && segments.IntegerPart.Value != null)
            {
                SyncValueWithSegment();
                return;
            }

            bool isSuccessful = true;
            if (newValue != null)
            {
                // Only a value whose magnitude is below 1 is used as the fraction; anything else
                // counts as 0. Example: integer part 12 and new value 0.25 give 12.25; a new value
                // of 3.5 gives 12.
                decimal fraction = Math.Abs(newValue.Value) < 1m ? newValue.Value : 0m;
                decimal? integerValue = segments.IntegerPart.Value;
                isSuccessful = segments.SetNumericValue(fraction + (integerValue ?? 0m), false);
                if (isSuccessful)
                {
                    // On success, the sign follows the parent's value: zero or more gives
                    // Positive, and below zero gives Negative. If the set fails, the sign is
                    // cleared to None.
                    if (Parent.Value != null)
                    {
                        if (Parent.Value.Value >= 0m)
                            segments.SetSign(SignState.Positive);
                        else
                            segments.SetSign(SignState.Negative);
                    }
                }
                else
                    segments.SetSign(SignState.None);
            }
            else
                isSuccessful = segments.SetNumericValue(null, false);

            // OR-combines the min/max validation result, so a failure flag set earlier in the
            // operation is kept.
            context.OperationResult |= Parent.RaiseSegmentsMaxMinValidateEvnet(true);

            if (isSuccessful)
            {
                CharPosition start = context.OriginalSelectionStart;
                CharPosition end = context.OriginalSelectionEnd;
                // If the text changed, the selection collapses to its end. When that end lies in
                // this field, it moves to the end of this field's text, which puts the caret after
                // the new fraction digits.
                if (context.OriginalText != target.Text)
                {
                    if (end.SegmentIndex == SegmentIndex)
                        end = new CharPosition(end.SegmentIndex, GetTextLength());
                    start = end;
                }
                target.SetSelection(start, end, false);
            }
        }

        /// <summary>
        /// Skips coercion while IsSyncing, so the value copied from the segment is taken as-is.
        /// </summary>
        private static object CoerceValueProperty(DependencyObject d, object baseValue)
        {
            NumberDecimalPartField field = d as NumberDecimalPartField;
            if (field != null && !field.IsSyncing)
                return field.CoerceValueCore(baseValue);
            return baseValue;
        }

        /// <summary>
        /// During an internal coerce or a sync, Value simply mirrors the segment's fraction.
        /// Otherwise the requested value is checked and then tried against the segments.
        /// </summary>
        private object CoerceValueCore(object baseValue)
        {
            if (IsInternalCoerce || IsSyncing)
            {
                if (NumberSegment == null)
                    return baseValue;
                return NumberSegment.Value;
            }

            decimal? value = (decimal?)baseValue;
            if (value != null)
            {
                if (Parent != null && !Parent.CanAcceptValue(value.Value))
                    return Value;
                // Rejected values keep the current Value. Examples: 0.5 is accepted; 1.5 (integer
                // part not zero) and -0.5 (negative) are rejected.
                if (value.Value < 0m || decimal.Truncate(value.Value) != 0m)
                    return Value;
            }

            // When the value does not come from the display and syncing is deferred, it is
            // accepted without touching the segments.
            if (!UsesDisplayValue && DefersValueSync)
                return value;

            if (value != Value && SegmentsExecutor != null)
            {
                // The value is applied inside a created context, so the code below can read the
                // context's result flags and its canceled state.
                OperationContext operation = SegmentsExecutor.CreateContext(true, true, true);
                decimal? result = value;
                // An exception from the callback is swallowed. In that case result keeps the
                // requested value, unless the context's flags mark a failure.
                try
                {
                    SegmentsExecutor.ExecuteInContext(
                        new OperationCallback((target, context) => { result = ApplyCoerce(target, operation, value); }), operation);
                }
                catch
                {
                }

                // A Fail flag turns the result into null. A canceled operation refreshes the input
                // status and keeps the old Value.
                if ((operation.OperationResult & OperationResult.Fail) == OperationResult.Fail)
                    result = null;
                if (!operation.Canceled)
                    return result;

                if (Editor != null)
                    Editor.UpdateInputStatus();
                else
                    UpdateInputStatus();
                return Value;
            }
            return baseValue;
        }

        /// <summary>
        /// Applies the value in the same way as ApplyValueChange. It returns the fraction the
        /// segments hold afterwards, which becomes the coerced Value.
        /// </summary>
        private decimal? ApplyCoerce(ActionTarget target, OperationContext operation, decimal? value)
        {
            SignedNumericEditor segments = target as SignedNumericEditor;
            bool isSuccessful = true;
            if (value != null)
            {
                decimal fraction = Math.Abs(value.Value) < 1m ? value.Value : 0m;
                decimal? integerValue = segments.IntegerPart.Value;
                isSuccessful = segments.SetNumericValue(fraction + (integerValue ?? 0m), false);
                if (isSuccessful)
                {
                    if (Parent.Value != null)
                    {
                        if (Parent.Value.Value >= 0m)
                            segments.SetSign(SignState.Positive);
                        else
                            segments.SetSign(SignState.Negative);
                    }
                }
                else
                    segments.SetSign(SignState.None);
            }
            else
                isSuccessful = segments.SetNumericValue(null, false);

            operation.OperationResult |= Parent.RaiseSegmentsMaxMinValidateEvnet(true);
            return segments.FractionPart.Value;
        }

        #endregion

        #region NumberDecimalPartField.cs

        #region Properties

        /// <summary>
        /// Null until MinDigits is first set. Once set, it boxes the value so that ApplyLocalDigits
        /// can reapply it after attaching, and ClearLocalDigits can drop it.
        /// </summary>
        private object _minDigits;
        /// <summary>
        /// 获取或设置最小小数位数。
        /// </summary>
        public int MinDigits
        {
            // With an editor attached, the segment's limit is the source of truth. Without one,
            // the stored value is returned, or 0 if nothing was stored.
            get
            {
                if (Editor != null)
                    return NumberSegment.MinDigits;
                else
                {
                    if (_minDigits != null)
                        return (int)GetBoxedValue(_minDigits);
                    return 0;
                }
            }

            // With an editor attached, the value must be between 0 and MaxDigits or an
            // ArgumentException is thrown. The stored copy records what the segment actually
            // accepted. Without an editor, the value is stored unchecked.
            set
            {
                if (_minDigits == null)
                    _minDigits = new object();
                if (Editor != null)
                {
                    if (value < 0 || value > MaxDigits)
                        throw new ArgumentException(SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument"
                            , nameof(MinDigits), value.ToString(), 0, MaxDigits), nameof(MinDigits));
                    SetDigitRange(value, MaxDigits);
                    SetBoxedValue(_minDigits, NumberSegment.MinDigits);
                    Parent.HandleTextCommit(nameof(MinDigits));
                }
                else
                    SetBoxedValue(_minDigits, value);

            }
        }
        /// <summary>
        /// Serialization hook by naming convention: MinDigits is written only when it is not 0.
        /// </summary>
        private bool ShouldSerializeMinDigits()
        {
            return MinDigits != 0;
        }

        /// <summary>
        /// Boxed MaxDigits kept in the same way as _minDigits; null means the default.
        /// </summary>
        private object _maxDigits;
        /// <summary>
        /// 获取或设置最大小数位数。
        /// </summary>
        [DefaultValue(27)]
        public int MaxDigits
        {
            // Without an editor and with nothing stored, this returns
            // SignedNumericEditor.MaxTotalDigits.
            get
            {
                if (Editor != null)
                    return NumberSegment.MaxDigits;
                else
                {
                    if (_maxDigits != null)
                        return (int)GetBoxedValue(_maxDigits);
                    return SignedNumericEditor.MaxTotalDigits;
                }
            }
            // With an editor attached, the value must be between MinDigits and MaxTotalDigits or
            // an ArgumentException is thrown.
            set
            {
                if (_maxDigits == null)
                    _maxDigits = new object();
                if (Editor != null)
                {
                    if (value < MinDigits || value > SignedNumericEditor.MaxTotalDigits)
                        throw new ArgumentException(SR.GetString("ArgumentOutOfRangeException.InvalidBoundArgument"
                            , nameof(MaxDigits), value.ToString(), MinDigits, SignedNumericEditor.MaxTotalDigits), nameof(MaxDigits));
                    SetDigitRange(MinDigits, value);
                    SetBoxedValue(_maxDigits, NumberSegment.MaxDigits);
                    Parent.HandleTextCommit(nameof(MaxDigits));
                }
                else
                    SetBoxedValue(_maxDigits, value);

            }
        }
        /// <summary>
        /// Compares against 27, the same number as the DefaultValue attribute.
        /// </summary>
        private bool ShouldSerializeMaxDigits()
        {
            return MaxDigits != 27;
        }
        #endregion

        #region Fields

        /// <summary>
        /// Null while detached, because Segment is null without an editor.
        /// </summary>
        internal FractionPartSegment NumberSegment
        {
            get { return Segment as FractionPartSegment; }
        }

        /// <summary>
        /// Stays true until SetDigitRange changes the maximum. ResetMaxDigits sets it back.
        /// </summary>
        private bool _untouched = true;

        internal bool UsingDefaultDigits
        {
            get { return _untouched; }
        }

        private bool _coerceSetValueNeeded;

        /// <summary>
        /// Set only around the Value write in SyncValueWithSegment. While it is set,
        /// CoerceValueProperty passes values through, and HandleValueChanged does not write back
        /// into the segments.
        /// </summary>
        internal bool IsSyncing
        {
            get
            {
                return _coerceSetValueNeeded;
            }
            set
            {
                _coerceSetValueNeeded = value;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// 构造函数。
        /// </summary>
        public NumberDecimalPartField()
        {
        }

        #endregion

        // Methods
        internal override bool HasLocalValue
        {
            get
            {
                // Counts either a set Text or a set Value as a local value.
                return IsValueSet(NumberField.TextProperty) ||
                        IsValueSet(NumberDecimalPartField.ValueProperty);
            }
        }

        /// <summary>
        /// Setting MaxDigits can clear the untouched flag through SetDigitRange, so the flag is
        /// restored afterwards.
        /// </summary>
        internal void ResetMaxDigits()
        {
            MaxDigits = SignedNumericEditor.MaxTotalDigits;
            _untouched = true;
        }

        /// <summary>
        /// The change test runs before the limits are applied; afterwards MaxDigits would already
        /// equal maxDigits. Example: with MaxDigits 27, a call with (0, 4) clears the flag, while a
        /// call with (2, 27) leaves it.
        /// </summary>
        internal void SetDigitRange(int minDigits, int maxDigits)
        {
            bool needUntouched = (maxDigits != MaxDigits);
            if (SegmentsExecutor != null)
            {
                SegmentsExecutor.ExecuteAction(
                    new OperationCallback((target, context) => ApplyDigitRange(target, minDigits, maxDigits)), false, true, false);
            }
            else
                NumberSegment.SetDigitLimits(minDigits, maxDigits);
            if (needUntouched)
                _untouched = false;
        }

        /// <summary>
        /// Sets the limits on the fraction segment, then clears the action flags of the edit host
        /// that is the target.
        /// </summary>
        private void ApplyDigitRange(ActionTarget target, int minDigits, int maxDigits)
        {
            NumberSegment.SetDigitLimits(minDigits, maxDigits);
            ((FieldEditHost)(object)target).ClearSegmentsActionFlags();
        }

        /// <summary>
        /// When the value does not come from the display, syncing is deferred, or the input is
        /// invalid, an internal coerce makes CoerceValueCore copy the segment value. Otherwise the
        /// segment value is written directly, but only if it differs.
        /// </summary>
        internal void SyncValueWithSegment()
        {
            if (!UsesDisplayValue || DefersValueSync || HasInvalidInput)
            {
                IsInternalCoerce = true;
                CoerceValue(ValueProperty);
                IsInternalCoerce = false;
            }
            else if (Parent != null)
            {
                decimal? value = Value;
                decimal? value2 = NumberSegment.Value;
                // Both checks are needed. For example, Value null and segment 0 have equal
                // GetValueOrDefault results but different HasValue, so the write still happens.
                if (value.GetValueOrDefault() != value2.GetValueOrDefault() || value.HasValue != value2.HasValue)
                {
                    IsSyncing = true;
                    Value = NumberSegment.Value;
                    IsSyncing = false;
                }
            }
        }

        internal override void OnAttached()
        {
            // Read before base.OnAttached, so this reflects whether Value was set while the field
            // was detached.
            bool hadValue = DependencyPropertyHelper.GetValueSource(this, ValueProperty).BaseValueSource != BaseValueSource.Default;
            base.OnAttached();

            if (hadValue)
            {
                // Applies the value stored while detached, composing it with the integer part
                // exactly as ApplyValueChange does.
                SignedNumericEditor segments = Editor.Segments as SignedNumericEditor;
                decimal? value = Value;
                bool isSuccessful = true;
                if (value != null)
                {
                    decimal fraction = Math.Abs(value.Value) < 1m ? value.Value : 0m;
                    decimal? integerValue = segments.IntegerPart.Value;
                    isSuccessful = segments.SetNumericValue(fraction + (integerValue ?? 0m), false);
                    if (isSuccessful)
                    {
                        if (Parent.Value != null)
                        {
                            if (Parent.Value.Value >= 0m)
                                segments.SetSign(SignState.Positive);
                            else
                                segments.SetSign(SignState.Negative);
                        }
                    }
                    else
                        segments.SetSign(SignState.None);
                }
                else
                    isSuccessful = segments.SetNumericValue(null, false);
            }

            // Copies the segment's formatted text into Text.
            if (Text != NumberSegment.Text)
                TextInternal = NumberSegment.Text;

            // When the fraction text is empty, the separator field at index 2 gets its text
            // refreshed from its own segment.
            if (string.IsNullOrEmpty(Text))
            {
                NumberDecimalSeparatorField decimalSeparator = Parent.GetField(2) as NumberDecimalSeparatorField;
                if (decimalSeparator.Segment != null
                    && decimalSeparator.PresentedText != decimalSeparator.Segment.Text)
                {
                    decimalSeparator.TextInternal = decimalSeparator.Segment.Text;
                }
            }
        }

        /// <summary>
        /// Reapplies the digit limits stored while detached. A missing minimum defaults to 0 and a
        /// missing maximum to 27.
        /// </summary>
        internal override void ApplyLocalDigits()
        {
            base.ApplyLocalDigits();

            object defaultMinDigits = null;
            if (_minDigits != null)
                defaultMinDigits = GetBoxedValue(_minDigits);

            object defaultMaxDigits = null;
            if (_maxDigits != null)
                defaultMaxDigits = GetBoxedValue(_maxDigits);

            int newMaxValue;
            int newMinValue;

            if (defaultMinDigits != null && defaultMaxDigits != null)
            {
                newMaxValue = (int)defaultMaxDigits;
                newMinValue = (int)defaultMinDigits;
            }
            else if (defaultMinDigits != null)
            {
                newMinValue = (int)defaultMinDigits;
                newMaxValue = 27;
            }
            else if (defaultMaxDigits != null)
            {
                newMaxValue = (int)defaultMaxDigits;
                newMinValue = 0;
            }
            else
            {
                newMaxValue = 27;
                newMinValue = 0;
            }

            // Raises the current maximum first, so the MinDigits check passes. Example: current
            // MaxDigits 2 with stored min 5 and max 10 becomes Max 27, then Min 5, then Max 10.
            // Without this step, setting MinDigits to 5 would throw.
            if (MaxDigits < newMinValue)
                MaxDigits = 27;

            MinDigits = newMinValue;
            MaxDigits = newMaxValue;

            NumberFieldsEditor range = Parent;
            // Skipped while the executor is processing flags; otherwise the separator field's text
            // is synced with its segment.
            if (!range.SegmentsActionExecutor.FlagProcessing)
            {
                NumberFieldCollection fields = range.Fields as NumberFieldCollection;
                if (fields != null)
                {
                    NumberDecimalSeparatorField decimalSeparator = fields.SeparatorField;
                    if (decimalSeparator.Segment != null
                        && decimalSeparator.TextInternal != decimalSeparator.Segment.Text)
                        decimalSeparator.TextInternal = decimalSeparator.Segment.Text;
                }
            }
        }

        /// <summary>
        /// Dropping both boxes makes the next ApplyLocalDigits fall back to 0 and 27.
        /// </summary>
        internal override void ClearLocalDigits()
        {
            base.ClearLocalDigits();
            _minDigits = null;
            _maxDigits = null;
        }

        /// <summary>
        /// Reports full only when the segment status is Full and the text already has MaxDigits
        /// characters. Example: MaxDigits 3 with text 125 counts as full.
        /// </summary>
        internal override bool IsFullyEntered()
        {
            if (Editor == null)
                return false;
            if (Segment == null)
                return true;
            return (Segment.Status == SegmentStatus.Full)
                && ((Segment as FractionPartSegment).MaxDigits == Segment.Text.Length);
        }

        /// <summary>
        /// Restores the default limits of 0 and 27 and returns the selection to the segment's
        /// default position.
        /// </summary>
        internal override void ResetSegment()
        {
            base.ResetSegment();
            if (NumberSegment != null)
            {
                FractionPartSegment decimalPart = NumberSegment;
                decimalPart.MinDigits = 0;
                decimalPart.MaxDigits = 27;
                decimalPart.SetSelection(decimalPart.DefaultSelection, decimalPart.DefaultSelection);
            }
        }

        internal override void ClearLocalValue()
        {
            Field.ResetLocalValue(this, NumberDecimalPartField.ValueProperty);
        }

        internal void ResetToDefault()
        {
            ResetMaxDigits();
        }

        /// <summary>
        /// True only when the parent's fields and UI scope are active and DisplayText is not empty.
        /// </summary>
        internal override bool IsTextInputActive
        {
            get
            {
                if (Parent != null && Parent.FieldsActive && Parent.UiScope.IsActive)
                {
                    string text = DisplayText;
                    if (string.IsNullOrEmpty(text))
                        return false;
                    return true;
                }
                return false;
            }
        }

        internal decimal StoredDecimal
        {
            get { return _storedDecimal; }
            set { _storedDecimal = value; }
        }

        /// <summary>
        /// Puts the current culture's decimal separator in front of the digits and parses the
        /// result. Example: with a period separator, digits 25 become .25, which is 0.25. If
        /// parsing fails, this falls back to Value, or to 0 when Value is null.
        /// </summary>
        internal decimal ParsedDecimalValue
        {
            get
            {
                string digits = DisplayText ?? string.Empty;
                string separator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                string text = separator + digits;
                decimal result;
                if (decimal.TryParse(text, out result))
                    return result;
                if (Value == null)
                    return 0m;
                return Value.Value;
            }
        }

        /// <summary>
        /// When pending text is longer than Text, its extra tail is appended; Text 12 with pending
        /// 1234 gives 1234. The result is then cut so that fraction length plus the integer field's
        /// DisplayDigitCount does not exceed MaxTotalDigits.
        /// </summary>
        internal string DisplayText
        {
            get
            {
                string pending = _pendingText ?? string.Empty;
                string text = Text ?? string.Empty;
                if (pending.Length > text.Length)
                {
                    text += pending.Substring(text.Length);
                    if (Parent == null || Parent.Fields.Count < 2)
                        return text;
                    NumberIntegerPartField integerPart = Parent.Fields[1] as NumberIntegerPartField;
                    if (integerPart == null)
                        return text;
                    if (text.Length + integerPart.DisplayDigitCount > SignedNumericEditor.MaxTotalDigits)
                        text = text.Substring(0, SignedNumericEditor.MaxTotalDigits - integerPart.DisplayDigitCount);
                }
                return text;
            }
            // Sets only the pending text; the getter merges it with Text.
            set
            {
                _pendingText = value;
            }
        }

        /// <summary>
        /// Length of whichever is longer, the pending text or Text.
        /// </summary>
        internal int PendingTextLength
        {
            get
            {
                string pending = _pendingText ?? string.Empty;
                string text = Text ?? string.Empty;
                return Math.Max(pending.Length, text.Length);
            }
        }

        /// <summary>
        /// While input is active and DisplayText runs past the segment's current length, the extra
        /// length is measured against Text.
        /// </summary>
        internal override int PendingLengthDelta
        {
            get
            {
                if (IsTextInputActive && DisplayText != null && DisplayText.Length > Segment.CurrentLength)
                    return DisplayText.Length - Text.Length;
                return base.PendingLengthDelta;
            }
        }

        /// <summary>
        /// Null while detached; this is why most members check Editor first.
        /// </summary>
        internal override ISegment Segment
        {
            get
            {
                if (Editor != null)
                    return SegmentList.FractionPart;
                return null;
            }
        }

        internal override bool IsInputable
        {
            get { return true; }
        }

        internal override CellEditorVisual CreateEditState()
        {
            return new DecimalPartFieldState(this);
        }

        /// <summary>
        /// During IME composition the base refresh runs unchanged. While input is active, the text
        /// shown includes pending characters.
        /// </summary>
        internal override void RefreshDisplayText()
        {
            string oldText = PresentedText;
            if (Editor != null && Editor.IsInIMEProcessing)
            {
                base.RefreshDisplayText();
                return;
            }

            if (IsTextInputActive && Parent.UiScope.IsActive)
                PresentedText = DisplayText;
            else
                base.RefreshDisplayText();

            // When the presented text did not change, the visual is refreshed explicitly.
            if (PresentedText == oldText && Visual != null)
                Visual.Refresh();

            if (Parent != null)
            {
                // An empty fraction segment makes the separator field at index 2 update its text.
                NumberDecimalSeparatorField decimalSeparator = Parent.Fields[2] as NumberDecimalSeparatorField;
                if (decimalSeparator != null && Segment.CurrentLength == 0)
                    decimalSeparator.UpdateText();
            }
        }

        /// <summary>
        /// Does nothing while the GcNumber is loading its layout. Otherwise it applies a value
        /// stored while detached, and for a local value it marks HasFieldBinding and makes sure
        /// Value and Text are set.
        /// </summary>
        internal override void SyncValueFromProperty()
        {
            if (Editor != null && !(Editor.UiScope as GcNumber).IsLoadingLayout)
            {
                if (HasLocalValue || !(Editor.UiScope as GcNumber).UseFieldValue)
                {
                    object storedValue;
                    bool hasStored = TryGetStoredValue(ValueProperty, out storedValue);
                    if (HasLocalValue)
                    {
                        (Editor.UiScope as GcNumber).HasFieldBinding = true;
                        if (hasStored)
                        {
                            // Setting an equal value raises no change notification in WPF, so in
                            // that case the change handler is invoked directly.
                            if (Value != (decimal?)storedValue)
                                SetValue(ValueProperty, storedValue);
                            else
                                OnValuePropertyChanged(this, new DependencyPropertyChangedEventArgs(ValueProperty, null, storedValue));
                        }
                        if (!IsValueSet(ValueProperty))
                            SetValue(ValueProperty, Value);
                        if (!IsValueSet(NumberField.TextProperty))
                            SetValue(NumberField.TextProperty, Text);
                    }
                    else if (hasStored)
                    {
                        // Without a local value, a differing stored value is applied through
                        // coercion instead of being set.
                        if (Value != (decimal?)storedValue)
                        {
                            CoerceValue(ValueProperty);
                            return;
                        }
                        OnValuePropertyChanged(this, new DependencyPropertyChangedEventArgs(ValueProperty, null, storedValue));
                    }
                }
            }
        }

        /// <summary>
        /// When a selection starts at or before this field and ends in a later segment, the pending
        /// tail from SelectionStart to the end of DisplayText counts as selected.
        /// </summary>
        internal override int SelectedPendingLength
        {
            get
            {
                if (IsTextInputActive && Editor.SelectionLength > 0)
                {
                    CharPosition start = Editor.Segments.SelectionStart < Editor.Segments.SelectionEnd
                        ? Editor.Segments.SelectionStart : Editor.Segments.SelectionEnd;
                    CharPosition end = Editor.Segments.SelectionStart > Editor.Segments.SelectionEnd
                        ? Editor.Segments.SelectionStart : Editor.Segments.SelectionEnd;
                    if (start.SegmentIndex <= SegmentIndex && end.SegmentIndex > SegmentIndex)
                        return DisplayText.Length - SelectionStart;
                }
                return base.SelectedPendingLength;
            }
        }

        /// <summary>
        /// Builds the text passed to the IME: segment text before the selection, then the input if
        /// this is the current input field, then segment text after the selection, then the pending
        /// tail. Example: segment 12, pending and DisplayText 1234, no selection, and input 5 at
        /// position 2 give 12534.
        /// </summary>
        internal override string GetTextForIme(string input)
        {
            if (!IsTextInputActive || string.IsNullOrEmpty(_pendingText) || !Editor.IsInIMEProcessing)
                return base.GetTextForIme(input);

            StringBuilder builder = new StringBuilder();
            string pending = _pendingText;
            int remaining = Math.Min(pending.Length, DisplayText.Length) - Segment.CurrentLength + SelectionLength;
            builder.Append(Segment.Text.Substring(0, SelectionStart));
            if (ReferenceEquals(this, Editor.CurrentInputField))
                builder.Append(input);
            builder.Append(Segment.Text.Substring(Math.Min(Segment.Text.Length, SelectionStart + SelectionLength)));
            if (remaining > 0)
                builder.Append(pending.Substring(pending.Length - remaining));
            return builder.ToString();
        }

        internal override void RebuildPendingRanges()
        {
            PendingRanges.Clear();
            if (!IsTextInputActive || string.IsNullOrEmpty(_pendingText))
                return;

            // The run covers pending characters past the segment's current length, taken at the
            // end of PresentedText. Example: PresentedText 1234 with a segment length of 2 gives a
            // run starting at 2 with length 2.
            int length = Math.Min(_pendingText.Length, DisplayText.Length) - Segment.CurrentLength;
            if (Editor.IsInIMEProcessing)
                length += SelectionLength;
            if (length > 0)
                PendingRanges.Add(new DisplayTextRun(PresentedText.Length - length, length));
        }

        /// <summary>
        /// Digit counts are always written with the invariant culture. SpinIncrement is written
        /// only when IsValueSet reports it as set.
        /// </summary>
        internal override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement(nameof(NumberDecimalPartField));
            writer.WriteAttributeString(nameof(MinDigits), MinDigits.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString(nameof(MaxDigits), MaxDigits.ToString(CultureInfo.InvariantCulture));
            if (IsValueSet(SpinIncrementProperty))
                writer.WriteAttributeString(nameof(SpinIncrement), SpinIncrement.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Attributes go through the public setters in document order, so with an editor attached
        /// the range checks apply against the limits current at that moment. Unknown attributes are
        /// ignored.
        /// </summary>
        internal override void ReadXml(XmlReader reader)
        {
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    switch (reader.Name)
                    {
                        case nameof(MinDigits):
                            MinDigits = int.Parse(reader.Value);
                            break;
                        case nameof(MaxDigits):
                            MaxDigits = int.Parse(reader.Value);
                            break;
                        case nameof(SpinIncrement):
                            SpinIncrement = int.Parse(reader.Value);
                            break;
                    }
                } while (reader.MoveToNextAttribute());
            }
        }

        #endregion

        #region NumberDecimalPartField.Spinnable.cs

        /// <summary>
        /// 获取或设置每次 Spin 的增量。
        /// </summary>
        public int SpinIncrement
        {
            // The stored value may come from inheritance or from CoerceSpinIncrement rather than
            // from this field.
            get { return (int)GetValue(SpinIncrementProperty); }
            set { SetValue(SpinIncrementProperty, value); }
        }

        /// <summary>
        /// 执行 SpinDown(向下移动 SpinIncrement/单步币值)。
        /// </summary>
        public void DoSpinDown()
        {
            DoSpinDown(SpinIncrement);
        }

        /// <summary>
        /// 按指定增量执行 SpinDown。
        /// </summary>
        public void DoSpinDown(int increment)
        {
            // No-op while detached or for a zero increment. Otherwise the editor runs the downward
            // spin for this field through the executor.
            if (Editor == null || increment == 0)
                return;

            if (SegmentsExecutor != null)
                SegmentsExecutor.ExecuteAction(
                    new OperationCallback((target, context) => Editor.PerformSpinByField(this, increment, false)), false, true, true);
        }

        /// <summary>
        /// 执行SpinUp(向上移动 SpinIncrement/单步币值)。
        /// </summary>
        public void DoSpinUp()
        {
            DoSpinUp(SpinIncrement);
        }

        /// <summary>
        /// 按指定增量执行 SpinUp。
        /// </summary>
        public void DoSpinUp(int increment)
        {
            // No-op while detached or for a zero increment. Otherwise the editor runs the upward
            // spin for this field through the executor.
            if (Editor == null || increment == 0)
                return;

            if (SegmentsExecutor != null)
                SegmentsExecutor.ExecuteAction(
                    new OperationCallback((target, context) => Editor.PerformSpinByField(this, increment, true)), false, true, true);
        }

        #region ISpinable

        void ISpinTarget.OnSpinned(int increment, bool actualSelection)
        {
            // Ignored while no editor is attached.
            if (Editor != null)
                PerformSpin(increment, actualSelection);
        }

        /// <summary>
        /// 进行Spin后按增减量调整小数部
        /// </summary>
        internal virtual void PerformSpin(int increment, bool actualSelection)
        {
            // Nothing happens when the increment is 0, the separator is hidden, or no fraction
            // digits are allowed.
            if (increment == 0 || !Parent.NumberSegments.Separator.IsShown)
                return;
            if (NumberSegment.MaxDigits <= 0)
                return;

            // The step size is increment divided by 10 raised to the segment length, with a
            // minimum length of 1. Example: with fraction 25 and increment 1 the step is 0.01;
            // with an empty segment it is 0.1.
            int digitLength = Math.Max(1, Segment.Length);
            decimal newValue = default;
            decimal? oldValue = Parent.Value;
            // The spin range is the parent's allowed range, narrowed by the editor-wide numeric
            // limits.
            decimal maxValue = Math.Min(Parent.MaxAllowedValue, NumberFieldsEditor.MaxNumericValue);
            decimal minValue = Math.Max(Parent.MinAllowedValue, NumberFieldsEditor.MinNumericValue);
            if (oldValue != null)
            {
                newValue = (decimal)oldValue;
                if (increment > 0)
                {
                    // At the maximum, an upward spin wraps to the minimum only when
                    // actualSelection is true; otherwise the spin is dropped.
                    if (newValue == maxValue) // iF newValue is maximal value, set to min value (spin around)
                    {
                        if (actualSelection)
                            newValue = minValue;
                        else
                            return;
                    }
                    else if ((newValue > maxValue) || (newValue < minValue))
                    {
                        newValue = minValue;
                    }
                    else
                    {
                        try
                        {
                            // The result is clamped to the range, and an overflow also ends at the
                            // maximum.
                            newValue += (decimal)increment / (decimal)Math.Pow(10, digitLength);
                            if (newValue > maxValue)
                                newValue = maxValue;
                            else if (newValue < minValue)
                                newValue = minValue;
                        }
                        catch (OverflowException)
                        {
                            newValue = maxValue;
                        }
                    }
                }
                else // increment < 0
                {
                    // This branch mirrors the upward case: at the minimum, the value wraps to the
                    // maximum only when actualSelection is true, and an out-of-range value jumps
                    // to the maximum.
                    if (newValue == minValue)
                    {
                        if (actualSelection)
                            newValue = maxValue;
                        else
                            return;
                    }
                    else if ((newValue < minValue) || (newValue > maxValue))
                    {
                        newValue = maxValue;
                    }
                    else
                    {
                        try
                        {
                            newValue += (decimal)increment / (decimal)Math.Pow(10, digitLength);
                            if (newValue < minValue)
                                newValue = minValue;
                            else if (newValue > maxValue)
                                newValue = maxValue;
                        }
                        catch (OverflowException)
                        {
                            newValue = minValue;
                        }
                    }
                }
            }
            else if (increment >= 0)
            {
                newValue = minValue;
            }
            else
            {
                newValue = maxValue;
            }

            // The selection end is saved before the new value rewrites the segment text.
            int oldSelectionEnd = Segment.SelectionEnd;
            Parent.NumberSegments.SetValue(newValue, true);

            // The caret goes back to the old selection end in segment 3, capped at the new segment
            // length.
            CharPosition newCurrentPosition = new CharPosition(3, Math.Min(Segment.Length, oldSelectionEnd));
            Parent.NumberSegments.SetSelection(newCurrentPosition, newCurrentPosition);
        }
        #endregion ISpinable
        #endregion

        #region NumberDecimalPartField.StaticFieldField.cs

        /// <summary>
        /// Command handler for SpinUp. It runs only for an attached, writable, enabled editor that
        /// allows spinning. An int parameter overrides the editor's Spin.Increment.
        /// </summary>
        internal static void SpinUpExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            if (sender is NumberDecimalPartField field)
            {
                if ((field.Editor != null) && (!field.Editor.ReadOnly) && (field.Editor.Enabled)
                    && (field.Editor.Spin.AllowSpin))
                {
                    field.DoSpinUp(args.Parameter == null ? field.Editor.Spin.Increment : (int)args.Parameter);
                }
            }
        }

        /// <summary>
        /// Command handler for SpinDown, with the same conditions and parameter rule as
        /// SpinUpExecuted.
        /// </summary>
        internal static void SpinDownExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            if (sender is NumberDecimalPartField field)
            {
                if ((field.Editor != null) && (!field.Editor.ReadOnly) && (field.Editor.Enabled)
                    && (field.Editor.Spin.AllowSpin))
                {
                    field.DoSpinDown(args.Parameter == null ? field.Editor.Spin.Increment : (int)args.Parameter);
                }
            }
        }

        /// <summary>
        /// Answers only unhandled queries from a spin target whose parameter is null or an int.
        /// When the editor allows spinning, the parent decides whether the spin is possible and the
        /// query is marked handled. Otherwise CanExecute is left as it was.
        /// </summary>
        internal static void SpinCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            if ((!args.Handled) && sender is ISpinTarget)
            {
                if ((args.Parameter == null) || args.Parameter is int)
                {
                    if (sender is NumberDecimalPartField decimalPart)
                    {
                        if ((decimalPart.Editor != null) && (!decimalPart.Editor.ReadOnly)
                            && (decimalPart.Editor.Enabled)
                            && (decimalPart.Editor.Spin.AllowSpin))
                        {
                            // Without a parameter, this uses the field's own SpinIncrement. The
                            // direction is up only when the command is
                            // FieldsEditingCommands.SpinUp.
                            args.CanExecute = decimalPart.Parent.CanSpinByField(decimalPart, (decimal)(args.Parameter == null ? decimalPart.SpinIncrement : (int)args.Parameter), args.Command == FieldsEditingCommands.SpinUp);
                            args.Handled = true;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
