using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Splits a pattern into tokens. At each place the rules are tried in the order added; the first
/// that matches gives a token of its key. Text no rule takes is gathered into literal tokens; an
/// escape character makes the next character literal, and double-quoted text becomes one token of
/// the quoted key.
/// </summary>
internal class PatternTokenizer
{
    public static readonly object LiteralKind = "Literal";

    public static readonly object DoubleQuotationMarkTokenKey = "DoubleQuotationMark";

    public static readonly object NonDoubleQuotationMarkTokenKey = "NonDoubleQuotationMark";

    private const char NoEscape = '\0';

    private readonly List<TokenRule> _rules = new List<TokenRule>();
    private readonly char _escape;
    private readonly object _quotedKey;

    /// <summary>
    /// Only the added rules apply: no escape and no quoted text.
    /// </summary>
    public PatternTokenizer()
    {
        _escape = NoEscape;
    }

    public PatternTokenizer(char escape, object quotedKey)
    {
        _escape = escape;
        _quotedKey = quotedKey;
    }

    public void Add(TokenRule rule)
    {
        if (rule == null)
        {
            throw new ArgumentNullException("rule");
        }

        _rules.Add(rule);
    }

    public TokenList Parse(string text)
    {
        TokenList tokens = new TokenList();
        if (string.IsNullOrEmpty(text))
        {
            return tokens;
        }

        StringBuilder literal = new StringBuilder();
        int index = 0;
        while (index < text.Length)
        {
            string tokenText;
            int length;
            TokenRule rule = Match(text, index, out tokenText, out length);
            if (rule != null)
            {
                FlushLiteral(tokens, literal);
                tokens.Add(new FormatToken(rule.Key, tokenText));
                index += length;
                continue;
            }

            char c = text[index];
            if (_escape != NoEscape && c == _escape)
            {
                if (index + 1 >= text.Length)
                {
                    throw new FormatException("The pattern ends with an escape character.");
                }

                literal.Append(text[index + 1]);
                index += 2;
                continue;
            }

            if (_quotedKey != null && c == '"')
            {
                int end = DelimitedRule.FindClose(text, index + 1, c, _escape);
                if (end == -1)
                {
                    throw new FormatException("A quoted text in the pattern is not closed.");
                }

                FlushLiteral(tokens, literal);
                tokens.Add(new FormatToken(_quotedKey, DelimitedRule.Unescape(text.Substring(index + 1, end - index - 1), _escape)));
                index = end + 1;
                continue;
            }

            literal.Append(c);
            index++;
        }

        FlushLiteral(tokens, literal);
        return tokens;
    }

    private TokenRule Match(string text, int index, out string tokenText, out int length)
    {
        foreach (TokenRule rule in _rules)
        {
            length = rule.Rule.Match(text, index, out tokenText);
            if (length > 0)
            {
                return rule;
            }
        }

        tokenText = null;
        length = 0;
        return null;
    }

    private static void FlushLiteral(TokenList tokens, StringBuilder literal)
    {
        if (literal.Length > 0)
        {
            tokens.Add(new FormatToken(LiteralKind, literal.ToString()));
            literal.Length = 0;
        }
    }

    internal class TokenList : List<FormatToken>
    {
    }

    internal class FormatToken
    {
        private readonly object _kind;
        private readonly string _text;

        public FormatToken(object kind, string text)
        {
            _kind = kind;
            _text = text ?? string.Empty;
        }

        public object Kind
        {
            get
            {
                return _kind;
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }
        }
    }
}

/// <summary>
/// A rule and the key of the tokens it makes.
/// </summary>
internal class TokenRule
{
    private readonly object _key;
    private readonly MatchRule _rule;

    public TokenRule(object key, MatchRule rule)
    {
        if (rule == null)
        {
            throw new ArgumentNullException("rule");
        }

        _key = key;
        _rule = rule;
    }

    public object Key
    {
        get
        {
            return _key;
        }
    }

    public MatchRule Rule
    {
        get
        {
            return _rule;
        }
    }
}

/// <summary>
/// Decides whether a token starts at an index.
/// </summary>
internal abstract class MatchRule
{
    /// <summary>
    /// The number of characters the token takes at index, or 0 when it does not start there.
    /// </summary>
    public abstract int Match(string text, int index, out string tokenText);
}

/// <summary>
/// A fixed word, such as "yyyy".
/// </summary>
internal class KeywordRule : MatchRule
{
    private readonly string _keyword;

    public KeywordRule(string keyword)
    {
        if (string.IsNullOrEmpty(keyword))
        {
            throw new ArgumentNullException("keyword");
        }

        _keyword = keyword;
    }

    public override int Match(string text, int index, out string tokenText)
    {
        if (string.CompareOrdinal(text, index, _keyword, 0, _keyword.Length) == 0)
        {
            tokenText = _keyword;
            return _keyword.Length;
        }

        tokenText = null;
        return 0;
    }
}

/// <summary>
/// Text between an open and a close character; an escape character inside makes the next one
/// plain. The token text is the content without the delimiters unless includeDelimiters.
/// </summary>
internal class DelimitedRule : MatchRule
{
    private readonly char _escape;
    private readonly char _open;
    private readonly char _close;

    protected DelimitedRule(char escape, char open, char close)
    {
        _escape = escape;
        _open = open;
        _close = close;
    }

    protected char Escape
    {
        get
        {
            return _escape;
        }
    }

    public override int Match(string text, int index, out string tokenText)
    {
        tokenText = null;
        if (text[index] != _open)
        {
            return 0;
        }

        int end = FindClose(text, index + 1, _close, _escape);
        if (end == -1)
        {
            throw new FormatException("'" + _open + "' has no matching '" + _close + "' in the pattern.");
        }

        tokenText = MakeText(text.Substring(index, end - index + 1), text.Substring(index + 1, end - index - 1));
        return end - index + 1;
    }

    protected virtual string MakeText(string whole, string content)
    {
        return content;
    }

    /// <summary>
    /// Index of the first unescaped close character at or after start, or -1.
    /// </summary>
    internal static int FindClose(string text, int start, char close, char escape)
    {
        for (int i = start; i < text.Length; i++)
        {
            if (escape != '\0' && text[i] == escape)
            {
                i++;
                continue;
            }

            if (text[i] == close)
            {
                return i;
            }
        }

        return -1;
    }

    internal static string Unescape(string text, char escape)
    {
        if (escape == '\0' || text.IndexOf(escape) == -1)
        {
            return text;
        }

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == escape && i + 1 < text.Length)
            {
                i++;
            }

            sb.Append(text[i]);
        }

        return sb.ToString();
    }
}

internal class SimpleDelimitedRule : DelimitedRule
{
    private readonly bool _includeDelimiters;

    public SimpleDelimitedRule(char escape, char open, char close, bool includeDelimiters)
        : base(escape, open, close)
    {
        _includeDelimiters = includeDelimiters;
    }

    protected override string MakeText(string whole, string content)
    {
        return _includeDelimiters ? whole : Unescape(content, Escape);
    }
}

/// <summary>
/// Delimited text whose content must parse with another tokenizer; the token text is the raw
/// content, for that tokenizer to read again.
/// </summary>
internal class NestedDelimitedRule : DelimitedRule
{
    private readonly PatternTokenizer _inner;

    public NestedDelimitedRule(char escape, char open, char close, PatternTokenizer inner)
        : base(escape, open, close)
    {
        if (inner == null)
        {
            throw new ArgumentNullException("inner");
        }

        _inner = inner;
    }

    protected override string MakeText(string whole, string content)
    {
        _inner.Parse(content);
        return content;
    }
}

/// <summary>
/// Takes any one character, and rejects the pattern with the given message where one of the
/// prohibited strings starts.
/// </summary>
internal class ProhibitedContentRule : MatchRule
{
    private readonly string[] _prohibited;
    private readonly string _message;

    public ProhibitedContentRule(string[] prohibited, string message)
    {
        _prohibited = prohibited ?? new string[0];
        _message = message;
    }

    public override int Match(string text, int index, out string tokenText)
    {
        foreach (string value in _prohibited)
        {
            if (!string.IsNullOrEmpty(value) && string.CompareOrdinal(text, index, value, 0, value.Length) == 0)
            {
                throw new FormatException(_message);
            }
        }

        tokenText = text.Substring(index, 1);
        return 1;
    }
}
