using System;
using System.Windows;
using System.ComponentModel;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Represents editor that allows user to select a string item from a list.
    /// </summary>
    [System.ComponentModel.DesignTimeVisibleAttribute(false)]
    public class EditorStringListInput : EditorListInput
    {
        /// <summary>
        /// <see cref="EditorStringListInput"/> constructor.
        /// </summary>
        public EditorStringListInput()
            : base()
        {
        }
    }
}

internal class PrefixMatcher
{
    /// <summary>
    /// MaxMatches stays 0 here, so CountingPredicate counts nothing and passes every match.
    /// </summary>
    public PrefixMatcher(string text)
    {
        _prefix = text;
    }
    /// <summary>
    /// Initializes a new instance of the PrefixMatcher class.
    /// </summary>
    public PrefixMatcher(string text, int maxMatchCount)
    {
        _prefix = text;
        _maxMatches = maxMatchCount;
    }
    private string _prefix;

    /// <summary>
    /// Gets or sets the prefix that strings are matched against.
    /// </summary>
    public string Prefix
    {
        get { return _prefix; }
        set { _prefix = value; }
    }

    private int _matchCount = 0;
    /// <summary>
    /// The count persists across predicate calls, so reset it before each new search.
    /// </summary>
    public void ResetMatchCount()
    {
        _matchCount = 0;
    }

    private int _maxMatches = 0;

    /// <summary>
    /// Gets or sets the maximum number of matches counted by the counting predicate.
    /// </summary>
    public int MaxMatches
    {
        get { return _maxMatches; }
        set { _maxMatches = value; }
    }

    public Predicate<string> PrefixPredicate { get { return new Predicate<string>(MatchesPrefix); } }
    private bool MatchesPrefix(string match)
    {
        // Only the candidate is lowercased, so Prefix must already be lower case for letters to
        // match.
        return match.ToLower().StartsWith(_prefix);
    }

    public Predicate<string> CountingPredicate { get { return new Predicate<string>(MatchesPrefixCounted); } }
    private bool MatchesPrefixCounted(string match)
    {
        // Once the count passes MaxMatches, every later string is rejected until ResetMatchCount.
        if (_matchCount > _maxMatches)
            return false;

        bool retval = match.ToLower().StartsWith(_prefix);
        // Counting happens only when a limit is set, so MaxMatches 0 means no limit.
        if (retval && _maxMatches > 0)
            _matchCount++;

        return retval;
    }
}
