/*
 * Loads images and cursors from the assembly's Res folder by resource id. It prefixes the id with
 * the folder path and passes the culture through to the base helpers; the overloads without a
 * culture pass null.
 */
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using GrapeCity.Wpf.SpreadSheet.Core;
using GrapeCity.Wpf.SpreadSheet.Res;

namespace GrapeCity.Wpf.SpreadSheet.Utilities
{
	internal class SR : SR<ResourceStrings>
	{
		/// <summary>
		/// Path of the Res folder inside this assembly; resource ids are appended to it, so they
		/// are relative to that folder.
		/// </summary>
		private static readonly string _resourcePrefix = "/GrapeCity.Wpf.SpreadSheet;component/Res/";

		public static new BitmapImage GetImage(string resourceId)
		{
			return GetImage(resourceId, culture: null);
		}

		public static new Cursor GetCursor(string resourceId)
		{
			return GetCursor(resourceId, culture: null);
		}

		public static Cursor GetCursor(string resourceId, System.Globalization.CultureInfo culture)
		{
			return GetCursorCore(_resourcePrefix + resourceId, culture);
		}

		public static new BitmapImage GetImage(string resourceId, System.Globalization.CultureInfo culture)
		{
			return GetImageCore(_resourcePrefix + resourceId, culture);
		}
	}
}
