using System.Collections.Generic;

/// <summary>
/// Characters that may not appear in single-line texts, literals and separators.
/// </summary>
internal static class ExcludedCharacters
{
    /// <summary>
    /// Control characters no mask literal, prompt or separator may contain.
    /// </summary>
    public static readonly List<char> Characters = new List<char>(new char[] { '\r', '\n', '\t' });

    /// <summary>
    /// Line breaks.
    /// </summary>
    public static readonly List<char> LineBreaks = new List<char>(new char[] { '\r', '\n' });

    /// <summary>
    /// Line and paragraph breaks, which make a text multi-line.
    /// </summary>
    public static readonly List<char> MultilinePunctuationChars = new List<char>(new char[] { '\r', '\n', '\u2028', '\u2029' });

    /// <summary>
    /// Characters that break a number format; NUL is not among them.
    /// </summary>
    public static readonly List<char> FormatExceptionChar = new List<char>(new char[] { '\r', '\n', '\t' });
}
