/// <summary>
/// The words of a date display format and the tokenizer that finds them. Longer words are tried
/// first, so "yyyy" is one token and not two "yy". Quoted text and escaped characters are literal.
/// </summary>
internal static class DateFormatInfo
{
    /// <summary>
    /// The standard date and time format specifiers; one of them alone is a whole system format.
    /// </summary>
    public const string StandardFormatChars = "dDfFgGmMoOrRstTuUyY";

    /// <summary>
    /// Built on the first read of Grammar and then reused by every caller.
    /// </summary>
    private static PatternTokenizer _grammar;

    public static PatternTokenizer Grammar
    {
        get
        {
            if (_grammar == null)
            {
                // The backslash is the escape character, and characters that match no keyword come
                // out as the tokenizer's literal kind.
                PatternTokenizer grammar = new PatternTokenizer('\\', PatternTokenizer.LiteralKind);
                // Each group of letters is added from the longest word to the shortest, following
                // the longest-first rule. For example, "yyyyy" splits into "yyyy" and then "y".
                Add(grammar, TokenKind.PaddedLongYear, "yyyy");
                Add(grammar, TokenKind.LongYear, "yyy");
                Add(grammar, TokenKind.PaddedShortYear, "yy");
                Add(grammar, TokenKind.ShortYear, "y");
                // Case matters: uppercase M is a month, while lowercase m further down is a
                // minute.
                Add(grammar, TokenKind.MonthName, "MMMM");
                Add(grammar, TokenKind.AbbreviatedMonthName, "MMM");
                Add(grammar, TokenKind.PaddedMonth, "MM");
                Add(grammar, TokenKind.Month, "M");
                Add(grammar, TokenKind.WeekdayName, "dddd");
                Add(grammar, TokenKind.AbbreviatedWeekdayName, "ddd");
                Add(grammar, TokenKind.PaddedDay, "dd");
                Add(grammar, TokenKind.Day, "d");
                // Uppercase H and lowercase h are separate kinds, Hour and ShortHour, each with
                // its own padded two-letter form.
                Add(grammar, TokenKind.PaddedHour, "HH");
                Add(grammar, TokenKind.Hour, "H");
                Add(grammar, TokenKind.PaddedShortHour, "hh");
                Add(grammar, TokenKind.ShortHour, "h");
                Add(grammar, TokenKind.PaddedMinute, "mm");
                Add(grammar, TokenKind.Minute, "m");
                Add(grammar, TokenKind.PaddedSecond, "ss");
                Add(grammar, TokenKind.Second, "s");
                // "tt" comes before "t", so "tt" is read as AmPm and never as two AbbreviatedAmPm
                // tokens.
                Add(grammar, TokenKind.AmPm, "tt");
                Add(grammar, TokenKind.AbbreviatedAmPm, "t");
                // The era name forms run from three letters down to one, again longest first.
                Add(grammar, TokenKind.EraName, "ggg");
                Add(grammar, TokenKind.AbbreviatedEraName, "gg");
                Add(grammar, TokenKind.EraSymbol, "g");
                // Era-year words use e and E, which have nothing to do with the d, M or y words
                // above.
                Add(grammar, TokenKind.PaddedEraYear, "ee");
                Add(grammar, TokenKind.EraYear, "e");
                Add(grammar, TokenKind.PaddedEraYearWithFirstYear, "EE");
                Add(grammar, TokenKind.EraYearWithFirstYear, "E");
                // The single letter "A" is its own keyword, so any unescaped A in a format reads
                // as AnnoDomini and not as literal text.
                Add(grammar, TokenKind.AnnoDomini, "A");
                // The field is set only after every rule has been added, so any later read through
                // Grammar gets the complete tokenizer.
                _grammar = grammar;
            }

            return _grammar;
        }
    }

    /// <summary>
    /// Each keyword becomes a KeywordRule, tagged with its kind object through TokenRule.
    /// </summary>
    private static void Add(PatternTokenizer grammar, object kind, string keyword)
    {
        grammar.Add(new TokenRule(kind, new KeywordRule(keyword)));
    }

    /// <summary>
    /// Token kinds; tokens are told apart by reference.
    /// </summary>
    internal static class TokenKind
    {
        /// <summary>
        /// String literals are interned, so every kind needs its own text; two kinds written with
        /// the same literal would be the same reference and could not be told apart.
        /// </summary>
        public static readonly object ShortYear = "ShortYear";
        public static readonly object PaddedShortYear = "PaddedShortYear";
        public static readonly object LongYear = "LongYear";
        public static readonly object PaddedLongYear = "PaddedLongYear";
        public static readonly object Month = "Month";
        public static readonly object PaddedMonth = "PaddedMonth";
        public static readonly object AbbreviatedMonthName = "AbbreviatedMonthName";
        public static readonly object MonthName = "MonthName";
        public static readonly object AbbreviatedWeekdayName = "AbbreviatedWeekdayName";
        public static readonly object WeekdayName = "WeekdayName";
        public static readonly object Day = "Day";
        public static readonly object PaddedDay = "PaddedDay";
        public static readonly object Hour = "Hour";
        public static readonly object PaddedHour = "PaddedHour";
        public static readonly object ShortHour = "ShortHour";
        public static readonly object PaddedShortHour = "PaddedShortHour";
        public static readonly object Minute = "Minute";
        public static readonly object PaddedMinute = "PaddedMinute";
        public static readonly object Second = "Second";
        public static readonly object PaddedSecond = "PaddedSecond";
        public static readonly object AbbreviatedAmPm = "AbbreviatedAmPm";
        public static readonly object AmPm = "AmPm";
        public static readonly object EraSymbol = "EraSymbol";
        public static readonly object AbbreviatedEraName = "AbbreviatedEraName";
        public static readonly object EraName = "EraName";
        public static readonly object EraYear = "EraYear";
        public static readonly object PaddedEraYear = "PaddedEraYear";
        public static readonly object EraYearWithFirstYear = "EraYearWithFirstYear";
        public static readonly object PaddedEraYearWithFirstYear = "PaddedEraYearWithFirstYear";
        public static readonly object AnnoDomini = "AnnoDomini";
    }
}
