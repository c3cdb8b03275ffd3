/*
 * Lazily builds and caches the installed font families sorted by their Source name, plus a
 * matching array of those names in the same order. Also offers a default UI font, chosen by
 * whether a preferred family is installed.
 */
using System.Linq;
using System.Windows.Media;

internal static class FontFamilyLists
{
    private static FontFamily[] sortedFontFamilies;
    private static string[] fontFamilyNames;

    public static FontFamily[] SortedFontFamilies
    {
        get
        {
            if (sortedFontFamilies == null)
            {
                sortedFontFamilies = Fonts.SystemFontFamilies.OrderBy(f => f.Source).ToArray();
            }
            return sortedFontFamilies;
        }
    }

    public static string[] FontFamilyNames
    {
        get
        {
            if (fontFamilyNames == null)
            {
                fontFamilyNames = SortedFontFamilies.Select(f => f.Source).ToArray();
            }
            return fontFamilyNames;
        }
    }

    public static FontFamily DefaultUiFontFamily
    {
        get
        {
            // Falls back to the second family when the first is not among the installed names;
            // each access returns a new FontFamily.
            if (FontFamilyNames.Contains("Meiryo UI"))
            {
                return new FontFamily("Meiryo UI");
            }
            return new FontFamily("MS UI Gothic");
        }
    }
}
