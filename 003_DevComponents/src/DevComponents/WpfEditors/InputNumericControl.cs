using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;
using DevComponents.WpfEditors.Primitives;

namespace DevComponents.WpfEditors
{
	/// <summary>
	/// Represents input control that allows numeric value or element entry.
	/// </summary>
	[DesignTimeVisible(false)]
	public partial class InputNumericControl : InputBaseControl
	{
		private EditorUpDownButton _UpDownButton;
		private EditorClearButton _ClearValueButton;
		private EditorButton _FreeTextButton;

		#region MouseWheel Handling
		/// <summary>
		/// Gets or sets whether mouse wheel change value. Default value is <b>True</b>.
		/// </summary>
		[DefaultValue(true), Category("Behavior"), Description("Indicates whether mouse wheel increases or decreases the input value when used.")]
		public bool MouseWheelValueChangeEnabled
		{
			get { return (bool)GetValue(MouseWheelValueChangeEnabledProperty); }
			set { SetValue(MouseWheelValueChangeEnabledProperty, value); }
		}
		/// <summary>
		/// Identifies the MouseWheelValueChangeEnabled dependency property.
		/// </summary>
		public static readonly DependencyProperty MouseWheelValueChangeEnabledProperty =
				DependencyProperty.Register("MouseWheelValueChangeEnabled", typeof(bool), typeof(InputNumericControl), new UIPropertyMetadata(true));
		#endregion
		#region NavigationKey handling
		/// <summary>
		/// Gets or sets whether Up/Down arrow keys change numeric value. Determines whether arrow keys change the numeric value. Default value is true.
		/// </summary>
		public bool NavigationKeyValueChange
		{
			get { return (bool)GetValue(NavigationKeyValueChangeProperty); }
			set { SetValue(NavigationKeyValueChangeProperty, value); }
		}

		/// <summary>
		/// Identifies the NavigationKeyValueChange dependency property.
		/// </summary>
		public static readonly DependencyProperty NavigationKeyValueChangeProperty =
				DependencyProperty.Register("NavigationKeyValueChange", typeof(bool), typeof(InputNumericControl), new FrameworkPropertyMetadata(true));
		#endregion
		#region UpDown Button
		/// <summary>
		/// Identifies the ShowUpDown dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowUpDownProperty =
				DependencyProperty.Register("ShowUpDown", typeof(bool), typeof(InputNumericControl), new UIPropertyMetadata(true, OnShowUpDownChanged));
		/// <summary>
		/// Forwards to the instance method so that derived classes can react by overriding the
		/// virtual overload.
		/// </summary>
		private static void OnShowUpDownChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as InputNumericControl;
			if (control != null)
				control.OnShowUpDownChanged((bool)e.OldValue, (bool)e.NewValue);
		}
		/// <summary>
		/// Called when ShowUpDown property changes.
		/// </summary>
		/// <param name="oldValue">Old value.</param>
		/// <param name="newValue">New value.</param>
		protected virtual void OnShowUpDownChanged(bool oldValue, bool newValue)
		{
			UpdateUpDownButtonState();
		}
		/// <summary>
		/// Gets or sets whether UpDown buttons are visible. Up and Down buttons provide click to change value up and down functionality.
		/// </summary>
		public bool ShowUpDown
		{
			get { return (bool)GetValue(ShowUpDownProperty); }
			set { SetValue(ShowUpDownProperty, value); }
		}
		#endregion
		#region ValueChanged
		/// <summary>
		/// Identifies the ValueChanged routed event.
		/// </summary>
		public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(InputNumericControl));
		/// <summary>
		/// Occurs when Value property has changed.
		/// </summary>
		public event RoutedEventHandler ValueChanged
		{
			add { AddHandler(ValueChangedEvent, value); }
			remove { RemoveHandler(ValueChangedEvent, value); }
		}
		/// <summary>
		/// Raises ValueChanged event.
		/// </summary>
		/// <param name="eventArgs">Event argument.</param>
		protected virtual void OnValueChanged(RoutedEventArgs eventArgs)
		{
			RaiseEvent(eventArgs);
		}
		#endregion

		/// <summary>
		/// Identifies the ShowClearButton dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowClearButtonProperty =
				DependencyProperty.Register("ShowClearButton", typeof(bool), typeof(InputNumericControl), new UIPropertyMetadata(false, OnShowClearButtonChanged));
		private static void OnShowClearButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as InputNumericControl;
			if (control != null)
				control.OnShowClearButtonChanged((bool)e.OldValue, (bool)e.NewValue);
		}
		/// <summary>
		/// Called when ShowClearButton property has changed.
		/// </summary>
		/// <param name="oldValue">Old value.</param>
		/// <param name="newValue">New value.</param>
		protected virtual void OnShowClearButtonChanged(bool oldValue, bool newValue)
		{
			UpdateShowClearButton();
		}
		/// <summary>
		/// Gets or sets whether Clear button is visible. Clear button provides ability for user to clear current value with single click.
		/// </summary>
		public bool ShowClearButton
		{
			get { return (bool)GetValue(ShowClearButtonProperty); }
			set { SetValue(ShowClearButtonProperty, value); }
		}

		/// <summary>
		/// Identifies the AllowEmptyState dependency property.
		/// </summary>
		public static readonly DependencyProperty AllowEmptyStateProperty =
				DependencyProperty.Register("AllowEmptyState", typeof(bool), typeof(InputNumericControl), new UIPropertyMetadata(true));

		/// <summary>
		/// Gets or sets whether value can be empty, null. 
		/// </summary>
		[DefaultValue(true), Category("Behavior")]
		public bool AllowEmptyState
		{
			get { return (bool)GetValue(AllowEmptyStateProperty); }
			set { SetValue(AllowEmptyStateProperty, value); }
		}

		#region DisplayFormat
		/// <summary>
		/// Identifies the DisplayFormat dependency property.
		/// </summary>
		public static readonly DependencyProperty DisplayFormatProperty =
				DependencyProperty.Register("DisplayFormat", typeof(string), typeof(InputBaseControl), new UIPropertyMetadata(""));
		/// <summary>
		/// Gets or sets a numeric format string with which the numeric value will be displayed.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Read more about numeric format strings at <a href="http://msdn2.microsoft.com/en-us/library/dwhawy9k.aspx">ms-help://MS.MSDNQTR.v80.en/MS.MSDN.v80/7f.en/fxref_system_web_ui/html/7EA312FA.htm</a> MSDN topic.
		/// </para>
		/// </remarks>
		[DefaultValue(""), Description("Indicates Numeric String Format that is used to format the numeric value entered for display purpose.")]
		public string DisplayFormat
		{
			get { return (string)GetValue(DisplayFormatProperty); }
			set { SetValue(DisplayFormatProperty, value); }
		}
		#endregion
		#region Internal Implementation
		/// <summary>
		/// Handles InputGroup assigned.
		/// </summary>
		protected override void OnInputGroupAssigned()
		{
			// Order matters: the up-down button goes in first because the clear and free-text
			// buttons take their positions from it. For example, if the up-down button sits at 2,
			// the clear button goes in at 3, then the free-text button also goes in at 3 and
			// pushes the clear button to 4.
			UpdateUpDownButtonState();
			UpdateShowClearButton();
			UpdateFreeTextButtonState();
			UpdateInputGroupBindings();
			base.OnInputGroupAssigned();
		}
		/// <summary>
		/// Called when derived class needs to (re)assign bindings to the specific items in the input group. Must be explicitly called by derived classes as needed.
		/// </summary>
		protected virtual void UpdateInputGroupBindings()
		{
			var editorInputGroup = GetInputGroup() as EditorInputGroup;
			if (editorInputGroup == null)
				return;
		}
		/// <summary>
		/// Updates Up-Down button state based on the ShowUpDown property value.
		/// </summary>
		private void UpdateUpDownButtonState()
		{
			// With no input group yet, nothing happens. OnInputGroupAssigned calls this again, so
			// a ShowUpDown change made earlier still takes effect.
			var group = GetInputGroup();
			if (group == null)
				return;
			bool show = ShowUpDown;
			if (show)
			{
				// The button is created once and reused while shown. IsEnabled is read from
				// IsReadOnly only here; later changes come through OnIsReadOnlyChanged.
				if (_UpDownButton == null)
				{
					_UpDownButton = new EditorUpDownButton();
					_UpDownButton.HorizontalAlignment = HorizontalAlignment.Right;
					_UpDownButton.IsEnabled = !IsReadOnly;
				}
				// Removing it before inserting means repeated calls never list it twice. It also
				// moves the button to the current insert position.
				if (group.Items.Contains(_UpDownButton))
					group.Items.Remove(_UpDownButton);
				group.Items.Insert(GetUpDownButtonInsertPosition(), _UpDownButton);
			}
			else
			{
				if (_UpDownButton != null)
					group.Items.Remove(_UpDownButton);
				// Dropping the instance means the next show builds a new button with the current
				// IsReadOnly state.
				_UpDownButton = null;
			}
		}

		private void UpdateShowClearButton()
		{
			var group = GetInputGroup();
			if (group == null)
				return;

			bool show = ShowClearButton;
			if (show)
			{
				// Reused while shown, like the up-down button. Its Click is hooked only once, at
				// creation.
				if (_ClearValueButton == null)
				{
					_ClearValueButton = new EditorClearButton();
					_ClearValueButton.Click += ClearButtonClick;
					_ClearValueButton.HorizontalAlignment = HorizontalAlignment.Right;
					_ClearValueButton.IsEnabled = !IsReadOnly;
				}

				// The clear button goes right after the up-down button when that one is shown,
				// otherwise at the up-down position itself.
				int pos = GetUpDownButtonInsertPosition();
				if (ShowUpDown)
					pos++;

				if (group.Items.Contains(_ClearValueButton))
					group.Items.Remove(_ClearValueButton);
				group.Items.Insert(pos, _ClearValueButton);
			}
			else
			{
				if (_ClearValueButton != null)
				{
					group.Items.Remove(_ClearValueButton);
					// Unhooked so a removed button can no longer call ResetValue on this control.
					_ClearValueButton.Click -= ClearButtonClick;
				}
				_ClearValueButton = null;
			}
		}

		/// <summary>
		/// Called when IsReadOnly property has changed.
		/// </summary>
		/// <param name="e">Event argument.</param>
		protected override void OnIsReadOnlyChanged(DependencyPropertyChangedEventArgs e)
		{
			// The buttons read IsReadOnly only when created, so they are kept in step here.
			if (_ClearValueButton != null)
				_ClearValueButton.IsEnabled = !IsReadOnly;
			if (_UpDownButton != null)
				_UpDownButton.IsEnabled = !IsReadOnly;
			base.OnIsReadOnlyChanged(e);
		}

		private void ClearButtonClick(object sender, RoutedEventArgs e)
		{
			ResetValue();
		}
		#endregion

		#region ShowFreeText Property
		/// <summary>
		/// Identifies the ShowFreeText dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowFreeTextProperty =
				DependencyProperty.Register("ShowFreeText", typeof(bool), typeof(InputNumericControl), new FrameworkPropertyMetadata(false, OnShowFreeTextChanged));
		private static void OnShowFreeTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as InputNumericControl;
			if (control != null)
				control.OnShowFreeTextChanged((bool)e.OldValue, (bool)e.NewValue);
		}
		/// <summary>
		/// Called when ShowFreeText property has changed.
		/// </summary>
		/// <param name="oldValue">Old value</param>
		/// <param name="newValue">New value</param>
		protected virtual void OnShowFreeTextChanged(bool oldValue, bool newValue)
		{
			UpdateFreeTextButtonState();
		}
		/// <summary>
		/// Gets or sets whether Free-Text Button is visible inside the control. Free-Text button provides ability to customize
		/// Free-Text entry functionality with custom code.
		/// </summary>
		public bool ShowFreeText
		{
			get { return (bool)GetValue(ShowFreeTextProperty); }
			set { SetValue(ShowFreeTextProperty, value); }
		}
		#endregion

		#region Free Text

		/// <summary>
		/// Identifies the ConvertFreeTextEntry routed event.
		/// </summary>
		public static readonly RoutedEvent ConvertFreeTextEntryEvent =
			EventManager.RegisterRoutedEvent("ConvertFreeTextEntry", RoutingStrategy.Bubble, typeof(FreeTextEntryConversionEventHandler), typeof(InputBaseControl));

		/// <summary>
		/// Occurs if Free-Text entry value is not natively recognized by the control and provides you with opportunity to convert
		/// that value to the value control expects. In other words this allows you to provide entry and conversion of your custom values.
		/// </summary>
		[Category("Free-Text"), Description("Occurs if Free-Text entry value is not natively recognized by the control and provides you with opportunity to convert that value to the value control expects.")]
		public event RoutedEventHandler ConvertFreeTextEntry
		{
			add { AddHandler(ConvertFreeTextEntryEvent, value); }
			remove { RemoveHandler(ConvertFreeTextEntryEvent, value); }
		}

		/// <summary>
		/// Raises ConvertFreeTextEntry event.
		/// </summary>
		/// <param name="eventArgs">Event argument.</param>
		protected virtual void OnConvertFreeTextEntry(FreeTextEntryConversionEventArgs eventArgs)
		{
			RaiseEvent(eventArgs);
		}

		/// <summary>
		/// Updates Free-Text input edit box value.
		/// </summary>
		protected override void UpdateFreeTextBoxValue()
		{
			// While _ignoreSpinTextChange is set, the text box keeps whatever text it has.
			if (_FreeTextEdit != null && !_ignoreSpinTextChange)
			{
				var val = this.ToString();
				// Comparing first means an unchanged value does not rewrite the text and disturb
				// the caret.
				if (val != _FreeTextEdit.Text)
				{
					_FreeTextEdit.Text = this.ToString();
					// Text is selected only while the box lacks focus, so a user who is typing
					// keeps the caret where it is.
					if (!_FreeTextEdit.IsFocused)
						_FreeTextEdit.SelectAll();

				}
			}
		}

		protected override bool FocusFirstInput()
		{
			// In free-text mode the text box is shown and focused, and the result is whether it
			// got focus; the base focusing is not used.
			if (SupportsFreeTextEntry && FreeTextEntryMode)
			{
				IsFreeTextBoxVisible = true;
				return _FreeTextEdit.Focus();
			}
			return base.FocusFirstInput();
		}

		protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
		{
			// In free-text mode the text box is visible only while keyboard focus is inside the
			// control, so leaving the control hides it.
			if (SupportsFreeTextEntry && FreeTextEntryMode)
			{
				IsFreeTextBoxVisible = IsKeyboardFocusWithin;
			}
			base.OnIsKeyboardFocusWithinChanged(e);
		}
		#endregion

		/// <summary>
		/// Updates Show Free Text Button based on ShowFreeText property value.
		/// </summary>
		private void UpdateFreeTextButtonState()
		{
			var group = GetInputGroup();
			if (group == null)
				return;
			bool show = ShowFreeText;
			if (show)
			{
				if (_FreeTextButton == null)
				{
					_FreeTextButton = new EditorFreeTextButton();
					// The toggle button starts in step with the current mode;
					// OnFreeTextEntryModeChanged keeps it so afterwards.
					_FreeTextButton.IsChecked = FreeTextEntryMode;
					_FreeTextButton.Click += ButtonFreeTextClickHandler;
					_FreeTextButton.HorizontalAlignment = HorizontalAlignment.Right;
				}
				// Placed right after the up-down button, like the clear button. When both are
				// shown, whichever is inserted later ends up first.
				int pos = GetUpDownButtonInsertPosition();
				if (ShowUpDown)
					pos++;
				if (group.Items.Contains(_FreeTextButton))
					group.Items.Remove(_FreeTextButton);
				group.Items.Insert(pos, _FreeTextButton);
			}
			else
			{
				if (_FreeTextButton != null)
				{
					group.Items.Remove(_FreeTextButton);
					_FreeTextButton.Click -= ButtonFreeTextClickHandler;
				}
				_FreeTextButton = null;
			}
		}
		private void ButtonFreeTextClickHandler(object sender, RoutedEventArgs e)
		{
			ToggleFreeTextMode();
		}
		private void ToggleFreeTextMode()
		{
			// The tunnelling preview event comes first. If a handler marks it handled, the mode is
			// not toggled and ButtonFreeTextClick is not raised.
			var args = new RoutedEventArgs(PreviewButtonFreeTextClickEvent);
			RaiseEvent(args);
			if (args.Handled)
				return;
			args = new RoutedEventArgs(ButtonFreeTextClickEvent);
			RaiseEvent(args);
			// Focus is requested before the mode flips, because entering free-text mode shows the
			// text box only if keyboard focus is already within the control.
			if (!IsKeyboardFocusWithin)
				FocusInput();
			FreeTextEntryMode = !FreeTextEntryMode;
			// Once the box is shown, focus moves into it so typing goes to the free-text entry.
			if (FreeTextEntryMode && _FreeTextEdit != null && !_FreeTextEdit.IsFocused)
				_FreeTextEdit.Focus();
		}
		/// <summary>
		/// Occurs when Free-Text button is clicked.
		/// </summary>
		public event RoutedEventHandler ButtonFreeTextClick
		{
			add { AddHandler(ButtonFreeTextClickEvent, value); }
			remove { RemoveHandler(ButtonFreeTextClickEvent, value); }
		}
		/// <summary>
		/// Occurs before Free-Text button is clicked.
		/// </summary>
		public event RoutedEventHandler PreviewButtonFreeTextClick
		{
			add { AddHandler(PreviewButtonFreeTextClickEvent, value); }
			remove { RemoveHandler(PreviewButtonFreeTextClickEvent, value); }
		}
		/// <summary>
		/// Identifies the ButtonFreeTextClick routed event.
		/// </summary>
		public static readonly RoutedEvent ButtonFreeTextClickEvent =
			EventManager.RegisterRoutedEvent("ButtonFreeTextClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(InputNumericControl));
		/// <summary>
		/// Identifies the PreviewButtonFreeTextClick routed event.
		/// </summary>
		public static readonly RoutedEvent PreviewButtonFreeTextClickEvent =
			EventManager.RegisterRoutedEvent("PreviewButtonFreeTextClick", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(InputNumericControl));

		#region FreeTextEntryMode Implementation

		/// <summary>
		/// Identifies the FreeTextEntryMode dependency property.
		/// </summary>
		public static readonly DependencyProperty FreeTextEntryModeProperty =
				DependencyProperty.Register("FreeTextEntryMode", typeof(bool), typeof(InputNumericControl), new FrameworkPropertyMetadata(false, OnFreeTextEntryModeChanged));
		private static void OnFreeTextEntryModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as InputNumericControl;
			if (control != null)
				control.OnFreeTextEntryModeChanged((bool)e.OldValue, (bool)e.NewValue);
		}
		/// <summary>
		/// Called when FreeTextEntryModeProperty property has changed.
		/// </summary>
		/// <param name="oldValue">Old value.</param>
		/// <param name="newValue">New value.</param>
		protected virtual void OnFreeTextEntryModeChanged(bool oldValue, bool newValue)
		{
			// Turning the mode off always hides the text box. Turning it on shows the box only
			// when the control has keyboard focus.
			if (FreeTextEntryMode == false)
				IsFreeTextBoxVisible = false;
			else
				UpdateFreeTextModeVisibility();
			// This keeps the toggle button's checked state right when the mode is set from code
			// rather than by a click.
			if (_FreeTextButton != null)
			{
				_FreeTextButton.IsChecked = FreeTextEntryMode;
			}
		}

		private void UpdateFreeTextModeVisibility()
		{
			if (FreeTextEntryMode == true && IsKeyboardFocusWithin)
			{
				IsFreeTextBoxVisible = true;
			}
			else
			{
				IsFreeTextBoxVisible = false;
			}
		}

		/// <summary>
		/// Gets or sets whether control is in Free-Text entry mode and accepts Free-Text entry value that can be handled in <see cref="ConvertFreeTextEntry" /> event.
		/// </summary>
		public bool FreeTextEntryMode
		{
			get { return (bool)GetValue(FreeTextEntryModeProperty); }
			set { SetValue(FreeTextEntryModeProperty, value); }
		}

		/// <summary>
		/// Gets whether control supports free text entry.
		/// </summary>
		protected override bool SupportsFreeTextEntry
		{
			get
			{
				// Always true for this control, so the free-text paths in FocusFirstInput and
				// OnIsKeyboardFocusWithinChanged depend only on FreeTextEntryMode.
				return true;
			}
		}

		/// <summary>
		/// Returns TextBox instance that will be used for text editing.
		/// </summary>
		/// <returns>TextBox instance.</returns>
		protected override TextBox GetFreeEntryTextBox()
		{
			var ftb = base.GetFreeEntryTextBox();

			// A null text box is returned as is. Otherwise it is right-aligned with no border to
			// match numeric display.
			if (ftb != null)
			{
				ftb.TextAlignment = TextAlignment.Right;
				ftb.HorizontalAlignment = HorizontalAlignment.Right;
				ftb.BorderThickness = new Thickness(0);
			}

			return ftb;
		}

		#endregion
	}
}
