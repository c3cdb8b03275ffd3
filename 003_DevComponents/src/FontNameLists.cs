/*
 * Produces the names of the public static properties of FontWeights, FontStyles and FontStretches.
 * Each base list is built by reflection on first access and then cached. The WithNull variants
 * build a new array on every call with NullMarkup at index 0, so a change to NullMarkup shows up
 * in later calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

internal static class FontNameLists
{
    public static string[] FontWeightNames
    {
        get
        {
            if (fontWeightNames == null)
            {
                // The order follows what reflection returns, which is not guaranteed to match
                // declaration order.
                fontWeightNames = typeof(FontWeights).GetProperties(BindingFlags.Static | BindingFlags.Public).Select(p => p.Name).ToArray();
            }
            return fontWeightNames;
        }
    }

    public static string[] FontWeightNamesWithNull
    {
        get
        {
            // Copying into a new list leaves the cached array untouched when the markup entry is
            // inserted.
            List<string> names = new List<string>(FontWeightNames);
            names.Insert(0, NullMarkup);
            return names.ToArray();
        }
    }

    public static string[] FontStyleNames
    {
        get
        {
            if (fontStyleNames == null)
            {
                fontStyleNames = typeof(FontStyles).GetProperties(BindingFlags.Static | BindingFlags.Public).Select(p => p.Name).ToArray();
            }
            return fontStyleNames;
        }
    }

    public static string[] FontStyleNamesWithNull
    {
        get
        {
            List<string> names = new List<string>(FontStyleNames);
            names.Insert(0, NullMarkup);
            return names.ToArray();
        }
    }

    public static string[] FontStretchNames
    {
        get
        {
            if (fontStretchNames == null)
            {
                fontStretchNames = typeof(FontStretches).GetProperties(BindingFlags.Static | BindingFlags.Public).Select(p => p.Name).ToArray();
            }
            return fontStretchNames;
        }
    }

    public static string[] FontStretchNamesWithNull
    {
        get
        {
            List<string> names = new List<string>(FontStretchNames);
            names.Insert(0, NullMarkup);
            return names.ToArray();
        }
    }

    /// <summary>
    /// Public and mutable; the XAML null markup string stands for the "no value" choice in the
    /// WithNull lists.
    /// </summary>
    public static string NullMarkup = "{x:Null}";
    private static string[] fontWeightNames = null;
    private static string[] fontStyleNames = null;
    private static string[] fontStretchNames = null;
}
