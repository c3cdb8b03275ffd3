/*
 * A combo box cell editor that presents its text to the spreadsheet through the text, drop-down,
 * spin and formula editor interfaces. Its edit host may be a TextBox, GcMask or GcTextBox, and
 * text and selection calls go to whichever one the template supplied, checked in that order. Text
 * set before the template exists waits in _initText, and the last selection is kept in
 * sectionStart and sectionLength. ApplyText restores both after the template is applied, including
 * the first time the editor gains a visual parent. Text and selection changes mark the editor
 * dirty, except while the drop-down list is being initialized.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.CellType;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class ComboBoxTextEditor : GcComboBox, IAllowDropDownElement, IAllowSpinElement, ITextEditor, IEditElement, IFormulaEditor
{
	/// <summary>
	/// Pending text for the edit host. SetEditText stores it, and ApplyText clears it once it has
	/// been applied.
	/// </summary>
	private string _initText;

	private TextBox _textBox;

	private GcMask _maskEdit;

	private GcTextBox _textEdit;

	/// <summary>
	/// Holds the last range passed to Select or SelectAll, so ApplyText can select it again after a
	/// template rebuild. It is null until a selection has been made.
	/// </summary>
	private int? sectionStart;

	private int? sectionLength;

	private DropDownWindow _popup;

	private bool _isDirty;

	private ProcessNavigationKeys _processNavigationKeys;

	#region Constructor
	public ComboBoxTextEditor()
	{
		BorderThickness = new Thickness(0.0);
		Padding = new Thickness(2.0, 0.0, 2.0, 0.0);
		ExitOnLeftRightKey = ExitOnLeftRightKey.None;
		base.Loaded += Layout_Loaded;
		// Contained keeps arrow-key navigation inside the editor.
		SetValue(KeyboardNavigation.DirectionalNavigationProperty, KeyboardNavigationMode.Contained);
		// Because this style is keyed by type, it applies to the drop-down buttons inside the
		// editor and gives them an arrow cursor.
		var buttonStyle = new Style(typeof(DropDownButton));
		buttonStyle.Setters.Add(new Setter(FrameworkElement.CursorProperty, Cursors.Arrow));
		Resources.Add(typeof(DropDownButton), buttonStyle);
		InputBindings.Add(new InputBinding(ApplicationCommands.NotACommand, new KeyGesture(Key.F2)));
	}
	#endregion

	#region Override

	public override void OnApplyTemplate()
	{
		// Text is read before the base template is applied. A value already pending from
		// SetEditText takes priority over it.
		_initText = _initText ?? Text;
		base.OnApplyTemplate();
		var templateChild = GetTemplateChild("PART_EditHost");

		// At most one of these casts succeeds. If the part is another type, all three stay null,
		// and the forwarding members fall back to Text or do nothing.
		_textBox = templateChild as TextBox;
		_maskEdit = templateChild as GcMask;
		_textEdit = templateChild as GcTextBox;

		EditableBackground = Background;
		if(templateChild is Control)
			EditHostBinder.SetCommandHandle(this, templateChild as Control); 

		ApplyText();

		_popup = GetTemplateChild("PART_Popup") as DropDownWindow;
		if (!IsEditable)
		{
			if (GetTemplateChild("PART_DropDownToggle") is ToggleButton toggleButton)
				toggleButton.FocusVisualStyle = null;
		}
	}
	private void ApplyText()
	{
		if (_initText != null)
		{
			// Setting Text fires OnTextChanged, which marks the editor dirty. IsDirty is then
			// reset, so restoring pending text leaves the editor clean. _initText is cleared last
			// because SetEditText stores the text there again.
			SetEditText(_initText);
			Text = _initText;
			_OnDirty();
			((IEditElement)this).IsDirty = false;
			_initText = null;
		}
		// The saved range is re-selected only when start + length does not exceed the text length.
		// Example: start 2, length 3 with text "abcdefg" (7 >= 5) re-selects; with text "abcd" (4
		// < 5) it does not.
		if (Text != null && sectionStart.HasValue && sectionLength.HasValue && Text.Length >= sectionStart + sectionLength)
		{
			((ITextEditor)this).Select(sectionStart.Value, sectionLength.Value);
			return;
		}
	}

	protected override void OnVisualParentChanged(DependencyObject oldParent)
	{
		base.OnVisualParentChanged(oldParent);
		// This runs only when the editor gains a parent after having none. The template is chosen
		// from IsEditable and applied, and pending text is applied again if Text still differs
		// from it.
		if (oldParent == null)
		{
			base.Template = IsEditable ? EditableTemplate : UnEditableTemplate;
			OnApplyTemplate();
			if (_initText != null && Text != _initText)
			{
				ApplyText();
			}
			return;
		}
	}

	protected override void OnTextChanged(RoutedEventArgs e)
	{
		base.OnTextChanged(e);
		if (!base._isInitializingDropdownList)
		{
			RaiseDirtyStateChanged(EventArgs.Empty);
		}
		// The formula text event fires on every change, even while the drop-down list is being
		// initialized.
		FormulaTextChanged?.Invoke(this, EventArgs.Empty);
	}

	protected override void OnSelectionChanged(SelectionChangedEventArgs e)
	{
		base.OnSelectionChanged(e);
		if (!base._isInitializingDropdownList)
		{
			RaiseDirtyStateChanged(EventArgs.Empty);
		}
	}

	protected override void OnDropDownOpened(EventArgs e)
	{
		base.OnDropDownOpened(e);
		// Sets the property again so that it agrees with the opened event.
		if (!IsDropDownOpen)
		{
			IsDropDownOpen = true;
		}
	}

	protected override void OnDropDownClosed(EventArgs e)
	{
		base.OnDropDownClosed(e);
		if (IsDropDownOpen)
		{
			IsDropDownOpen = false;
		}
	}

	private void Layout_Loaded(object sender, RoutedEventArgs e)
	{
		if (IsKeyboardFocused)
		{
			ApplyTemplate();
			ApplyFocusedState();
		}
	}
	#endregion

	#region Edit Interface
	internal void SetEditText(string text)
	{
		if (_textBox != null)
		{
			_textBox.Text = text;
		}
		else if (_maskEdit != null)
		{
			_maskEdit.Text = text;
		}
		else if (_textEdit != null)
		{
			_textEdit.Text = text;
		}

		_initText = text;
	}
	internal void OpenDropDown()
	{
		if (IsDropDownOpen)
			return;
		// Any current mouse capture is released before the drop-down opens.
		Mouse.Capture(null);
		IsDropDownOpen = true;
	}
	void IAllowDropDownElement.ShowDropDown()
	{
		OpenDropDown();
	}
	bool IAllowDropDownElement.IsDropDownOpened
	{
		get
		{
			// The popup's IsOpen is treated as the true state, and the property is corrected to
			// match it.
			if (_popup != null && _popup.IsOpen != IsDropDownOpen)
			{
				IsDropDownOpen = _popup.IsOpen;
			}
			return IsDropDownOpen;
		}
	}


	#region Spin
	void IAllowSpinElement.SpinUp()
	{
		SpinUpCommand.Execute(null, this);
	}

	void IAllowSpinElement.SpinDown()
	{
		SpinDownCommand.Execute(null, this);
	}
	#endregion

	#region IDirty Members
	bool IEditElement.IsDirty
	{
		get
		{
			return _isDirty;
		}
		set
		{
			_isDirty = value;
		}
	}

	public event EventHandler DirtyStateChanged;

	protected virtual void RaiseDirtyStateChanged(EventArgs args)
	{
		((IEditElement)this).IsDirty = true;
		DirtyStateChanged?.Invoke(this, args);
	}
	#endregion
	#endregion

	#region Others
	object IEditElement.GetValue()
	{
		throw new NotSupportedException();
	}
	#endregion

	#region TextEditor

	ProcessNavigationKeys ITextEditor.ProcessNavigationKeys
	{
		get
		{
			return _processNavigationKeys;
		}
		set
		{
			// ApplyProcessNavigationKeys runs only when the value actually changes.
			if (value != _processNavigationKeys)
			{
				_processNavigationKeys = value;
				ComboBoxCellType.ApplyProcessNavigationKeys(this, _processNavigationKeys);
			}
		}
	}

	MouseEventArgs ITextEditor.MouseEventArgs
	{
		get; set;
	}
	TouchEventArgs ITextEditor.TouchEventArgs
	{
		get; set;
	}

	TextWrapping ITextEditor.TextWrappingForMeasure => TextWrapping.NoWrap;

	string ITextEditor.Text => Text ?? "";

	TextAlignment ITextEditor.TextAlignment => throw new NotSupportedException();

	bool ITextEditor.CanGetCharacterIndexFromPoint => false;

	int ITextEditor.GetCharacterIndexFromPoint(Point point, bool snapToText)
	{
		throw new NotSupportedException();
	}

	Rect ITextEditor.GetRectFromCharacterIndex(int charIndex, bool trailingEdge)
	{
		throw new NotSupportedException();
	}

	int ITextEditor.SelectionLength
	{
		get
		{
			// With no edit host, the whole Text counts as selected from index 0. For example, Text
			// "abc" gives start 0 and length 3, and a null Text gives length 0.
			if (_textBox != null)
				return _textBox.SelectionLength;
			if (_maskEdit != null)
				return _maskEdit.SelectionLength;
			if (_textEdit != null)
				return _textEdit.SelectionLength;
			if (Text != null)
				return Text.Length;
			return 0;
		}
	}

	int ITextEditor.SelectionStart
	{
		get
		{
			if (_textBox != null)
				return _textBox.SelectionStart;
			if (_maskEdit != null)
				return _maskEdit.SelectionStart;
			if (_textEdit != null)
				return _textEdit.SelectionStart;
			return 0;
		}
	}

	void ITextEditor.Select(int start, int length)
	{
		if (_textBox != null)
			_textBox.Select(start, length);
		else if (_maskEdit != null)
			_maskEdit.Select(start, length);
		else if (_textEdit != null)
			_textEdit.Select(start, length);

		// The range is recorded even when no edit host exists, so it can be applied later.
		sectionStart = start;
		sectionLength = length;
	}

	void ITextEditor.SelectAll()
	{
		if (_textBox != null)
			_textBox.SelectAll();
		else if (_maskEdit != null)
			_maskEdit.SelectAll();
		else if (_textEdit != null)
			_textEdit.SelectAll();

		sectionStart = 0;
		// SelectAll records the range from 0 to the full text length, or 0 to 0 when Text is null.
		sectionLength = (Text == null ? 0 : Text.Length);
	}

	int ITextEditor.CaretIndex => throw new NotSupportedException();

	int ITextEditor.LineCount => 1;

	DependencyProperty ITextEditor.CaretBrushDependenceProperty => ComboBoxEditElement.CaretBrushProperty;

	bool ITextEditor.CanGetLineIndexFromCharacterIndex => false;


	int ITextEditor.GetLineIndexFromCharacterIndex(int charIndex)
	{
		throw new NotSupportedException();
	}

	protected override void OnMouseMove(MouseEventArgs e)
	{
		base.OnMouseMove(e);

		// While the drop-down is open, mouse moves are marked handled so they do not route
		// further.
		if (IsDropDownOpen)
		{
			e.Handled = true;
		}
	}
	#endregion

	#region IFormulaEditor Members

	/// <summary>
	/// Formula support is switched off. These members return fixed neutral values, and their
	/// setters ignore any input.
	/// </summary>
	bool IFormulaEditor.IsSupportedFormula => false;

	Brush IFormulaEditor.Foreground => null;

	int IFormulaEditor.CurrentPosition => -1;

	int IFormulaEditor.SelectionStart { get => -1; set { } }

	int IFormulaEditor.SelectionLength => 0;

	bool IFormulaEditor.FormulaAsRelative => false;

	bool IFormulaEditor.IsAppendingMode { get => false; set { } }
	bool IFormulaEditor.IncludeReferenceSource => false;

	bool IFormulaEditor.FocusOnWorkingSheet => false;

	bool IFormulaEditor.CanChangeReferenceSource => false;

	bool IFormulaEditor.IncludeStructureObjectReference => false;

	bool IFormulaEditor.StartWithEqualSign => true;

	private event EventHandler FormulaTextChanged;

	/// <summary>
	/// TextChanged is the only formula event that is wired up. The accessors of the other events
	/// discard their handlers.
	/// </summary>
	event EventHandler IFormulaEditor.TextChanged
	{
		add
		{
			FormulaTextChanged += value;
		}

		remove
		{
			FormulaTextChanged -= value;
		}
	}

	event EventHandler IFormulaEditor.FormulaChanged
	{
		add
		{
		}

		remove
		{
		}
	}

	event EventHandler<System.Windows.Input.KeyEventArgs> IFormulaEditor.OnKeyDown
	{
		add
		{
		}

		remove
		{
		}
	}

	event EventHandler IFormulaEditor.Clicked
	{
		add
		{
		}

		remove
		{
		}
	}

	void IFormulaEditor.SelectEntireText()
	{
	}

	void IFormulaEditor.ApplyStyleForRange(int start, int limit, Brush color)
	{
	}

	/// <summary>
	/// Returns the control's own FlowDirection.
	/// </summary>
	FlowDirection ITextEditor.FlowDirection => FlowDirection;
	#endregion
}
