using System.Windows;
using Fluent;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Design.Common;

namespace GrapeCity.Wpf.SpreadSheet.Design.Views
{
	/// <summary>
	/// A split button whose swatch follows SelectedColor on the sheet that hosts it.
	/// </summary>
	internal class GrapecitySplitButton : SplitButton
	{
		private Color _selectedColor;

		public Color SelectedColor
		{
			get => _selectedColor;
			set
			{
				// The assignment is dropped entirely, and the stored colour is left unchanged,
				// when no BelnoRex design surface is found.
				if (SelectionUtilities.GetDesignSurfaceSheet(this) is BelnoRex belnoRex)
				{
					_selectedColor = value;
					if (value.IsAutoColor())
					{
						// Tag names the target of the swatch and must be non-null. Auto is shown
						// as black and empty as white; any other colour is resolved through the
						// sheet's shared objects.
						ColorPickerHelper.UpdateSplitButtonColor(this, base.Tag.ToString(), System.Windows.Media.Colors.Black);
					}
					else if (value.IsEmpty())
					{
						ColorPickerHelper.UpdateSplitButtonColor(this, base.Tag.ToString(), System.Windows.Media.Colors.White);
					}
					else
					{
						ColorPickerHelper.UpdateSplitButtonColor(this, base.Tag.ToString(), belnoRex.SharedObjects.GetColor(ref value));
					}
				}
			}
		}
	}
}
