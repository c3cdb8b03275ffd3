using System;
using System.Windows;
using GrapeCity.Windows.Text;
using GrapeCity.Windows.Views;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A field of a <see cref="GcMask"/>: a literal or a pattern. Its text mirrors its segment in
    /// the mask's segment document; setting <see cref="Field.Text"/> sets the segment's text.
    /// </summary>
    public abstract class MaskField : Field
    {
        /// <summary>
        /// True while the field itself sets a value (its text from the segment, or values it
        /// coerces from the editor), so the change is not pushed back to the segment.
        /// </summary>
        internal bool _isSettingText;

        bool _isUpdatingText;
        bool _textGivenByUser;

        static MaskField()
        {
            TextProperty.OverrideMetadata(typeof(MaskField), new FrameworkPropertyMetadata(string.Empty, null, CoerceTextCallback));
        }

        /// <summary>
        /// Makes sure the metadata the mask fields share is registered before a derived field
        /// registers its own.
        /// </summary>
        internal static void StaticInitialize()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(MaskField).TypeHandle);
        }

        #region Properties

        /// <summary>
        /// The text on show: the segment's text, or the text being composed into it.
        /// </summary>
        internal string ActualText
        {
            get { return DisplayText; }
            set { DisplayText = value; }
        }

        /// <summary>
        /// The ranges of the shown text the field highlights.
        /// </summary>
        internal System.Collections.Generic.List<DisplayTextRun> SelectionRanges
        {
            get { return _selectionRanges; }
        }

        /// <summary>
        /// True while the field writes its segment's text into <see cref="Field.Text"/>.
        /// </summary>
        internal bool IsUpdatingText
        {
            get { return _isUpdatingText; }
        }

        /// <summary>
        /// The action executor of the editor the field is in, through which changes of the
        /// segment run as one edit; null while the field is in no editor.
        /// </summary>
        internal SegmentActionExecutor EditHost
        {
            get { return Editor == null ? null : Editor.SegmentsActionExecutor; }
        }

        internal MaskEditor MaskEditor
        {
            get { return Editor as MaskEditor; }
        }

        /// <summary>
        /// The visual that draws the field.
        /// </summary>
        internal CellEditorVisual Mask
        {
            get { return _visual; }
        }

        /// <summary>
        /// How many characters of the field are entered.
        /// </summary>
        internal virtual int FilledCharacterCount
        {
            get { return Segment == null ? 0 : Segment.CurrentLength; }
        }

        /// <summary>
        /// Whether the field shows a composition of the user's input over its pattern.
        /// </summary>
        internal virtual bool IsEditingPattern
        {
            get { return false; }
        }

        /// <summary>
        /// Whether a value comes from the field itself (set locally or by its style) rather than
        /// being taken over from the mask.
        /// </summary>
        internal static bool IsLocal(BaseValueSource source)
        {
            return source == BaseValueSource.Local || source == BaseValueSource.Style || source == BaseValueSource.StyleTrigger;
        }

        #endregion

        #region Text

        static object CoerceTextCallback(DependencyObject d, object baseValue)
        {
            return ((MaskField)d).CoerceInput(baseValue);
        }

        internal virtual object CoerceInput(object value)
        {
            return value ?? string.Empty;
        }

        internal override void OnPropertyUpdated(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyUpdated(e);
            if (e.Property == TextProperty && !_isUpdatingText)
            {
                OnPropertyChanged(e);
            }
        }

        /// <summary>
        /// Handles a change of the field's text from outside: the derived field sets its segment.
        /// </summary>
        internal new virtual void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            UpdateToPropertyFlags();
            if (!_isSettingText)
            {
                SetText((string)e.NewValue);
            }
        }

        /// <summary>
        /// Notes whether the text now on the field was given to it (locally or by a style)
        /// rather than taken from its segment; only given text is saved.
        /// </summary>
        internal void UpdateToPropertyFlags()
        {
            if (_isUpdatingText)
            {
                return;
            }
            _textGivenByUser = IsLocal(DependencyPropertyHelper.GetValueSource(this, TextProperty).BaseValueSource);
        }

        /// <summary>
        /// Whether a property is written when the field is saved: the text when it was given to
        /// the field, any other property when it is set locally.
        /// </summary>
        internal bool ShouldSerializeProperty(DependencyProperty property)
        {
            if (property == TextProperty)
            {
                return _textGivenByUser && ReadLocalValue(TextProperty) != DependencyProperty.UnsetValue;
            }
            return ReadLocalValue(property) != DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Sets the segment's text, as one edit of the editor when the field is in one; text the
        /// segment refuses throws.
        /// </summary>
        internal void SetText(string text)
        {
            ISegment segment = Segment;
            if (segment == null)
            {
                return;
            }
            string value = text ?? string.Empty;
            OperationResult result = OperationResult.Success;
            if (EditHost != null)
            {
                EditHost.Execute(new OperationCallback((target, context) =>
                {
                    result = segment.SetText(ref value);
                }), true, true, false);
            }
            else
            {
                result = segment.SetText(ref value);
            }
            if (result != OperationResult.Success)
            {
                throw new ArgumentException(SR.GetString("MaskPatternField.MaskPatternField"), "text");
            }
            SyncSegmentText();
            WriteSegmentTextBack();
        }

        /// <summary>
        /// Takes the segment's text into the shown text.
        /// </summary>
        internal virtual void SyncSegmentText()
        {
            if (Segment != null && ActualText != Segment.Text)
            {
                ActualText = Segment.Text;
            }
        }

        /// <summary>
        /// Writes the segment's text into <see cref="Field.Text"/> without handing it back to the
        /// segment.
        /// </summary>
        void WriteSegmentTextBack()
        {
            if (Segment == null || Text == Segment.Text)
            {
                return;
            }
            _isUpdatingText = true;
            _isSettingText = true;
            try
            {
                SetCurrentValue(TextProperty, Segment.Text);
            }
            finally
            {
                _isSettingText = false;
                _isUpdatingText = false;
            }
        }

        /// <summary>
        /// Shows the segment's text; a derived field may show a composition instead.
        /// </summary>
        internal virtual void UpdateSegmentText()
        {
            SyncSegmentText();
            WriteSegmentTextBack();
        }

        internal override void UpdateText()
        {
            UpdateSegmentText();
        }

        internal override void RefreshDisplayText()
        {
            if (Segment == null)
            {
                base.RefreshDisplayText();
                return;
            }
            SyncSegmentText();
        }

        /// <summary>
        /// The text shown while an IME composition is typed into the field.
        /// </summary>
        internal virtual string ComposeImeText(string input)
        {
            return base.GetImeText(input);
        }

        internal override string GetImeText(string input)
        {
            return ComposeImeText(input);
        }

        /// <summary>
        /// Rebuilds the highlighted ranges: the selection of the segment.
        /// </summary>
        internal virtual void RebuildSelectionRanges()
        {
            base.RebuildSegmentRanges();
        }

        internal override void RebuildSegmentRanges()
        {
            RebuildSelectionRanges();
        }

        #endregion

        #region Visual and activation

        internal virtual CellEditorVisual CreateFieldVisual()
        {
            return null;
        }

        internal override CellEditorVisual CreateVisual()
        {
            return CreateFieldVisual();
        }

        /// <summary>
        /// Puts the caret into the field; false when the field is in no editor or takes no input.
        /// </summary>
        internal bool BeginEdit()
        {
            if (Editor == null || !IsInputable || !Editor.HasFields)
            {
                return false;
            }
            Editor.ActiveField = this;
            ResetCaretPosition();
            return Editor.ActiveField == this;
        }

        #endregion
    }
}
