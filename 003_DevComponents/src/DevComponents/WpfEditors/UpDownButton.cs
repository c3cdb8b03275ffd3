/*
 * Provides a templated control with an up button and a down button, and turns each button's Click
 * into a tunneling preview event followed by a bubbling event, unless a preview handler marks it
 * handled. OnApplyTemplate finds the template parts named ButtonUp and ButtonDown and moves the
 * Click handlers onto them each time a template is applied. Dependency properties hold enabled
 * state, focusability, click mode and timing values for the template to bind to; the class's own
 * methods do not read them.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DevComponents.WpfEditors
{
	[DesignTimeVisible(false)]
	public class UpDownButton : Control
	{
		#region Internal Variables

		/// <summary>
		/// Template part currently wired to ButtonUpClick, kept so the handler can be detached when
		/// another template is applied.
		/// </summary>
		private ButtonBase _upButton;
		private ButtonBase _downButton;

		#endregion

		#region Dependency Properties

		public static readonly DependencyProperty IsUpEnabledProperty =
			DependencyProperty.Register("IsUpEnabled", typeof(bool), typeof(UpDownButton), new UIPropertyMetadata(true));

		public bool IsUpEnabled
		{
			get { return (bool)GetValue(IsUpEnabledProperty); }
			set { SetValue(IsUpEnabledProperty, value); }
		}

		public static readonly DependencyProperty IsDownEnabledProperty =
			DependencyProperty.Register("IsDownEnabled", typeof(bool), typeof(UpDownButton), new UIPropertyMetadata(true));

		public bool IsDownEnabled
		{
			get { return (bool)GetValue(IsDownEnabledProperty); }
			set { SetValue(IsDownEnabledProperty, value); }
		}

		#endregion

		#region Events

		public static readonly RoutedEvent UpButtonClickEvent =
			EventManager.RegisterRoutedEvent("UpButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UpDownButton));

		public event RoutedEventHandler UpButtonClick
		{
			add { AddHandler(UpButtonClickEvent, value); }
			remove { RemoveHandler(UpButtonClickEvent, value); }
		}

		public static readonly RoutedEvent PreviewUpButtonClickEvent =
				EventManager.RegisterRoutedEvent("PreviewUpButtonClick", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(UpDownButton));

		public event RoutedEventHandler PreviewUpButtonClick
		{
			add { AddHandler(PreviewUpButtonClickEvent, value); }
			remove { RemoveHandler(PreviewUpButtonClickEvent, value); }
		}


		/// <summary>
		/// The tunneling preview runs first, and if any handler on its route sets Handled, the
		/// bubbling UpButtonClick is skipped. A new args object is created so the bubbling event
		/// starts with Handled false.
		/// </summary>
		protected virtual void RaiseUpButtonClick()
		{
			RoutedEventArgs args = new RoutedEventArgs(PreviewUpButtonClickEvent);
			RaiseEvent(args);

			if (args.Handled)
				return;

			args = new RoutedEventArgs(UpButtonClickEvent);
			OnUpButtonClick(args);
		}

		/// <summary>
		/// Override point for subclasses to alter or suppress the bubbling event; it is reached
		/// only when the preview was not handled.
		/// </summary>
		protected virtual void OnUpButtonClick(RoutedEventArgs eventArgs)
		{
			RaiseEvent(eventArgs);
		}

		public static readonly RoutedEvent DownButtonClickEvent =
			EventManager.RegisterRoutedEvent("DownButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UpDownButton));

		public event RoutedEventHandler DownButtonClick
		{
			add { AddHandler(DownButtonClickEvent, value); }
			remove { RemoveHandler(DownButtonClickEvent, value); }
		}

		public static readonly RoutedEvent PreviewDownButtonClickEvent =
				EventManager.RegisterRoutedEvent("PreviewDownButtonClick", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(UpDownButton));

		public event RoutedEventHandler PreviewDownButtonClick
		{
			add { AddHandler(PreviewDownButtonClickEvent, value); }
			remove { RemoveHandler(PreviewDownButtonClickEvent, value); }
		}


		/// <summary>
		/// Same preview-then-bubble sequence as RaiseUpButtonClick, applied to the down button.
		/// </summary>
		protected virtual void RaiseDownButtonClick()
		{
			RoutedEventArgs args = new RoutedEventArgs(PreviewDownButtonClickEvent);
			RaiseEvent(args);

			if (args.Handled)
				return;

			args = new RoutedEventArgs(DownButtonClickEvent);
			OnDownButtonClick(args);
		}

		protected virtual void OnDownButtonClick(RoutedEventArgs eventArgs)
		{
			RaiseEvent(eventArgs);
		}

		#endregion

		#region DPs

		public static readonly DependencyProperty ButtonsFocusableProperty =
			DependencyProperty.Register("ButtonsFocusable", typeof(bool), typeof(UpDownButton), new UIPropertyMetadata(true));

		public bool ButtonsFocusable
		{
			get { return (bool)GetValue(ButtonsFocusableProperty); }
			set { SetValue(ButtonsFocusableProperty, value); }
		}

		/// <summary>
		/// Validation rejects negative values, so 0 is the smallest allowed delay; the default is
		/// computed once, when the type is initialized.
		/// </summary>
		public static readonly DependencyProperty DelayProperty =
			DependencyProperty.Register("Delay", typeof(int), typeof(UpDownButton),
			new FrameworkPropertyMetadata(GetKeyboardDelayLevel()),
			new ValidateValueCallback((a) => (int)a >= 0));
		// not syncronized with system parameters

		public int Delay
		{
			get { return (int)GetValue(DelayProperty); }
			set { SetValue(DelayProperty, value); }
		}

		/// <summary>
		/// Validation requires a strictly positive value, so unlike Delay, 0 is rejected.
		/// </summary>
		public static readonly DependencyProperty IntervalProperty =
			DependencyProperty.Register("Interval", typeof(int), typeof(UpDownButton),
			new FrameworkPropertyMetadata(GetKeyboardDelayLevel()),
			new ValidateValueCallback((a) => (int)a > 0));
		// not syncronized with system parameters

		public int Interval
		{
			get { return (int)GetValue(IntervalProperty); }
			set { SetValue(IntervalProperty, value); }
		}

		public static readonly DependencyProperty ClickModeProperty =
			DependencyProperty.Register("ClickMode", typeof(ClickMode), typeof(UpDownButton), new UIPropertyMetadata(ClickMode.Release));

		public ClickMode ClickMode
		{
			get { return (ClickMode)GetValue(ClickModeProperty); }
			set { SetValue(ClickModeProperty, value); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Points the default style key at this type so that the theme style for UpDownButton
		/// supplies the template.
		/// </summary>
		static UpDownButton()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UpDownButton),
				new FrameworkPropertyMetadata(typeof(UpDownButton)));
		}

		private void ButtonUpClick(object sender, RoutedEventArgs e)
		{
			RaiseUpButtonClick();
		}

		private void ButtonDownClick(object sender, RoutedEventArgs e)
		{
			RaiseDownButtonClick();
		}

		public override void OnApplyTemplate()
		{
			// Detaching from the previous template's buttons first keeps old buttons from still
			// raising events after the template is reapplied. If a part is missing, the field
			// stays null and that direction does nothing.
			if (_upButton != null)
				_upButton.Click -= ButtonUpClick;
			_upButton = GetTemplateChild("ButtonUp") as ButtonBase;
			if (_upButton != null)
				_upButton.Click += ButtonUpClick;

			if (_downButton != null)
				_downButton.Click -= ButtonDownClick;
			_downButton = GetTemplateChild("ButtonDown") as ButtonBase;
			if (_downButton != null)
				_downButton.Click += ButtonDownClick;

			base.OnApplyTemplate();
		}

		/// <summary>
		/// Maps SystemParameters.KeyboardDelay from 0..3 onto 250..1000 ms, and out-of-range values
		/// act as 0; for example, 2 gives (2+1)*250 = 750.
		/// </summary>
		internal static int GetKeyboardDelayLevel()
		{
			int delay = SystemParameters.KeyboardDelay;
			if (delay < 0 || delay > 3)
				delay = 0;
			return (delay + 1) * 250;
		}

		/// <summary>
		/// Maps KeyboardSpeed from 0..31 onto 400..33 ms using integer division, and out-of-range
		/// values act as 31. For example, 0 gives 31*367/31+33 = 400, 31 gives 33, and 15 gives
		/// 16*367/31+33 = 189+33 = 222.
		/// </summary>
		internal static int GetKeyboardRepeatInterval()
		{
			int speed = SystemParameters.KeyboardSpeed;
			if (speed < 0 || speed > 31)
				speed = 31;
			return (31 - speed) * 367 / 31 + 33;
		}

		#endregion
	}
}
