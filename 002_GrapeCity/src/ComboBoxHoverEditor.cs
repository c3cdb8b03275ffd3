/*
 * A read-only combo box editor that makes its edit host and border transparent and keeps the edit
 * host out of focus and hit testing. It shows the spin and drop-down panels only when their
 * visibility setting is ShowAlways. OnApplyTemplate fetches the template parts, and
 * MeasureOverride calls RefreshTemplate while they are still missing. When the mouse moves over
 * one of its own drop-down or spin buttons, it asks the assigned hover manager to highlight the
 * control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.CellType;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

internal class ComboBoxHoverEditor : GcComboBox, IBackgroundHoverSupport
{
	/// <summary>
	/// Stays null until OnApplyTemplate runs. MeasureOverride treats null as the sign that the
	/// template parts have not been fetched yet.
	/// </summary>
	internal Control editHost;

	internal Panel spinButtonPanel;

	internal Panel dropDownPanel;

	private IBackgroundHoverManager _hoverManager;

	public ComboBoxHoverEditor()
	{
		BorderThickness = new Thickness(0.0);
		IsReadOnly = true;
		Padding = new Thickness(0.0);
	}
	protected override void OnInitialized(EventArgs e)
	{
		base.OnInitialized(e);
	}

	protected override Size MeasureOverride(Size availableSize)
	{
		if (editHost == null)
		{
			RefreshTemplate();
		}
		return base.MeasureOverride(availableSize);
	}

	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();

		editHost = GetTemplateChild("PART_EditHost") as Control;
		spinButtonPanel = GetTemplateChild("SpinButtonPanel") as Panel;
		dropDownPanel = GetTemplateChild("DropDownButtonPanel") as Panel;

		editHost.Background = Brushes.Transparent;
		// With hit testing off, mouse hits pass through the edit host to the elements under it.
		editHost.IsHitTestVisible = false;
		editHost.Focusable = false;
		editHost.FocusVisualStyle = null;
		editHost.BorderThickness = new Thickness(0.0);
		editHost.ClipToBounds = false;
		editHost.HorizontalAlignment = HorizontalAlignment.Stretch;
		editHost.VerticalAlignment = VerticalAlignment.Stretch;

		var borderRoot = GetTemplateChild("BorderRoot") as Border;
		borderRoot.Background = Brushes.Transparent;

		// Any setting other than ShowAlways collapses the panel.
		if (SpinButtonVisibility == ButtonVisibility.ShowAlways)
			spinButtonPanel.Visibility = Visibility.Visible;
		else
			spinButtonPanel.Visibility = Visibility.Collapsed;

		if (DropDownButtonVisibility == ButtonVisibility.ShowAlways)
			dropDownPanel.Visibility = Visibility.Visible;
		else
			dropDownPanel.Visibility = Visibility.Collapsed;
	}

	#region IBackgroundHoverSupport Members
	IBackgroundHoverManager IBackgroundHoverSupport.HoverManager
	{
		get
		{
			return _hoverManager;
		}
		set
		{
			_hoverManager = value;
		}
	}

	void IBackgroundHoverSupport.Highlight()
	{
	}

	void IBackgroundHoverSupport.Clear()
	{
	}
	#endregion

	protected override void OnMouseMove(MouseEventArgs e)
	{
		base.OnMouseMove(e);

		// The hit visual is the starting point for the walk up to an enclosing button.
		var hitTestResult = VisualTreeHelper.HitTest(this, e.GetPosition(this));

#pragma warning disable CS0618 // Type or member is obsolete
		if (TreeHelper.FindVisualParrent<DropDownButton>(hitTestResult.VisualHit) is DropDownButton btn)
		{
			// If a drop-down button is found but is not this editor's, the spin-button branch is
			// skipped for this move.
			if (TreeHelper.IsBelongTo(this, btn))
			{
				_hoverManager.Highlight(this);
				// Marking the event handled stops it from routing further once one of this
				// editor's buttons is under the mouse.
				e.Handled = true;
			}
		}
		else if (TreeHelper.FindVisualParrent<SpinButton>(hitTestResult.VisualHit) is SpinButton spinBtn && TreeHelper.IsBelongTo(this, spinBtn))
		{
			_hoverManager.Highlight(this);
			e.Handled = true;
		}
#pragma warning restore CS0618 // Type or member is obsolete

	}
}
