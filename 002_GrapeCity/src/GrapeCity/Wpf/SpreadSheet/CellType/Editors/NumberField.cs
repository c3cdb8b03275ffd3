using System.Runtime.CompilerServices;
using System.Windows;
using GrapeCity.Windows.Views;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A field of a number editor (sign, integer part, separator, decimal part). Each shows one
    /// segment of the editor's signed number; property values set before the field joins an
    /// editor are kept and applied when it does.
    /// </summary>
    public abstract class NumberField : Field
    {
        // Values kept for a field until it is attached, keyed by the field's store objects.
        private static readonly ConditionalWeakTable<object, StrongBox<object>> storedValues = new ConditionalWeakTable<object, StrongBox<object>>();

        // Property values set while no editor was attached, applied on attach.
        private readonly System.Collections.Generic.Dictionary<DependencyProperty, object> _pendingValues = new System.Collections.Generic.Dictionary<DependencyProperty, object>();

        // True while the field's value is coerced from its segment.
        internal bool _isInternalCoerce;
        // True while the field copies its segment state (no property round trip).
        internal bool _gbx;
        // True while a default value must not be coerced from the segment.
        internal bool _isValueUpdating;

        static NumberField()
        {
        }

        #region Editor access

        internal NumberFieldsEditor Parent
        {
            get { return Editor as NumberFieldsEditor; }
        }

        internal NumberFieldsEditor _nc
        {
            get { return Editor as NumberFieldsEditor; }
        }

        internal NumberFieldsEditor _NumberField
        {
            get { return Editor as NumberFieldsEditor; }
        }

        internal FieldsEditor _ParentField
        {
            get { return Editor; }
        }

        /// <summary>
        /// The executor the field's changes run through; null while detached.
        /// </summary>
        internal SegmentActionExecutor SegmentsActionExecutor
        {
            get { return Editor == null ? null : Editor.SegmentsActionExecutor; }
        }

        internal SegmentActionExecutor _Editor
        {
            get { return SegmentsActionExecutor; }
        }

        /// <summary>
        /// The editor's signed number document; null while detached.
        /// </summary>
        internal SignedNumericEditor NumberSegments
        {
            get { return Editor == null ? null : Editor.Segments as SignedNumericEditor; }
        }

        internal SignedNumericEditor _Cell
        {
            get { return NumberSegments; }
        }

        internal System.Collections.Generic.List<DisplayTextRun> _SelectionRanges
        {
            get { return _selectionRanges; }
        }

        /// <summary>
        /// Attached to an editor.
        /// </summary>
        internal bool IsAttached
        {
            get { return Editor != null; }
        }

        /// <summary>
        /// Still being initialized (between BeginInit and EndInit).
        /// </summary>
        internal bool IsInitializing
        {
            get { return !IsInitialized; }
        }

        #endregion

        #region Stored and pending values

        internal static object GetStoredValue(object store)
        {
            StrongBox<object> box;
            return store != null && storedValues.TryGetValue(store, out box) ? box.Value : null;
        }

        internal static void SetStoredValue(object store, object value)
        {
            if (store == null)
            {
                return;
            }
            storedValues.AddOrUpdate(store, new StrongBox<object>(value));
        }

        /// <summary>
        /// Whether the property has a locally set (or bound) value.
        /// </summary>
        internal bool IsLocalValueSet(DependencyProperty property)
        {
            return ReadLocalValue(property) != DependencyProperty.UnsetValue;
        }

        internal bool IsValueNotEqualDefault(DependencyProperty property)
        {
            return !Equals(GetValue(property), property.GetMetadata(GetType()).DefaultValue);
        }

        /// <summary>
        /// Keeps a value set while detached, to apply once attached.
        /// </summary>
        internal void KeepPendingValue(DependencyProperty property, object value)
        {
            _pendingValues[property] = value;
        }

        /// <summary>
        /// Takes a kept value out; false when none was kept.
        /// </summary>
        internal bool TakePendingValue(DependencyProperty property, out object value)
        {
            if (_pendingValues.TryGetValue(property, out value))
            {
                _pendingValues.Remove(property);
                return true;
            }
            return false;
        }

        internal bool TryGetPendingValue(DependencyProperty property, out object value)
        {
            return TakePendingValue(property, out value);
        }

        // The names the decimal part and the separator use for the same stores and flags.
        internal object GetBoxedValue(object store)
        {
            return GetStoredValue(store);
        }

        internal void SetBoxedValue(object store, object value)
        {
            SetStoredValue(store, value);
        }

        internal void StoreLocalValue(DependencyProperty property, object value)
        {
            KeepPendingValue(property, value);
        }

        internal void StorePendingValue(DependencyProperty property, object value)
        {
            KeepPendingValue(property, value);
        }

        internal bool TryGetStoredValue(DependencyProperty property, out object value)
        {
            return TakePendingValue(property, out value);
        }

        internal bool IsValueSet(DependencyProperty property)
        {
            return IsLocalValueSet(property);
        }

        internal bool IsPropertySet(DependencyProperty property)
        {
            return IsLocalValueSet(property);
        }

        internal bool IsInternalCoerce
        {
            get { return _isInternalCoerce; }
            set { _isInternalCoerce = value; }
        }

        internal bool IsValueUpdating
        {
            get { return _isValueUpdating; }
            set { _isValueUpdating = value; }
        }

        internal bool HasInvalidInput
        {
            get { return _gbx; }
            set { _gbx = value; }
        }

        internal bool UsesDisplayValue
        {
            get { return IsAttached; }
        }

        internal bool DefersValueSync
        {
            get { return IsInitializing; }
        }

        internal SegmentActionExecutor SegmentsExecutor
        {
            get { return SegmentsActionExecutor; }
        }

        internal SignedNumericEditor SegmentList
        {
            get { return NumberSegments; }
        }

        internal System.Collections.Generic.List<DisplayTextRun> PendingRanges
        {
            get { return _selectionRanges; }
        }

        internal CellEditorVisual Visual
        {
            get { return _visual; }
        }

        /// <summary>
        /// The text on show.
        /// </summary>
        internal string PresentedText
        {
            get { return DisplayText; }
            set { DisplayText = value; }
        }

        /// <summary>
        /// The field's place among the editor's fields, which is its segment's index; -1 while
        /// detached.
        /// </summary>
        internal int SegmentIndex
        {
            get { return Editor == null || !Editor.HasFields ? -1 : Editor.Fields.IndexOf(this); }
        }

        internal int SegmentIndexAnchor
        {
            get { return SegmentIndex; }
        }

        /// <summary>
        /// Shows the segment's text again after an operation was refused while detached.
        /// </summary>
        internal void RestoreDisplayText()
        {
            RefreshDisplayText();
        }

        /// <summary>
        /// The static constructors of the field classes call these so the base metadata exists
        /// before they add their own.
        /// </summary>
        internal static void EnsureClassRegistered()
        {
        }

        internal static void EnsureStaticInitialized()
        {
        }

        internal static void EnsureBaseInitialized()
        {
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Once attached the field takes its kept settings into its segment and applies the
        /// property values set before.
        /// </summary>
        internal override void OnAttached()
        {
            base.OnAttached();
            LoadLocalSettings();
            SyncDependencyProperties();
        }

        internal override void OnDetach()
        {
            ResetSegmentDefaults();
            base.OnDetach();
        }

        internal virtual bool HasBoundValue
        {
            get { return HasLocalValue; }
        }

        internal new virtual bool HasLocalValue
        {
            get { return IsLocalValueSet(TextProperty); }
        }

        internal virtual void LoadLocalSettings()
        {
            ApplyLocalDigits();
        }

        internal virtual void ApplyLocalDigits()
        {
        }

        internal virtual void ClearLocalSettings()
        {
            ClearLocalDigits();
        }

        internal virtual void ClearLocalDigits()
        {
        }

        /// <summary>
        /// Whether the segment is filled up to its digits.
        /// </summary>
        internal virtual bool IsSegmentComplete()
        {
            return IsFullyEntered();
        }

        internal virtual bool IsFullyEntered()
        {
            return Segment == null || Segment.Status == GrapeCity.Windows.Text.SegmentStatus.Full;
        }

        internal virtual void ResetSegmentDefaults()
        {
            ResetSegment();
        }

        internal virtual void ResetSegment()
        {
        }

        internal virtual void ClearFieldValue()
        {
            ClearLocalValue();
        }

        internal virtual void ClearLocalValue()
        {
            ClearValue(TextProperty);
        }

        internal virtual void SyncDependencyProperties()
        {
            SyncValueFromProperty();
        }

        internal virtual void SyncValueFromProperty()
        {
            RefreshSeparator();
        }

        internal virtual void RefreshSeparator()
        {
        }

        #endregion

        #region Display

        internal override CellEditorVisual CreateVisual()
        {
            return CreatePeer();
        }

        internal virtual CellEditorVisual CreatePeer()
        {
            return CreateEditState();
        }

        internal virtual CellEditorVisual CreateEditState()
        {
            return CreateState();
        }

        internal virtual CellEditorVisual CreateState()
        {
            return null;
        }

        internal override bool HasActiveText
        {
            get { return IsTextInputActive; }
        }

        internal virtual bool IsTextInputActive
        {
            get { return IsSeparatorActive; }
        }

        internal virtual bool IsSeparatorActive
        {
            get { return false; }
        }

        internal override int ExtraTextLength
        {
            get { return PendingLengthDelta; }
        }

        internal virtual int PendingLengthDelta
        {
            get { return 0; }
        }

        internal override int SelectionLengthOffset
        {
            get { return SelectedPendingLength; }
        }

        internal virtual int SelectedPendingLength
        {
            get { return SelectionLength; }
        }

        internal override string GetImeText(string input)
        {
            return GetTextForIme(input);
        }

        internal virtual string GetTextForIme(string input)
        {
            return base.GetImeText(input);
        }

        internal override void RebuildSegmentRanges()
        {
            RebuildPendingRanges();
        }

        internal virtual void RebuildPendingRanges()
        {
            base.RebuildSegmentRanges();
        }

        internal override void OnPropertyUpdated(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyUpdated(e);
            OnDependencyChanged(e);
        }

        internal virtual void OnDependencyChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion
    }
}

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Where the decimal part stands among the fields of a number editor.
    /// </summary>
    internal static class NumberFieldIndex
    {
        public const int DecimalPart = 3;
    }
}
