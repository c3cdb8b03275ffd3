using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;
using DevComponents.WpfEditors;
using System.ComponentModel;

namespace DevComponents.WpfEditors
{
	/// <summary>
	/// Represents control that can be selected through the IsSelected property.
	/// </summary>
	[DesignTimeVisible(false)]
	public class SelectableControl : Control
	{
		static SelectableControl()
		{
			// Adds this type as an owner of Selector.IsSelectedProperty, so it shares that
			// property's identity. Here it binds two-way by default, is journaled, and a change
			// remeasures the parent. It is assigned in the static constructor because the field
			// has no initializer.
			IsSelectedProperty = Selector.IsSelectedProperty.AddOwner(typeof(SelectableControl),
				new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Journal | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsParentMeasure,
				new PropertyChangedCallback(OnIsSelectedChanged)));
		}

		private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as SelectableControl;
			control.OnIsSelectedChanged((bool)e.OldValue, (bool)e.NewValue);
		}

		/// <summary>
		/// Identifies the IsSelected dependency property.
		/// </summary>
		public static readonly DependencyProperty IsSelectedProperty;

		/// <summary>
		/// Gets or sets whether the item is selected.
		/// </summary>
		[Category("Appearance"), Bindable(true)]
		public bool IsSelected
		{
			get { return (bool)GetValue(IsSelectedProperty); }
			set { SetValue(IsSelectedProperty, value); }
		}

		/// <summary>
		/// ClickMode is a plain field, not a dependency property, so it cannot be bound or styled.
		/// </summary>
		private ClickMode _ClickMode = ClickMode.Press;
		/// <summary>
		/// Gets or sets how a "Click" is defined for the control.
		/// </summary>
		public ClickMode ClickMode
		{
			get { return _ClickMode; }
			set { _ClickMode = value; }
		}

		/// <summary>
		/// Called when IsSelected property has changed.
		/// </summary>
		/// <param name="oldValue">Old value.</param>
		/// <param name="newValue">New value.</param>
		protected virtual void OnIsSelectedChanged(bool oldValue, bool newValue)
		{
			// Raises Selector.SelectedEvent or UnselectedEvent with this control as source, so
			// handlers listening for Selector.Selected and Selector.Unselected also receive them.
			if (newValue)
				OnSelected(new RoutedEventArgs(Selector.SelectedEvent, this));
			else
				OnUnselected(new RoutedEventArgs(Selector.UnselectedEvent, this));
		}

		/// <summary>
		/// Occurs when IsSelected property becomes true.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnSelected(RoutedEventArgs e)
		{
			RaiseSelectionEvent(true, e);
		}

		/// <summary>
		/// Occurs when IsSelected property becomes false.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected virtual void OnUnselected(RoutedEventArgs e)
		{
			RaiseSelectionEvent(false, e);
		}
		private void RaiseSelectionEvent(bool isSelected, RoutedEventArgs e)
		{
			RaiseEvent(e);
		}

		/// <summary>
		/// Invoked when an unhandled MouseLeftButtonDown routed event reaches an element in its 
		/// route that is derived from this class. Implements basic mouse handlings.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
		{
			// Press selects on button down and Release on button up. A click only ever sets
			// IsSelected to true; it never clears it.
			if (ClickMode.Press == ClickMode)
				IsSelected = true;
			base.OnMouseLeftButtonDown(e);
		}
		/// <summary>
		/// Invoked when an unhandled MouseLeftButtonUp routed event reaches an element in its 
		/// route that is derived from this class. Implements basic mouse handlings.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
		{
			if (ClickMode.Release == ClickMode)
				IsSelected = true;
			base.OnMouseLeftButtonUp(e);
		}
	}
}
