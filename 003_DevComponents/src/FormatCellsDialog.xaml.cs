/*
 * Orders font families by their Source names, returning -1 whenever that comparison throws.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

internal class FontFamilyComparer : IComparer<FontFamily>
{
	public int Compare(FontFamily x, FontFamily y)
	{
		int result;
		try
		{
			result = x.Source.CompareTo(y.Source);
		}
		catch
		{
			result = -1;
		}
		return result;
	}
}
