using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace DevComponents.WPF.Controls
{
	/// <summary>
	/// Represents a customizable toolbar with an expanded overflow and customizable(Fluent) colors.
	/// </summary>
	[DesignTimeVisible(false)]
	public class AdvToolBar : ToolBar
	{
		/// <summary>
		/// Gets the resource key to use for overriding the drop down button style.
		/// </summary>
		public static readonly ComponentResourceKey DropDownButtonStyleKey;

		/// <summary>
		/// Gets the resource key to use for overriding the brush used by separators.
		/// </summary>
		public static readonly ComponentResourceKey SeparatorBrushKey;

		/// <summary>
		/// Gets the resource key to use for overriding the horizontal margin used by separators.
		/// </summary>
		public static readonly ComponentResourceKey HorizontalSeparatorMarginKey;

		/// <summary>
		/// Gets the resource key to use for overriding the vertical margin used by separators.
		/// </summary>
		public static readonly ComponentResourceKey VerticalSeparatorMarginKey;

		/// <summary>
		/// Gets the resource key to use for overriding the padding used by toolbar buttons.
		/// </summary>
		public static readonly ComponentResourceKey ButtonPaddingKey;

		/// <summary>
		/// Gets the resource key to use for overriding the corner radius used by toolbar buttons.
		/// </summary>
		public static readonly ComponentResourceKey ButtonCornerRadiusKey;

		/// <summary>
		/// Gets the resource key to use for overriding the brush used by toolbar buttons.
		/// </summary>
		public static readonly ComponentResourceKey ButtonBackgroundKey;

		/// <summary>
		/// Gets the resource key to use for overriding the border brush used by toolbar buttons.
		/// </summary>
		public static readonly ComponentResourceKey ButtonBorderBrushKey;

		/// <summary>
		/// Gets the resource key to use for overriding the mouse over background brush used by toolbar buttons.
		/// </summary>
		public static readonly ComponentResourceKey ButtonHoverBackgroundKey;

		/// <summary>
		/// Gets the resource key to use for overriding the mouse over border brush used by toolbar buttons.
		/// </summary>
		public static readonly ComponentResourceKey ButtonHoverBorderBrushKey;

		/// <summary>
		/// Gets the resource key to use for overriding the mouse over inner border brush used by toolbar buttons.
		/// </summary>
		public static readonly ComponentResourceKey ButtonHoverInnerBorderBrushKey;

		/// <summary>
		/// Gets the resource key to use for overriding the pressed background brush used by toolbar buttons.
		/// </summary>
		public static readonly ComponentResourceKey ButtonPressedBackgroundKey;

		/// <summary>
		/// Gets the resource key to use for overriding the pressed border brush used by toolbar buttons.
		/// </summary>
		public static readonly ComponentResourceKey ButtonPressedBorderBrushKey;

		/// <summary>
		/// Gets the resource key to use for overriding the checked background brush used by toolbar buttons.
		/// </summary>
		public static readonly ComponentResourceKey ButtonCheckedBackgroundKey;

		/// <summary>
		/// Gets the resource key to use for overriding the checked border brush used by toolbar buttons.
		/// </summary>
		public static readonly ComponentResourceKey ButtonCheckedBorderBrushKey;

		/// <summary>
		/// Gets the resource key to use for overriding the toolbar background brush.
		/// </summary>
		public static readonly ComponentResourceKey BackgroundKey;

		/// <summary>
		/// Gets the resource key to use for overriding the toolbar border brush.
		/// </summary>
		public static readonly ComponentResourceKey BorderBrushKey;

		/// <summary>
		/// Gets the resource key to use for overriding the toolbar thumb glyph stroke brush.
		/// </summary>
		public static readonly ComponentResourceKey ThumbGlyphStrokeKey;

		/// <summary>
		/// Gets the resource key to use for overriding the toolbar button border brush.
		/// </summary>
		public static readonly ComponentResourceKey ControlBorderBrushKey;

		/// <summary>
		/// Gets the resource key to use for overriding the toolbar button background brush.
		/// </summary>
		public static readonly ComponentResourceKey ControlBackgroundKey;

		/// <summary>
		/// Gets the resource key to use for overriding the toolbar button selected border brush.
		/// </summary>
		public static readonly ComponentResourceKey ControlHighlightBorderBrushKey;

		/// <summary>
		/// Gets the resource key to use for overriding the toolbar button selected background brush.
		/// </summary>
		public static readonly ComponentResourceKey ControlHighlightBackgroundKey;

		/// <summary>
		/// Gets the resource key to use for overriding the toolbar overflow button style.
		/// </summary>
		public static readonly ComponentResourceKey OverflowToggleButtonStyleKey;

		/// <summary>
		/// Gets the resource key to use for overriding the toolbar overflow button background.
		/// </summary>
		public static readonly ComponentResourceKey OverflowToggleButtonBackgroundKey;

		/// <summary>
		/// Gets the resource key to use for overriding the toolbar overflow popup background.
		/// </summary>
		public static readonly ComponentResourceKey OverflowPanelBackgroundKey;

		/// <summary>
		/// Gets the resource key to use for overriding the toolbar overflow popup border brush.
		/// </summary>
		public static readonly ComponentResourceKey OverflowPanelBorderBrushKey;

		/// <summary>
		/// Gets the resource key to use for overriding the toolbar tray background.
		/// </summary>
		public static readonly ComponentResourceKey ToolBarTrayBackgroundKey;

		private ToggleButton overflowButton;

		/// <summary>
		/// Identifies the <see cref="P:DevComponents.WPF.Controls.AdvToolBar.AlwaysShowOverflowButton" /> dependency property.
		/// </summary>
		public static readonly DependencyProperty AlwaysShowOverflowButtonProperty;

		/// <summary>
		/// Identifies the <see cref="P:DevComponents.WPF.Controls.AdvToolBar.CornerRadius" /> dependency property.
		/// </summary>
		public static readonly DependencyProperty CornerRadiusProperty;

		/// <summary>
		/// Identifies the <see cref="P:DevComponents.WPF.Controls.AdvToolBar.CustomObject" /> dependency property.
		/// </summary>
		public static readonly DependencyProperty CustomObjectProperty;

		/// <summary>
		/// Identifies the <see cref="P:DevComponents.WPF.Controls.AdvToolBar.CustomObjectTemplate" /> dependency property.
		/// </summary>
		public static readonly DependencyProperty CustomObjectTemplateProperty;

		/// <summary>
		/// Gets whether the overflow button is shown when there is no overflow content or custom object to show.
		/// </summary>
		[Browsable(true)]
		[Category("AdvToolBar")]
		[Description("Determines whether the overflow button is shown when there is no overflow content or custom object to show.")]
		public bool AlwaysShowOverflowButton
		{
			get
			{
				return (bool)GetValue(AlwaysShowOverflowButtonProperty);
			}
			set
			{
				SetValue(AlwaysShowOverflowButtonProperty, value);
			}
		}

		/// <summary>
		/// Gets/sets the CornerRadius for the border of this control.
		/// </summary>
		[Browsable(true)]
		[Category("AdvToolBar")]
		[Description("The CornerRadius for the border of this control.")]
		public CornerRadius CornerRadius
		{
			get
			{
				return (CornerRadius)GetValue(CornerRadiusProperty);
			}
			set
			{
				SetValue(CornerRadiusProperty, value);
			}
		}

		/// <summary>
		/// Gets/sets the custom content for the overflow panel.
		/// </summary>
		[Browsable(true)]
		[Category("AdvToolBar")]
		[Description("Custom content for the overflow panel.")]
		public object CustomObject
		{
			get
			{
				return GetValue(CustomObjectProperty);
			}
			set
			{
				SetValue(CustomObjectProperty, value);
			}
		}

		/// <summary>
		/// Gets/sets the template used to display the <see cref="P:DevComponents.WPF.Controls.AdvToolBar.CustomObject" />.
		/// </summary>
		[Browsable(true)]
		[Category("AdvToolBar")]
		[Description("A data template showing how to render CustomObject.")]
		public DataTemplate CustomObjectTemplate
		{
			get
			{
				return (DataTemplate)GetValue(CustomObjectTemplateProperty);
			}
			set
			{
				SetValue(CustomObjectTemplateProperty, value);
			}
		}

		static AdvToolBar()
		{
			// Each key is scoped to AdvToolBar, so themes must use the same type and string to
			// override it.
			DropDownButtonStyleKey = new ComponentResourceKey(typeof(AdvToolBar), "DropDownButtonStyleKey");
			SeparatorBrushKey = new ComponentResourceKey(typeof(AdvToolBar), "SeparatorBrushKey");
			HorizontalSeparatorMarginKey = new ComponentResourceKey(typeof(AdvToolBar), "HorizontalSeparatorMarginKey");
			VerticalSeparatorMarginKey = new ComponentResourceKey(typeof(AdvToolBar), "VerticalSeparatorMarginKey");
			ButtonPaddingKey = new ComponentResourceKey(typeof(AdvToolBar), "ButtonPaddingKey");
			ButtonCornerRadiusKey = new ComponentResourceKey(typeof(AdvToolBar), "ButtonBaseStyleKey");
			ButtonBackgroundKey = new ComponentResourceKey(typeof(AdvToolBar), "ButtonBackgroundKey");
			ButtonBorderBrushKey = new ComponentResourceKey(typeof(AdvToolBar), "ButtonBorderBrushKey");
			ButtonHoverBackgroundKey = new ComponentResourceKey(typeof(AdvToolBar), "ButtonHoverBackgroundKey");
			ButtonHoverBorderBrushKey = new ComponentResourceKey(typeof(AdvToolBar), "ButtonHoverBorderBrushKey");
			ButtonHoverInnerBorderBrushKey = new ComponentResourceKey(typeof(AdvToolBar), "ButtonHoverInnerBorderBrushKey");
			ButtonPressedBackgroundKey = new ComponentResourceKey(typeof(AdvToolBar), "ButtonPressedBackgroundKey");
			ButtonPressedBorderBrushKey = new ComponentResourceKey(typeof(AdvToolBar), "ButtonPressedBorderBrushKey");
			ButtonCheckedBackgroundKey = new ComponentResourceKey(typeof(AdvToolBar), "ButtonCheckedBackgroundKey");
			ButtonCheckedBorderBrushKey = new ComponentResourceKey(typeof(AdvToolBar), "ButtonCheckedBorderBrushKey");
			BackgroundKey = new ComponentResourceKey(typeof(AdvToolBar), "BackgroundKey");
			BorderBrushKey = new ComponentResourceKey(typeof(AdvToolBar), "BorderBrushKey");
			ThumbGlyphStrokeKey = new ComponentResourceKey(typeof(AdvToolBar), "ThumbGlyphStrokeKey");
			ControlBorderBrushKey = new ComponentResourceKey(typeof(AdvToolBar), "ControlBorderBrushKey");
			ControlBackgroundKey = new ComponentResourceKey(typeof(AdvToolBar), "ControlBackgroundKey");
			ControlHighlightBorderBrushKey = new ComponentResourceKey(typeof(AdvToolBar), "ControlHighlightBorderBrushKey");
			ControlHighlightBackgroundKey = new ComponentResourceKey(typeof(AdvToolBar), "ControlHighlightBackgroundKey");
			OverflowToggleButtonStyleKey = new ComponentResourceKey(typeof(AdvToolBar), "OverflowToggleButtonStyleKey");
			OverflowToggleButtonBackgroundKey = new ComponentResourceKey(typeof(AdvToolBar), "OverflowToggleButtonBackgroundKey");
			OverflowPanelBackgroundKey = new ComponentResourceKey(typeof(AdvToolBar), "OverflowPanelBackgroundKey");
			OverflowPanelBorderBrushKey = new ComponentResourceKey(typeof(AdvToolBar), "OverflowPanelBorderBrushKey");
			ToolBarTrayBackgroundKey = new ComponentResourceKey(typeof(AdvToolBar), "ToolBarTrayBackgroundKey");
			// AlwaysShowOverflowButton defaults to false, so by default the overflow button is
			// hidden when there is nothing to show.
			AlwaysShowOverflowButtonProperty = DependencyProperty.Register("AlwaysShowOverflowButton", typeof(bool), typeof(AdvToolBar), new PropertyMetadata(false));
			CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(AdvToolBar));
			CustomObjectProperty = DependencyProperty.Register("CustomObject", typeof(object), typeof(AdvToolBar), new PropertyMetadata((PropertyChangedCallback)null));
			CustomObjectTemplateProperty = DependencyProperty.Register("CustomObjectTemplate", typeof(DataTemplate), typeof(AdvToolBar), new PropertyMetadata((PropertyChangedCallback)null));
			// This makes the control take its default style from the AdvToolBar theme, not the
			// ToolBar one.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AdvToolBar), new FrameworkPropertyMetadata(typeof(AdvToolBar)));
		}

		/// <inheritdoc />
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			ToolBarTray val = VisualTreeExtensions.GetVisualParent<ToolBarTray>(this, null, true);
			// A toolbar outside a ToolBarTray is locked, so it cannot be dragged out of its host.
			if (val == null)
			{
				ToolBarTray.SetIsLocked(this, true);
			}
			// The template part must be a ToggleButton named "OverflowButton". If it is missing,
			// the visibility logic does nothing.
			overflowButton = GetTemplateChild("OverflowButton") as ToggleButton;
			SetOverflowButtonVisibility();
		}

		/// <inheritdoc />
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (e.Property == ToolBar.HasOverflowItemsProperty)
			{
				// HasOverflowItems changes while the toolbar is laid out, so the visibility update
				// is queued at Background priority instead of changing the template mid-layout.
				Dispatcher.BeginInvoke((Delegate)new Action(SetOverflowButtonVisibility), DispatcherPriority.Background, Array.Empty<object>());
			}
		}

		/// <inheritdoc />
		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			base.PrepareContainerForItemOverride(element, item);
			ComponentResourceKey val = null;
			Type type = element.GetType();
			// Only an exact DropDownButton match gets the themed style; derived types are not
			// matched.
			if (type == typeof(DropDownButton))
			{
				val = DropDownButtonStyleKey;
			}
			if (val != null)
			{
				FrameworkElement val2 = (FrameworkElement)element;
				// The themed style is applied only when no style is already set, so an explicit
				// style still wins.
				if (DependencyExtensions.IsUnsetValue(FrameworkElement.StyleProperty, val2, true))
				{
					val2.SetResourceReference(FrameworkElement.StyleProperty, val);
				}
			}
		}

		private void SetOverflowButtonVisibility()
		{
			if (overflowButton == null)
			{
				return;
			}
			bool flag = true;
			bool isVisible = true;
			// With overflow items or custom content the button is shown and enabled. Otherwise it
			// is disabled, and AlwaysShowOverflowButton decides between visible and collapsed.
			if (!base.HasOverflowItems && CustomObject == null)
			{
				isVisible = false;
				flag = AlwaysShowOverflowButton;
			}
			overflowButton.Visibility = flag ? Visibility.Visible : Visibility.Collapsed;
			overflowButton.IsEnabled = isVisible;
			// The button's changed size takes part in layout only after another measure, which is
			// queued so it runs once the current pass has finished.
			Dispatcher.BeginInvoke((Delegate)new Action(RefreshLayout), DispatcherPriority.Background, Array.Empty<object>());
		}

		private void RefreshLayout()
		{
			InvalidateMeasure();
			// UpdateLayout forces the new measure to finish now instead of waiting for the next
			// layout pass.
			UpdateLayout();
		}
	}
}
