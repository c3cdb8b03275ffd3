using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

/// <summary>
/// A Fluent combo box with commit/cancel text handling. CommittedText is the value that Escape and
/// an empty Tab restore.
/// </summary>
internal class KeyNavigableComboBox : Fluent.ComboBox
{
	private bool _isExecuting;

	private readonly object _defaultCommandParameter;

	public ValueCommand Command;

	[DefaultValue(false)]
	public bool SuppressSelection;

	internal string CommittedText;

	/// <summary>
	/// Raised by the ribbon while a drop-down's closing applies the pick, so the focus loss that
	/// follows does not apply it again.
	/// </summary>
	internal bool _isFormArrow;

	/// <summary>
	/// Raised by the ribbon while it rewrites the box's text itself.
	/// </summary>
	internal bool _isActiveChange;

	/// <summary>
	/// Raised by the ribbon while it writes the active cell's values into the box.
	/// </summary>
	internal bool IsProcessingProps;

	/// <summary>
	/// While raised, losing focus does not apply the typed value.
	/// </summary>
	internal bool _isLostFocusIgnored;

	internal bool IsExecuting
	{
		get
		{
			return _isExecuting;
		}
		set
		{
			_isExecuting = value;
		}
	}

	protected virtual object CommandParameter
	{
		get
		{
			return _defaultCommandParameter;
		}
	}

	protected override void OnPreviewKeyDown(KeyEventArgs e)
	{
		Key key = e.Key;
		switch (key)
		{
			case Key.Escape:
				base.Text = CommittedText;
				break;
			case Key.Tab:
				// Tab with no selection and empty text restores the committed text instead of
				// committing an empty value.
				if (base.SelectedIndex == -1 && string.IsNullOrEmpty(base.Text))
				{
					base.Text = CommittedText;
				}

				else
				{
					CommittedText = base.Text;
				}

				break;
			case Key.Enter:
				// Without a Command, Enter falls through to the default handling.
				if (Command != null)
				{
					_isExecuting = true;
					Command.Execute(CommandParameter);
					e.Handled = true;
					_isExecuting = false;
					return;
				}

				break;
			case Key.Down:
				// Down stops at the last item, and Up stops at the first. From no selection, Down
				// goes to the first item and Up goes to the last.
				if (base.SelectedIndex >= base.Items.Count - 1)
				{
					e.Handled = true;
					return;
				}

				if (base.SelectedIndex < 0)
				{
					base.SelectedIndex = 0;
					e.Handled = true;
					return;
				}

				base.SelectedIndex++;
				e.Handled = true;
				return;
			case Key.Up:
				if (base.SelectedIndex == 0)
				{
					e.Handled = true;
					return;
				}

				if (base.SelectedIndex < 0)
				{
					base.SelectedIndex = base.Items.Count - 1;
					e.Handled = true;
					return;
				}

				base.SelectedIndex--;
				e.Handled = true;
				return;
		}

		base.OnPreviewKeyDown(e);
	}

	protected override void OnSelectionChanged(SelectionChangedEventArgs e)
	{
		// Selection changes are swallowed while suppressed or while the control is not in a
		// window.
		if (!SuppressSelection && Window.GetWindow(this) != null)
		{
			base.OnSelectionChanged(e);
		}
	}

	protected override void OnGotFocus(RoutedEventArgs e)
	{
		// Focus and opening the drop-down both snapshot the text, so Escape can return to it.
		CommittedText = base.Text;
		base.OnGotFocus(e);
	}

	protected override void OnDropDownOpened(EventArgs e)
	{
		CommittedText = base.Text;
		base.OnDropDownOpened(e);
	}
}
