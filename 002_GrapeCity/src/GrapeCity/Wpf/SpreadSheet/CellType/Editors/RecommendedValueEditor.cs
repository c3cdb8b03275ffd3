/*
 * Renders one character box of the input owned by _y as a WPF TextBlock, with a selection
 * Rectangle over the same bounds. The box shows either the character typed at its position or,
 * when _y enables it, a dimmed recommended value. Each font property comes from an optional
 * override on this box, then from _y's font, then from a fixed default, and every change reapplies
 * the font and asks _y's presenter to measure or arrange again. ComputeDesiredSize derives a
 * missing width or height from one character measured in a per-thread TextBox and caches that size
 * in a static dictionary keyed by the font. Selection, focus, edit-mode, theme and state changes
 * all route to UpdateTextAppearance, which picks the foreground and opacity.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    internal class RecommendedValueEditor : CellEditorBase
    {
        /// <summary>
        /// Opacity given to recommended text while the box is not selected; the selected state and
        /// HideSelection reset it to 1.
        /// </summary>
        const double RecommendedOpacity = 0.382;

        #region Measure text box

        /// <summary>
        /// Each thread gets its own TextBox, because a WPF control can only be used on the thread
        /// that created it. MeasureTextBox creates it lazily, since the static constructor runs
        /// once and cannot fill a thread-static field for other threads.
        /// </summary>
        [ThreadStatic]

        private static TextBox _measureTextBox;

        #endregion // Measure text box
        /// <summary>
        /// A null value means no override, so EditorFontFamily falls back to _y's font family.
        /// </summary>
        private System.Windows.Media.FontFamily _fontFamily;
        /// <summary>
        /// The nullable font fields below follow the same rule: no value means the property is read
        /// from _y or from a fixed default.
        /// </summary>
        private double? _fontSize;
        private FontStretch? _fontStretch;
        private FontStyle? _fontStyle;
        private FontWeight? _fontWeight;
        /// <summary>
        /// Both visuals are created once per instance and reused by CreateVisuals, ArrangeVisuals
        /// and the appearance methods.
        /// </summary>
        private TextBlock _textBlock = new TextBlock();
        private Rectangle _selectionRect = new Rectangle();
        /// <summary>
        /// Set by UpdateContent when the TextBlock holds RecommendedText. UpdateTextAppearance and
        /// UpdateForeground read it to choose the dimmed opacity.
        /// </summary>
        private bool _showingRecommended;

        /// <summary>
        /// Creates the lock object before MeasureTextBox can lock on it. The size cache stays null
        /// until StoreCachedSize first creates it.
        /// </summary>
        static RecommendedValueEditor()
        {
            _sizeCache = null;
            _syncRoot = new object();
            System.Type type = typeof(RecommendedValueEditor);
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the font family of text in a cell.
        /// </summary>
        /// <value>A System.Windows.Media.FontFamily object that represents the font family of the text in a cell.</value>
        public System.Windows.Media.FontFamily EditorFontFamily
        {
            // Resolves the font family in three steps: the override, then _y's FontFamily, then
            // null when there is no owner. ApplyFont skips a null family and leaves the
            // TextBlock's own value in place.
            get
            {
                if (_fontFamily != null)
                {
                    return _fontFamily;
                }
                else if (_y != null)
                {
                    return _y.FontFamily;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Setting the same reference again does nothing; any other value becomes the
                // override and reapplies the font.
                if (value != _fontFamily)
                {
                    _fontFamily = value;
                    InvalidateEditor();
                }
            }
        }

        /// <summary>
        /// Gets or sets the font size of text in a cell.
        /// </summary>
        /// <value>A System.Double specifying the size of the font used to display the text in a cell.</value>
        public double EditorFontSize
        {
            get
            {
                // Falls back to _y.FontSize and, with no owner, to 11.
                if (_fontSize.HasValue)
                {
                    return _fontSize.Value;
                }
                else if (_y != null)
                {
                    return _y.FontSize;
                }
                else
                {
                    return 11;
                }
            }
            set
            {
                // With no override, any value goes through, even one equal to _y's size, and it
                // then becomes an explicit override.
                if (!_fontSize.HasValue || (_fontSize.HasValue && _fontSize.Value != value))
                {
                    // Zero or NaN clears the override, so the size again follows _y. A negative
                    // value also clears it and then throws, so the InvalidateEditor below is not
                    // reached.
                    if (value <= 0 || double.IsNaN(value))
                    {
                        _fontSize = null;
                        if (value < 0)
                        {
                            throw new ArgumentException(SR.GetString("ArgumentOutOfRangeException.InvalidLowBoundArgument", "FontSize", value, 0), "FontSize");
                        }
                    }
                    else
                    {
                        _fontSize = value;
                    }

                    InvalidateEditor();
                    // InvalidateEditor re-measures only when a box dimension is NaN. Arrange is
                    // invalidated here in every case so the text is placed again at the new size.
                    if (_y != null && _y._charBoxPresenter != null)
                    {
                        _y._charBoxPresenter.InvalidateArrange();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the font stretch of text in a cell.
        /// </summary>
        /// <value>A System.Windows.FontStretch that represents the font stretch of the text in a cell.</value>
        public FontStretch EditorFontStretch
        {
            get
            {
                if (_fontStretch.HasValue)
                {
                    return _fontStretch.Value;
                }
                else if (_y != null)
                {
                    return _y.FontStretch;
                }
                else
                {
                    return FontStretches.Normal;
                }
            }
            set
            {
                // Same rule as EditorFontSize: with no override any value is stored, otherwise
                // only a different value is stored.
                if (!_fontStretch.HasValue || (_fontStretch.HasValue && _fontStretch.Value != value))
                {
                    _fontStretch = value;
                    InvalidateEditor();
                    if (_y != null && _y._charBoxPresenter != null)
                    {
                        _y._charBoxPresenter.InvalidateArrange();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the font style of the text in a cell.
        /// </summary>
        /// <value>A System.Windows.FontStyle that represents the font style of the text in a cell.</value>
        public FontStyle EditorFontStyle
        {
            get
            {
                if (_fontStyle.HasValue)
                {
                    return _fontStyle.Value;
                }
                else if (_y != null)
                {
                    return _y.FontStyle;
                }
                else
                {
                    return FontStyles.Normal;
                }
            }
            set
            {
                // Follows the same set-then-invalidate pattern as EditorFontStretch.
                if (!_fontStyle.HasValue || (_fontStyle.HasValue && _fontStyle.Value != value))
                {
                    _fontStyle = value;
                    InvalidateEditor();
                    if (_y != null && _y._charBoxPresenter != null)
                    {
                        _y._charBoxPresenter.InvalidateArrange();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the font weight of text in a cell.
        /// </summary>
        /// <value>A System.Windows.FontWeight that represents the font weight of the text in a cell.</value>
        public FontWeight EditorFontWeight
        {
            get
            {
                if (_fontWeight.HasValue)
                {
                    return _fontWeight.Value;
                }
                else if (_y != null)
                {
                    return _y.FontWeight;
                }
                else
                {
                    return FontWeights.Normal;
                }
            }
            set
            {
                // Follows the same set-then-invalidate pattern as EditorFontStretch.
                if (!_fontWeight.HasValue || (_fontWeight.HasValue && _fontWeight.Value != value))
                {
                    _fontWeight = value;
                    InvalidateEditor();
                    if (_y != null && _y._charBoxPresenter != null)
                    {
                        _y._charBoxPresenter.InvalidateArrange();
                    }
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Resets the EditorFontFamily property to its default value.
        /// </summary>
        public void ClearFontFamilyOverride()
        {
            // Clearing makes the getter fall back to _y again, and InvalidateEditor pushes the
            // inherited font to the TextBlock.
            _fontFamily = null;
            InvalidateEditor();
        }

        /// <summary>
        /// Resets the EditorFontSize property to its default value.
        /// </summary>
        public void ClearFontSizeOverride()
        {
            _fontSize = null;
            InvalidateEditor();
        }

        /// <summary>
        /// Resets the EditorFontStretch property to its default value.
        /// </summary>
        public void ClearFontStretchOverride()
        {
            _fontStretch = null;
            InvalidateEditor();
        }

        /// <summary>
        /// Resets the EditorFontStyle property to its default value.
        /// </summary>
        public void ClearFontStyleOverride()
        {
            _fontStyle = null;
            InvalidateEditor();
        }

        /// <summary>
        /// Resets the EditorFontWeight property to its default value.
        /// </summary>
        public void ClearFontWeightOverride()
        {
            _fontWeight = null;
            InvalidateEditor();
        }

        /// <summary>
        /// Builds a fresh editor and copies the base state and the font overrides into it.
        /// </summary>
        internal override CellEditorBase Clone()
        {
            var clone = new RecommendedValueEditor();
            CopyStateTo(clone);
            return clone;
        }

        /// <summary>
        /// Copies only the overrides that are set, so any font this editor inherits stays inherited
        /// on the target. The values go through the target's setters, so its font is applied and
        /// its layout invalidated. The target is expected to be a RecommendedValueEditor.
        /// </summary>
        internal override void CopyStateTo(CellEditorBase a)
        {
            base.CopyStateTo(a);

            RecommendedValueEditor target = a as RecommendedValueEditor;
            if (this._fontFamily != null) target.EditorFontFamily = this.EditorFontFamily;
            if (this._fontSize.HasValue) target.EditorFontSize = this.EditorFontSize;
            if (this._fontStretch.HasValue) target.EditorFontStretch = this.EditorFontStretch;
            if (this._fontStyle.HasValue) target.EditorFontStyle = this.EditorFontStyle;
            if (this._fontWeight.HasValue) target.EditorFontWeight = this.EditorFontWeight;
        }

        #endregion

        #region Internal Methods

        internal override FrameworkElement[] CreateVisuals()
        {
            // Text is centered inside the TextBlock. Stretch alignments are mapped to Center
            // below, so the TextBlock keeps the size of its text and sits in the middle of the
            // box.
            _textBlock.TextAlignment = TextAlignment.Center;

            if (_horizontalAlignment == System.Windows.HorizontalAlignment.Stretch)
            {
                _textBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            }
            else
            {
                _textBlock.HorizontalAlignment = _horizontalAlignment;
            }
            if (_verticalAlignment == System.Windows.VerticalAlignment.Stretch)
            {
                _textBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            }
            else
            {
                _textBlock.VerticalAlignment = _verticalAlignment;
            }

            // Font goes first so that UpdateTextAppearance styles a TextBlock that already has its
            // final font.
            ApplyFont();
            UpdateTextAppearance();

            if (_y != null)
            {
                // Without an owner the rectangle keeps its earlier fill until SetState or
                // ShowSelection sets one.
                _selectionRect.Fill = _y.SelectionBackground;
            }

            // The highlight starts hidden. SetState and ShowSelection make it visible
            // only when the _eyy state bit is set.
            _selectionRect.Visibility = Visibility.Collapsed;

            // Both elements are later arranged into the same Bounds rectangle by ArrangeVisuals.
            return new FrameworkElement[] { _textBlock, _selectionRect };
        }

        /// <summary>
        /// Returns the fixed width and height when they are set. Any NaN dimension is derived from
        /// the current font, with cached measurements, the _widthInCharacters or _heightInLines factor, margins and
        /// padding.
        /// </summary>
        internal override Size ComputeDesiredSize(Size a)
        {
            // NaN in _boxWidth or _boxHeight means that dimension is derived from the font. Any
            // other value is returned unchanged.
            double dV = _boxWidth;
            double dH = _boxHeight;
            Size? sz = null;

            // The measuring TextBox takes the resolved font, including inherited values, so the
            // measurement matches the text the TextBlock shows.
            MeasureTextBox.FontSize = EditorFontSize;
            MeasureTextBox.FontFamily = EditorFontFamily;
            MeasureTextBox.FontStretch = EditorFontStretch;
            MeasureTextBox.FontWeight = EditorFontWeight;
            MeasureTextBox.FontStyle = EditorFontStyle;

            var padding = _padding;

            // The key joins all five resolved font properties, so a change in any one of them
            // gives a separate cache entry.
            var fontkey = EditorFontFamily.ToString() + EditorFontSize.ToString() + EditorFontStretch.ToString() + EditorFontWeight.ToString() + EditorFontStyle.ToString();

            if (double.IsNaN(dV))
            {
                // Size.Empty stands for a cache miss. On a miss one character is measured and the
                // result is stored for later boxes with the same font.
                if (GetCachedSize(fontkey) == Size.Empty)
                {
                    sz = CharSizeMeasurer.MeasureCharacter(MeasureTextBox);
                    StoreCachedSize(fontkey, sz.Value);
                }
                else
                {
                    sz = GetCachedSize(fontkey);
                }
                // For example, a measured width of 7.4 with _widthInCharacters 1, _margin left and right of 1 each,
                // and padding of 2 each gives 13.4. The next line rounds this up to 14 so a
                // fractional measure never clips the character.
                dV = sz.Value.Width * _widthInCharacters + _margin.Left + _margin.Right + padding.Left + padding.Right;
                dV = Math.Ceiling(dV);
            }

            if (double.IsNaN(dH))
            {
                // When the width was also derived, the size measured or cached for it is reused,
                // so the font is looked up only once.
                if (sz == null)
                {
                    if (GetCachedSize(fontkey) == Size.Empty)
                    {
                        sz = CharSizeMeasurer.MeasureCharacter(MeasureTextBox);
                        StoreCachedSize(fontkey, sz.Value);
                    }
                    else
                    {
                        sz = GetCachedSize(fontkey);
                    }
                }
                // The height follows the same rule with _heightInLines, the top and bottom margins, and the
                // padding. For example, 15.2 + 2 + 4 = 21.2 is rounded up to 22.
                dH = sz.Value.Height * _heightInLines + _margin.Top + _margin.Bottom + padding.Top + padding.Bottom;
                dH = Math.Ceiling(dH);
            }

            return new Size(dV, dH);
        }

        internal override void ArrangeVisuals(Rect a)
        {
            // The base call runs first; the code then reads Bounds and arranges both visuals into
            // that same rectangle.
            base.ArrangeVisuals(a);

            var res = Bounds;

            _selectionRect.Arrange(res);
            _textBlock.Arrange(res);
        }

        internal override void InvalidateEditor()
        {
            // Reapplies all font values to the TextBlock, then asks _y's editor to redraw the
            // caret so it matches the new text metrics.
            ApplyFont();

            if (_y != null)
            {
                _y._editor.UpdateCaretVisual();
            }
        }

        /// <summary>
        /// Selection, focus, edit-mode and theme changes all recompute the foreground and opacity
        /// through the same path.
        /// </summary>
        internal override void OnSelectionChanged()
        {
            UpdateTextAppearance();
        }

        internal override void OnFocusChanged()
        {
            UpdateTextAppearance();
        }

        internal override void OnEditModeChanged()
        {
            UpdateTextAppearance();
        }

        internal override void OnThemeChanged()
        {
            UpdateTextAppearance();
        }

        /// <summary>
        /// When enabled, recommended text takes _y.Foreground and typed text takes _foreground.
        /// Recommended text is dimmed to RecommendedOpacity even when the editor is disabled.
        /// </summary>
        internal override void UpdateForeground()
        {
            // With no owner, both foreground and opacity stay unchanged.
            if (_y != null)
            {
                if (_y.IsEnabled)
                {
                    if (_showingRecommended)
                    {
                        _textBlock.Foreground = _y.Foreground;
                    }
                    else
                    {
                        _textBlock.Foreground = _foreground;
                    }
                }
                else
                {
                    _textBlock.Foreground = _y.DisabledForeground;
                }

                // Opacity depends only on whether a recommendation is shown, not on the enabled
                // state.
                if (_showingRecommended)
                {
                    _textBlock.Opacity = RecommendedOpacity;
                }
                else
                {
                    _textBlock.Opacity = 1.0;
                }
            }
        }

        /// <summary>
        /// Uses the same Stretch-to-Center mapping as CreateVisuals so the TextBlock stays sized to
        /// its text after an alignment change.
        /// </summary>
        internal override void ApplyHorizontalAlignment()
        {
            base.ApplyHorizontalAlignment();
            if (_horizontalAlignment == System.Windows.HorizontalAlignment.Stretch)
            {
                _textBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            }
            else
            {
                _textBlock.HorizontalAlignment = _horizontalAlignment;
            }
        }

        /// <summary>
        /// Vertical counterpart of ApplyHorizontalAlignment, with the same mapping.
        /// </summary>
        internal override void ApplyVerticalAlignment()
        {
            base.ApplyVerticalAlignment();
            if (_verticalAlignment == System.Windows.VerticalAlignment.Stretch)
            {
                _textBlock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            }
            else
            {
                _textBlock.VerticalAlignment = _verticalAlignment;
            }
        }

        /// <summary>
        /// Visibility follows the _eyy bit in the incoming state a. When the box is enabled,
        /// UpdateTextAppearance may then call ShowSelection, which replaces this fill with
        /// SelectionBrush.
        /// </summary>
        internal override void SetState(CharBoxState a)
        {
            base.SetState(a);
            if ((a & CharBoxState._eyy) == CharBoxState._eyy)
            {
                _selectionRect.Visibility = Visibility.Visible;
                _selectionRect.Fill = _y.SelectionBackground;
            }
            else
            {
                _selectionRect.Visibility = Visibility.Collapsed;
            }

            UpdateTextAppearance();
        }

        /// <summary>
        /// These checks report explicit overrides only; the Editor properties return a value
        /// whether or not one is set.
        /// </summary>
        internal bool HasFontFamilyOverride()
        {
            return _fontFamily != null;
        }

        internal bool HasFontSizeOverride()
        {
            return _fontSize.HasValue;
        }

        internal bool HasFontStretchOverride()
        {
            return _fontStretch.HasValue;
        }

        internal bool HasFontStyleOverride()
        {
            return _fontStyle.HasValue;
        }

        internal bool HasFontWeightOverride()
        {
            return _fontWeight.HasValue;
        }

        /// <summary>
        /// This acts only while the _eyy bit is set in _state. It forces full opacity so selected
        /// text is never dimmed, even when it is a recommended value.
        /// </summary>
        internal void ShowSelection()
        {
            // Applies the selection brush and opacity from _y and sets text opacity to 1 after any
            // dimming for a recommended value.
            if ((_state & CharBoxState._eyy) == CharBoxState._eyy)
            {
                _selectionRect.Visibility = Visibility.Visible;
                _selectionRect.Fill = _y.SelectionBrush;
                _selectionRect.Opacity = _y.SelectionOpacity;
                _textBlock.Opacity = 1;
            }
        }

        internal void HideSelection()
        {
            // Also acts only while _eyy is set. It hides the rectangle and restores _foreground at
            // full opacity, even for recommended text, until the next UpdateTextAppearance.
            if ((_state & CharBoxState._eyy) == CharBoxState._eyy)
            {
                _selectionRect.Visibility = Visibility.Collapsed;
                _textBlock.Foreground = _foreground;
                _textBlock.Opacity = 1;
            }
        }

        /// <summary>
        /// Chooses what the TextBlock shows: RecommendedText when _y.ShowRecommendedValue is on and
        /// that text is non-empty, otherwise ShownText. _showingRecommended records the choice
        /// before the appearance is refreshed.
        /// </summary>
        internal void UpdateContent()
        {
            if (_textBlock != null)
            {
                if (this._y.ShowRecommendedValue)
                {
                    var rec = this.RecommendedText;
                    if (!string.IsNullOrEmpty(rec))
                    {
                        _textBlock.Text = rec;
                        _showingRecommended = true;
                    }
                    else
                    {
                        _textBlock.Text = ShownText;
                        _showingRecommended = false;
                    }
                }
                else
                {
                    _textBlock.Text = ShownText;
                    _showingRecommended = false;
                }
                UpdateTextAppearance();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Copies every resolved font value onto the TextBlock. Measure is invalidated only when
        /// the box size depends on the font.
        /// </summary>
        private void ApplyFont()
        {
            if (EditorFontFamily != null)
            {
                _textBlock.FontFamily = EditorFontFamily;
            }
            _textBlock.FontSize = EditorFontSize;
            _textBlock.FontStretch = EditorFontStretch;
            _textBlock.FontStyle = EditorFontStyle;
            _textBlock.FontWeight = EditorFontWeight;

            // A font change only requires a new measure when the width or height is derived from
            // the font, which is when _boxWidth or _boxHeight is NaN.
            if (double.IsNaN(_boxWidth) || double.IsNaN(_boxHeight))
            {
                if (_y != null && _y._charBoxPresenter != null)
                {
                    _y._charBoxPresenter.InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// With _y enabled and the _eyy bit set, the box shows _foreground through ShowSelection at
        /// full opacity. Enabled and unselected, it shows _foreground, dimmed when recommended.
        /// Disabled, it shows DisabledForeground, dimmed when recommended.
        /// </summary>
        private void UpdateTextAppearance()
        {
            if (_y != null)
            {
                if (_y.IsEnabled)
                {
                    if ((_state & CharBoxState._eyy) == CharBoxState._eyy)
                    {
                        _textBlock.Foreground = _foreground;
                        ShowSelection();
                    }
                    else
                    {
                        _textBlock.Foreground = _foreground;
                        if (_showingRecommended)
                        {
                            _textBlock.Opacity = RecommendedOpacity;
                        }
                        else
                        {
                            _textBlock.Opacity = 1.0;
                        }
                    }
                }
                else
                {
                    _textBlock.Foreground = _y.DisabledForeground;
                    if (_showingRecommended)
                    {
                        _textBlock.Opacity = RecommendedOpacity;
                    }
                    else
                    {
                        _textBlock.Opacity = 1.0;
                    }
                }
            }
        }

        /// <summary>
        /// The size cache is shared by all instances. It maps a font key to the measured size of
        /// one character and is created on first store.
        /// </summary>
        private static Dictionary<string, System.Windows.Size> _sizeCache;
        private static object _syncRoot;

        /// <summary>
        /// Creates the dictionary on first use and overwrites an entry that already exists, so a
        /// key is never added twice.
        /// </summary>
        private void StoreCachedSize(string s, Size sz)
        {
            if (_sizeCache == null)
            {
                _sizeCache = new Dictionary<string, System.Windows.Size>();
                _sizeCache.Add(s, sz);
            }
            else if (_sizeCache.ContainsKey(s))
            {
                _sizeCache[s] = sz;
            }
            else
            {
                _sizeCache.Add(s, sz);
            }
        }

        /// <summary>
        /// Returns Size.Empty when there is no cache or no entry. ComputeDesiredSize treats that
        /// value as "not measured yet".
        /// </summary>
        private Size GetCachedSize(string s)
        {
            if (_sizeCache != null && _sizeCache.ContainsKey(s))
            {
                return _sizeCache[s];
            }
            return Size.Empty;
        }

        private static TextBox MeasureTextBox
        {
            get
            {
                // Checks for null, then checks again inside the lock, so a TextBox is created only
                // when one does not exist yet.
                if (_measureTextBox == null)
                {
                    lock (_syncRoot)
                    {
                        if (_measureTextBox == null)
                        {
                            _measureTextBox = new TextBox();
                        }
                    }
                }

                return _measureTextBox;
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Both flags report that this box takes typed characters and can be edited.
        /// </summary>
        internal override bool SupportsTextInput
        {
            get
            {
                return true;
            }
        }

        internal override bool SupportsEditing
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Input Props, Overrides


        /// <summary>
        /// Reads the raw character at this box's index in _y._go from _y's editor, or returns an
        /// empty string without an owner or editor.
        /// </summary>
        internal string CellText
        {
            get
            {
                if (_y != null && _y._editor != null)
                {
                    return _y._editor.GetRawCharAt(_y._go.IndexOf(this));
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// The recommendation is the same raw character that CellText reads.
        /// </summary>
        internal string RecommendedText
        {
            get
            {
                return CellText;
            }
        }

        /// <summary>
        /// Maps this box's editable offset to a value index, using _ib for the Default input
        /// direction and _ia otherwise. For RightToLeft the index steps back by one, so a resolved
        /// 3 reads the span from 2 to 3. int.MinValue in that direction, or int.MaxValue
        /// afterwards, gives an empty string.
        /// </summary>
        internal override string CellDisplayText
        {
            get
            {
                if (_y != null && _y._editor != null)
                {
                    var drvInput = _y._editor;

                    CharMaskKind pos;
                    if (drvInput.InputDirection == Editors.CharMaskInputDirection.Default)
                    {
                        pos = CharMaskKind._ib;
                    }
                    else
                    {
                        pos = CharMaskKind._ia;
                    }

                    int nPos = drvInput.ResolveValueIndex(drvInput.GetEditableOffset(_y._go.IndexOf(this)), pos);

                    if (drvInput.InputDirection == Editors.CharMaskInputDirection.RightToLeft)
                    {
                        if (nPos != int.MinValue)
                        {
                            nPos--;
                        }
                        else
                        {
                            return string.Empty;
                        }
                    }

                    if (nPos != int.MaxValue)
                    {
                        return drvInput.GetValueSubstring(nPos, nPos + 1);
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// When _y's editor reports editing as locked, each character is masked while the length is
        /// kept. With SuspendEditing on, "ab" becomes "**"; otherwise each character becomes
        /// PlaceholderChar.
        /// </summary>
        internal override string ShownText
        {
            get
            {
                if (_y != null && _y._editor != null)
                {
                    var text = CellDisplayText;
                    if (_y._editor.IsEditingLocked())
                    {
                        var sb = new System.Text.StringBuilder();
                        for (int i = 0; i < text.Length; i++)
                        {
                            if (_y._editor.SuspendEditing)
                            {
                                sb.Append('*');
                            }
                            else
                            {
                                sb.Append(_y._editor.PlaceholderChar);
                            }
                        }
                        return sb.ToString();
                    }
                    return text;
                }

                // The base text is used only when there is no owner or editor.
                return base.ShownText;
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// A layout property change on an editor invalidates the arrange of its owner _y; senders
        /// that are not CellEditorBase, or have no owner, are ignored.
        /// </summary>
        private static void OnLayoutPropertyChanged(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            var editor = a as CellEditorBase;
            if (editor != null && editor._y != null)
            {
                editor._y.InvalidateArrange();
            }
        }
        #endregion

        #region Old Properties
        private static void OnLegacyProperty1Changed(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            var settings = a as CellEditorSettings;
        }

        private static void OnLegacyProperty2Changed(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            var settings = a as CellEditorSettings;
        }

        private static void OnLegacyProperty3Changed(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            var settings = a as CellEditorSettings;
        }

        private static void OnLegacyProperty4Changed(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            var settings = a as CellEditorSettings;
        }

        private static void OnLegacyProperty5Changed(DependencyObject a, DependencyPropertyChangedEventArgs b)
        {
            var settings = a as CellEditorSettings;
        }
        #endregion
    }
}
