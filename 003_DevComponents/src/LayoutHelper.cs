using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

internal class LayoutHelper
{
	/// <summary>
	/// Determines if the double is nearly 0. We use this because of
	/// floating point inaccuracies.
	/// </summary>
	public static bool IsNearZero(double d)
	{
		// NaN is never near zero, since the comparison is false. For example, 1e-16 counts as zero
		// but 1e-14 does not.
		return Math.Abs(d) < 2.220446049250313e-15;
	}

	/// <summary>
	/// Converts infinity sizes to zero.
	/// </summary>
	public static void ReplaceInfiniteWithZero(ref Size size)
	{
		if (double.IsPositiveInfinity(size.Width))
		{
			size.Width = 0.0;
		}
		if (double.IsPositiveInfinity(size.Height))
		{
			size.Height = 0.0;
		}
	}
}
