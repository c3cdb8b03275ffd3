using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
	/// <summary>
	/// A ValueConverter to reverse the brush gradient orientation
	/// </summary>
	public class ReverseBrushOrientationValueConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Values that are not linear gradient brushes pass through unchanged. Swapping X and Y
			// again restores the original, so both directions use the same step.
			return ReverseBrushOrientation(value as LinearGradientBrush) ?? value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return ReverseBrushOrientation(value as LinearGradientBrush) ?? value;
		}

		/// <summary>
		/// Reverses the gradient orientation of the given brush
		/// </summary>
		/// <param name="brush">Brush to be reversed</param>
		/// <returns>The brush if it was reversed, null if it was not</returns>
		static private object ReverseBrushOrientation(LinearGradientBrush brush)
		{
			if (brush == null)
				return null;
			else
			{
				// The incoming brush is cloned so it is never changed, which also keeps frozen
				// brushes working.
				var clonedBrush = brush.Clone();
				// Swapping X and Y mirrors the points across the diagonal, so a left-to-right
				// gradient becomes top-to-bottom.
				clonedBrush.StartPoint = new Point(brush.StartPoint.Y, brush.StartPoint.X);
				clonedBrush.EndPoint = new Point(brush.EndPoint.Y, brush.EndPoint.X);
				return clonedBrush;
			}
		}
	}
}
