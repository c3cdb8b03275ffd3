/*
 * Implements a mask input field whose accepted characters come from a pattern. A MaskedSegment,
 * built with a filter from CharacterFilterFactory and bounded by MinLength and MaxLength, stores
 * the entered characters, and the dependency property callbacks keep it in step. The field also
 * keeps a UserInput string. While IsEditingPattern holds, ComposedText lays that input over the
 * segment positions not yet entered and records them in FilledPositions. UpdateSegmentText,
 * ComposeImeText and RebuildSelectionRanges use that composed text for display, IME composition
 * and highlighting, and CommitPattern writes it into the segment buffer. EndInit and OnAttached
 * reapply AutoConvert, PromptChar and Text once styles and the editor are in place.
 */
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using GrapeCity.Windows.Text;
using GrapeCity.Windows.Text.Filters;
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Collections.Generic;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Represents a formatting string item used in <see cref="GcMask"/> objects.
    /// </summary>
    [DesignTimeVisible(false)]
    public sealed partial class MaskPatternField : MaskField
    {
        /// <summary>
        /// Created in each constructor before any property is assigned, because the change
        /// callbacks write into it.
        /// </summary>
        private MaskedSegment _segment;
        /// <summary>
        /// Text assigned through UserInput; null until first set, and setting it never touches the
        /// segment.
        /// </summary>
        private string _userInput;
        /// <summary>
        /// Created on first use by FilledPositions; each ComposedText read rebuilds its contents.
        /// </summary>
        private List<int> _filledPositions;

        #region Static members

        /// <summary>
        /// Runs the shared MaskField initialization first, then registers this type's properties.
        /// </summary>
        static MaskPatternField()
        {
            MaskField.StaticInitialize();

            Type type = typeof(MaskPatternField);

            // Reuses GcMask's AutoConvert identifier with Inherits, so a field without its own
            // value can take the mask's value; the default is true.
            AutoConvertProperty =
                GcMask.AutoConvertProperty.AddOwner(
                    type,
                    new FrameworkPropertyMetadata(
                        true,
                        FrameworkPropertyMetadataOptions.Inherits,
                        AutoConvertPropertyChangedCallback,
                        AutoConvertCoerceValueCallback));

            // Defaults to 65535, the largest value ValidateLength accepts.
            MaxLengthProperty =
                DependencyProperty.Register(
                    "MaxLength",
                    typeof(int),
                    type,
                    new PropertyMetadata(
                        (int)ushort.MaxValue,
                        MaxLengthPropertyChangedCallback,
                        MaxLengthCoerceValueCallback),
                    MaxLengthValidateValueCallback);

            // Defaults to 1, matching the segment the default constructor creates.
            MinLengthProperty =
                DependencyProperty.Register(
                    "MinLength",
                    typeof(int),
                    type,
                    new PropertyMetadata(
                        1,
                        MinLengthPropertyChangedCallback),
                    MinLengthValidateValueCallback);

            // Defaults to an empty string; the default constructor throws if the factory cannot
            // build a filter for it.
            PatternProperty =
                DependencyProperty.Register(
                    "Pattern",
                    typeof(string),
                    type,
                    new PropertyMetadata(
                        string.Empty,
                        PatternPropertyChangedCallback,
                        PatternCoerceValueCallback),
                    PatternValidateValueCallback);

            // AffectsMeasure and AffectsArrange make a prompt character change trigger a new
            // layout pass.
            PromptCharProperty =
                GcMask.PromptCharProperty.AddOwner(
                    type,
                    new FrameworkPropertyMetadata(
                        '_',
                        FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.Inherits,
                        PromptCharPropertyChangedCallback,
                        PromptCharCoerceValueCallback));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MaskPatternField"/> class.
        /// </summary>
        public MaskPatternField()
        {
            // An empty pattern must yield a filter; without one the field cannot be built, so
            // construction fails.
            CharacterFilter filter = CreateFilter(string.Empty);
            if (filter == null)
            {
                throw new ArgumentException("Can not create pattern");
            }
            // Lengths 1 and 65535 match the MinLength and MaxLength property defaults.
            _segment = new MaskedSegment(1, ushort.MaxValue, filter);
            _segment.AutoConvert = AutoConvert;

            // While _isSettingText is true, CoerceInput returns the segment text, and each
            // CoerceValue reruns that property's coercion against its default; for example,
            // MaxLength 65535 is checked against MinLength and the segment's MinimumLength.
            _isSettingText = true;

            CoerceValue(PatternProperty);
            CoerceValue(PromptCharProperty);
            CoerceValue(MaxLengthProperty);
            CoerceValue(MinLengthProperty);

            _isSettingText = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MaskPatternField"/> class.
        /// </summary>
        /// <param name="pattern">The pattern character string.</param>
        /// <param name="minLength">Minimum input length.</param>
        /// <param name="maxLength">Maximum input length.</param>
        public MaskPatternField(string pattern, int minLength, int maxLength)
        {
            // Checks run in order: null pattern, negative lengths, minLength above maxLength, then
            // maxLength above 65535. For example, (pattern, 3, 2) fails the third check.
            if (pattern == null)
            {
                throw new ArgumentNullException("pattern");
            }

            if (minLength < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "minLength",
                    SR.GetString("ArgumentOutOfRangeException.InvalidLowBoundArgument", "minLength", minLength.ToString(), 0));
            }

            if (maxLength < 0)
            {
                throw new ArgumentOutOfRangeException(
                    "maxLength",
                    SR.GetString("ArgumentOutOfRangeException.InvalidLowBoundArgument", "maxLength", maxLength.ToString(), 0));
            }

            if (minLength > maxLength)
            {
                throw new ArgumentException(SR.GetString("MaskPatternField.MaskPatternField"));
            }

            if (maxLength > ushort.MaxValue)
            {
                throw new ArgumentOutOfRangeException(
                    "maxLength",
                    SR.GetString("ArgumentOutOfRangeException.InvalidHighBoundArgument", "maxLength", maxLength.ToString(), ushort.MaxValue));
            }

            CharacterFilter filter = CreateFilter(pattern);
            if (filter == null)
            {
                throw new ArgumentException("Can not create pattern");
            }
            // The segment starts with the validated lengths, so the property assignments below
            // find it consistent.
            _segment = new MaskedSegment(minLength, maxLength, filter);
            _segment.AutoConvert = AutoConvert;

            // Each assignment runs its change callback, which writes the same value back into the
            // segment. MaxLength is set before MinLength, so MinLength's callback re-coerces the
            // MaxLength already set.
            Pattern = pattern;
            MaxLength = maxLength;
            MinLength = minLength;
        }

        #endregion 

        #region MaskField dependency properties

        /// <summary>
        /// Gets or sets the minimum input length.
        /// </summary>
        public int MinLength
        {
            get { return (int)GetValue(MinLengthProperty); }
            set { SetValue(MinLengthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum input length.
        /// </summary>
        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether to automatically convert the input string to another case.
        /// </summary>
        public bool AutoConvert
        {
            get { return (bool)GetValue(AutoConvertProperty); }
            set { SetValue(AutoConvertProperty, value); }
        }

        /// <summary>
        /// Gets or sets the pattern.
        /// </summary>
        public string Pattern
        {
            get { return (string)GetValue(PatternProperty); }
            set { SetValue(PatternProperty, value); }
        }

        /// <summary>
        /// Gets or sets a character that will be displayed on unentered input characters in the pattern.
        /// </summary>
        public char PromptChar
        {
            get { return (char)GetValue(PromptCharProperty); }
            set { SetValue(PromptCharProperty, value); }
        }

        #endregion

        #region MaskField override properties

        internal override ISegment Segment
        {
            get
            {
                return _segment;
            }
        }

        #endregion

        #region CellType Item override properties

        /// <summary>
        /// Always true, unlike the literal field.
        /// </summary>
        internal override bool IsInputable
        {
            get { return true; }
        }

        #endregion

        #region User input

        internal string UserInput
        {
            get
            {
                return _userInput;
            }
            set
            {
                if (_userInput != value)
                {
                    _userInput = value;
                }
            }
        }

        #endregion

        #region MaskEditor

        /// <summary>
        /// Gets a value indicating whether the pattern is being edited with user input.
        /// </summary>
        internal override bool IsEditingPattern
        {
            // True only when a MaskEditor exists, the segment has no pending state, both the
            // editor's and this field's UserInput are non-empty, and the editor itself reports
            // IsEditingPattern.
            get
            {
                if (MaskEditor != null)
                {
                    if (_segment.HasPendingState())
                    {
                        return false;
                    }

                    if (string.IsNullOrEmpty(MaskEditor.UserInput))
                    {
                        return false;
                    }

                    if (string.IsNullOrEmpty(UserInput))
                    {
                        return false;
                    }

                    return MaskEditor.IsEditingPattern;
                }
                return false;
            }
        }

        /// <summary>
        /// An index outside the buffer counts as not entered. For a two-character buffer whose
        /// second character is FillChar, index 0 gives true, while indexes 1 and 2 give false.
        /// </summary>
        private bool ContainsContentChar(int index)
        {
            StringBuilder text = _segment.Buffer;
            // if the index out of range of text
            if (index < 0 || index >= text.Length)
            {
                // return false means not enter in this position
                return false;
            }
            // return true if a character is entered at the index
            return text[index] != MaskedSegment.FillChar;
        }

        /// <summary>
        /// Gets the segment text with the user input placed at the positions that are not yet filled.
        /// </summary>
        internal string ComposedText
        {
            get
            {
                // Null or empty UserInput is returned as is, leaving FilledPositions untouched;
                // callers use ?? string.Empty.
                string exportContent = UserInput;
                if (string.IsNullOrEmpty(exportContent))
                {
                    return exportContent;
                }
                // Input longer than the segment's MinimumLength is cut; for example, "12345" with
                // MinimumLength 3 becomes "123".
                if (exportContent.Length > _segment.MinimumLength)
                {
                    exportContent = exportContent.Substring(0, _segment.MinimumLength);
                }
                StringBuilder retVal = new StringBuilder(Segment.Text);
                // Limits the loop to the shortest of input, MinimumLength and segment text; with
                // input "123" and a two-character Segment.Text, only indexes 0 and 1 are examined.
                int minLength = Math.Min(Math.Min(exportContent.Length, _segment.MinimumLength), retVal.Length);
                // Reading this property resets FilledPositions, so FilledCharacterCount and
                // RebuildSelectionRanges depend on it having been read.
                FilledPositions.Clear();
                for (int i = 0; i < minLength; i++)
                {
                    // Only positions where the buffer has FillChar (or lies past its end) and the
                    // input character is not FillChar take the input. For example, a buffer with
                    // index 1 holding FillChar and input "XY" replaces only index 1 with 'Y',
                    // giving FilledPositions [1].
                    if (!ContainsContentChar(i) && exportContent[i] != MaskedSegment.FillChar)
                    {
                        retVal[i] = exportContent[i];
                        FilledPositions.Add(i);
                    }
                }
                return retVal.ToString();
            }
        }

        /// <summary>
        /// The positions that were filled from the user input.
        /// </summary>
        internal List<int> FilledPositions
        {
            get
            {
                if (_filledPositions == null)
                {
                    _filledPositions = new List<int>();
                }
                return _filledPositions;
            }
        }

        /// <summary>
        /// Pads UserInput to MinimumLength with FillChar and copies it over ActualText at the
        /// positions not yet entered. Returns Success whether or not anything was committed.
        /// </summary>
        internal OperationResult CommitPattern()
        {
            if (IsEditingPattern)
            {
                string exportContent = UserInput.PadRight(_segment.MinimumLength, MaskedSegment.FillChar);
                StringBuilder invalidText = new StringBuilder(ActualText);
                int minLength = Math.Min(exportContent.Length, invalidText.Length);
                for (int i = 0; i < minLength; i++)
                {
                    if (!ContainsContentChar(i))
                    {
                        invalidText[i] = exportContent[i];
                    }
                }
                // Replace the invalid string
                _segment.Buffer.Length = 0;
                _segment.Buffer.Insert(0, invalidText.ToString().TrimEnd(MaskedSegment.FillChar));
            }
            return OperationResult.Success;
        }

        /// <summary>
        /// Evaluation order matters: the ComposedText read in the condition rebuilds
        /// FilledPositions before its Count is checked.
        /// </summary>
        internal override int FilledCharacterCount
        {
            get
            {
                if (IsEditingPattern && ComposedText != null
                    && FilledPositions.Count > 0)
                {
                    return FilledPositions.Count;
                }
                return base.FilledCharacterCount;
            }
        }

        #endregion

        #region Create

        /// <summary>
        /// Returns null for patterns the factory cannot handle; both constructors throw in that
        /// case.
        /// </summary>
        private CharacterFilter CreateFilter(string pattern)
        {
            return CharacterFilterFactory.CreateFilter(pattern);
        }

        #endregion

        #region CellType Item  methods

        /// <summary>
        /// While text is being set, the segment's own text is returned, so Text stays equal to what
        /// the segment holds.
        /// </summary>
        internal override object CoerceInput(object value)
        {
            return _isSettingText ? Segment.Text : base.CoerceInput(value);
        }

        #endregion

        #region Framework overrides

        /// <summary>
        /// The method to activate the segment.
        /// </summary>
        /// <returns>True if edit is activated; otherwise false.</returns>
        public bool Activate()
        {
            // Delegates to BeginEdit and returns its result.
            return BeginEdit();
        }

        /// <summary>
        /// Called when initialization is complete.
        /// </summary>
        public override void EndInit()
        {
            // For AutoConvert and PromptChar coming from a local value, style or style trigger,
            // the change callback runs again with the current value as both old and new. This
            // pushes the value into the segment and recomputes the allowed or inherit flag from
            // the present source; other sources are left untouched.
            base.EndInit();

            // Reapply AutoConvert
            switch(DependencyPropertyHelper.GetValueSource(this, MaskPatternField.AutoConvertProperty).BaseValueSource)
            {
                case BaseValueSource.Style:
                case BaseValueSource.StyleTrigger:
                case BaseValueSource.Local:
                    AutoConvertPropertyChangedCallback(this, new DependencyPropertyChangedEventArgs(MaskPatternField.AutoConvertProperty, AutoConvert, AutoConvert));
                    break;

                default:
                    // No process
                    break;
            }

            // Reapply PromptChar
            switch(DependencyPropertyHelper.GetValueSource(this, MaskPatternField.PromptCharProperty).BaseValueSource)
            {
                case BaseValueSource.Style:
                case BaseValueSource.StyleTrigger:
                case BaseValueSource.Local:
                    PromptCharPropertyChangedCallback(this, new DependencyPropertyChangedEventArgs(MaskPatternField.PromptCharProperty, PromptChar, PromptChar));
                    break;

                default:
                    // No process
                    break;
            }
        }

        /// <summary>
        /// Coerces AutoConvert with _isSettingText raised, so an unset value can take the editor
        /// segments' AutoConvert; finally lowers the flag even if coercion throws.
        /// </summary>
        internal override void OnAttached()
        {
            _isSettingText = true;

            try
            {
                CoerceValue(AutoConvertProperty);
            }
            finally
            {
                _isSettingText = false;
            }

            // Update text after editor attached.
            if (Editor.UiScope.IsAttached && !Editor.UiScope.IsUpdatingLayout)
            {
                if (DependencyPropertyHelper.GetValueSource(this, MaskField.TextProperty).BaseValueSource != BaseValueSource.Default)
                {
                    string text = Text;

                    if (Segment.SetText(ref text) != OperationResult.Success)
                    {
                        Segment.Clear();
                    }
                }
            }

            // Runs after the segment has been updated from Text.
            base.OnAttached();
        }

        internal override CellEditorVisual CreateFieldVisual()
        {
            return new MaskFieldAccessor(this);
        }

        internal override void UpdateSegmentText()
        {
            // During IME processing the base behaviour always applies, and composed pattern text
            // is not shown.
            if (Editor != null && Editor.IsInIMEProcessing)
            {
                base.UpdateSegmentText();
                return;
            }
            // Both the field and the editor must be editing the pattern. The composed text then
            // becomes ActualText, and the mask's background and overlay are reset and its layout
            // and rendering invalidated.
            if (IsEditingPattern && MaskEditor.IsEditingPattern)
            {
                ActualText = ComposedText;
                if (Mask != null)
                {
                    Mask.ResetBackground();
                    Mask.ResetOverlay();
                    Mask.InvalidateMeasure();
                    Mask.InvalidateVisual();
                }
            }
            else
            {
                base.UpdateSegmentText();
            }
        }

        internal override string ComposeImeText(string input)
        {
            // Example: ComposedText "ABC", UserInput "xyz", selection start 1 and length 2, no
            // filled positions, giving "Ayz". If this is the current input field, inserting input
            // "q" at 1 gives "Aqyz".
            if (IsEditingPattern && MaskEditor.IsInIMEProcessing)
            {
                string text = ComposedText ?? string.Empty;
                bool isCurrentField = object.ReferenceEquals(MaskEditor.CurrentInputField, this);
                int start = SelectionStart;
                if (SelectionLength > 0 && !string.IsNullOrEmpty(UserInput))
                {
                    StringBuilder builder = new StringBuilder(text);
                    // Selected positions not yet filled from input take the input character; the
                    // loop stops at the end of the input or of the text.
                    for (int i = start; i < start + SelectionLength; i++)
                    {
                        if (i >= UserInput.Length || i >= builder.Length)
                        {
                            break;
                        }
                        if (!FilledPositions.Contains(i))
                        {
                            builder[i] = UserInput[i];
                        }
                    }
                    text = builder.ToString();
                }
                if (isCurrentField)
                {
                    // Math.Min keeps the insert position inside the text when the selection starts
                    // past its end.
                    text = text.Insert(Math.Min(text.Length, SelectionStart), input);
                }
                return text;
            }
            return base.ComposeImeText(input);
        }

        /// <summary>
        /// Ranges are cleared on every call and rebuilt only while IsEditingPattern holds. Each
        /// filled position becomes a one-character run.
        /// </summary>
        internal override void RebuildSelectionRanges()
        {
            SelectionRanges.Clear();
            if (IsEditingPattern)
            {
                string composedText = ComposedText ?? string.Empty;
                int offset = 0;
                if (MaskEditor.IsInIMEProcessing)
                {
                    if (object.ReferenceEquals(MaskEditor.CurrentInputField, this))
                    {
                        // For the field receiving IME input, the offset is how much longer
                        // ActualText is than the composed text, that is, the length of the
                        // inserted composition.
                        offset = ActualText.Length - composedText.Length;
                    }
                    if (SelectionLength > 0 && !string.IsNullOrEmpty(UserInput))
                    {
                        bool added = false;
                        // Selected positions still inside UserInput are added to FilledPositions,
                        // and the list is re-sorted only if something was added.
                        for (int i = SelectionStart; i < SelectionStart + SelectionLength; i++)
                        {
                            if (i >= UserInput.Length)
                            {
                                break;
                            }
                            if (!FilledPositions.Contains(i))
                            {
                                added = true;
                                FilledPositions.Add(i);
                            }
                        }
                        if (added)
                        {
                            FilledPositions.Sort();
                        }
                    }
                }
                for (int i = 0; i < FilledPositions.Count; i++)
                {
                    int position = FilledPositions[i];
                    // Positions at or after the selection start shift by the offset. For example,
                    // with ActualText length 6, composed length 4 and SelectionStart 1, position 3
                    // becomes a run at 5, while position 0 stays at 0.
                    if (position >= SelectionStart)
                    {
                        SelectionRanges.Add(new DisplayTextRun(position + offset, 1));
                    }
                    else
                    {
                        SelectionRanges.Add(new DisplayTextRun(position, 1));
                    }
                }
            }
        }

        #endregion
    }
}
