/*
 * Font-size box that steps through its size list and reads a size for the command. It tries the
 * typed text, then the committed text when empty, then the selected value, else -1. Key handling
 * keeps CommittedText matching what was applied so Escape can restore it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Fluent;
using GrapeCity.Wpf.SpreadSheet.Design.Common;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
	internal class FontSizeCombobox : KeyNavigableComboBox
	{
		/// <summary>
		/// For a parsed size below 8, increasing selects the first entry and decreasing clears the
		/// selection; above 72, increasing clears it and decreasing selects the last. An exact
		/// match steps one within bounds. Otherwise the bracketing entries are used, so 10.5
		/// between 10 and 11 gives 11 up and 10 down; with no bracket the selection clears.
		/// Unparsable text selects the first entry.
		/// </summary>
		public void StepFontSize(bool increase)
		{
			int num = 0;
			double item;
			if (double.TryParse(base.Text, out item))
			{
				if (item < 8.0)
				{
					num = (increase ? 0 : -1);
				}

				else if (item > 72.0)
				{
					num = (increase ? -1 : (base.Items.Count - 1));
				}

				else if ((num = base.Items.IndexOf(item)) != -1)
				{
					num = (increase ? Math.Min(num += 1, base.Items.Count - 1) : Math.Max(num -= 1, 0));
				}

				else
				{
					for (int i = 0; i < base.Items.Count; i++)
					{
						if (item > (double)base.Items[i] && item < (double)base.Items[Math.Min(base.Items.Count - 1, i + 1)])
						{
							num = (increase ? (i + 1) : i);
						}
					}
				}
			}

			base.SelectedIndex = num;
		}

		public double GetFontSize()
		{
			string text = string.IsNullOrEmpty(base.Text) ? CommittedText : base.Text;
			double result;
			if (double.TryParse(text, out result))
			{
				return result;
			}

			if (base.SelectedValue != null)
			{
				return (double)base.SelectedValue;
			}

			return -1.0;
		}

		protected override object CommandParameter
		{
			get
			{
				return GetFontSize();
			}
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			Key key = e.Key;
			double num;
			if (key != Key.Enter)
			{
				if (key != Key.Tab)
				{
					if (key == Key.Escape)
					{
						// Suppressed so restoring the committed size raises no selection change.
						SuppressSelection = true;
						base.Text = CommittedText;
						if (double.TryParse(base.Text, out num))
						{
							base.SelectedValue = num;
						}

						SuppressSelection = false;
						return;
					}
				}
				else
				{
					IsExecuting = true;
					if (base.SelectedIndex == -1 && string.IsNullOrEmpty(base.Text))
					{
						base.Text = CommittedText;
					}

					else
					{
						CommittedText = base.Text;
						if (double.TryParse(base.Text, out num))
						{
							base.SelectedValue = num;
						}
					}

					Command.Execute(CommandParameter);
					IsExecuting = false;
					return;
				}
			}

			else
			{
				if (double.TryParse(base.Text, out num))
				{
					CommittedText = base.Text;
					base.SelectedValue = num;
				}
			}

			base.OnPreviewKeyDown(e);
		}
	}
}
