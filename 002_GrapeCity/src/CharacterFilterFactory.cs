using System;
using GrapeCity.Windows.Text.Filters;

/// <summary>
/// Makes the character filter of a mask pattern: the characters the pattern allows (format
/// letters and literal characters) and, after "^", those it refuses.
/// </summary>
internal static class CharacterFilterFactory
{
    /// <summary>
    /// The filter of a pattern; null when the pattern is not valid.
    /// </summary>
    public static CharacterFilter CreateFilter(string pattern)
    {
        if (pattern == null)
        {
            return null;
        }
        SplitTextFilter filter = new SplitTextFilter();
        try
        {
            filter.Format = pattern;
        }
        catch (ArgumentException)
        {
            return null;
        }
        return filter;
    }
}
