/*
 * Number-format box whose command parameter is a NumberFormat built from the selected entry's
 * format code or, failing that, from the typed text. Escape clears the selection, and Enter
 * commits the selected entry's label. The arrow keys move the selection one step at a time within
 * indexes 0 to 10.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fluent;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Design.Common;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
	internal class NumberFormatCombobox : KeyNavigableComboBox
	{
		protected override object CommandParameter
		{
			get
			{
				if (base.SelectedItem != null)
				{
					return new NumberFormat(((NumberFormatItem)base.SelectedItem).CurrentFormatCode);
				}
				// With no entry picked, a typed code is applied as it is; one the spreadsheet
				// can't read, like an empty box, applies nothing.
				if (!string.IsNullOrEmpty(base.Text))
				{
					try
					{
						return new NumberFormat(base.Text);
					}
					catch (ArgumentException)
					{
					}
				}
				return null;
			}
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			Key key = e.Key;
			switch (key)
			{
				case Key.Escape:
					// Returns before the base handler, so the typed text is kept rather than reset
					// to the committed text.
					base.SelectedItem = null;
					return;
				case Key.Enter:
					CommittedText = base.Text;
					if (base.SelectedIndex >= 0)
					{
						OnSelectionChanged(new SelectionChangedEventArgs(Fluent.ComboBox.SelectionChangedEvent,
							new object[0], new object[] { base.SelectedItem }));
						CommittedText = ((NumberFormatItem)base.SelectedItem).Text;
						e.Handled = true;
					}

					break;
				case Key.Down:
					// Unlike the base, which stops at the last item, the arrows here stop at index
					// 10; Up with nothing selected jumps there.
					if (base.SelectedIndex >= 10)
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
						base.SelectedIndex = 10;
						e.Handled = true;
						return;
					}

					base.SelectedIndex--;
					e.Handled = true;
					return;
			}

			base.OnPreviewKeyDown(e);
		}
	}
}
