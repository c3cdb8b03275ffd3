/*
 * Font-name box whose command parameter is the selected family's string form, or null with nothing
 * selected. On Enter with an entry selected, it raises selection change and commits that family's
 * Source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Fluent;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
	internal class FontNameCombobox : KeyNavigableComboBox
	{
		protected override object CommandParameter
		{
			get
			{
				if (base.SelectedItem != null)
				{
					return ((FontFamily)base.SelectedItem).ToString();
				}
				return null;
			}
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			Key key = e.Key;
			if (key == Key.Enter)
			{
				CommittedText = base.Text;
				if (base.SelectedIndex >= 0)
				{
					OnSelectionChanged(new SelectionChangedEventArgs(Fluent.ComboBox.SelectionChangedEvent,
						new object[0], new object[] { base.SelectedItem }));
					CommittedText = ((FontFamily)base.SelectedItem).Source;
					e.Handled = true;
				}
			}

			// Runs even for a handled Enter, so the base handler executes the command.
			base.OnPreviewKeyDown(e);
		}
	}
}
