using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class PatternTokenizerTests
    {
        [Fact]
        public void LongestDateWordWinsAndQuotedOrEscapedTextIsLiteral()
        {
            PatternTokenizer.TokenList tokens = DateFormatInfo.Grammar.Parse("yyyy\"/\"MM\\d");
            Assert.Equal(4, tokens.Count);
            Assert.Same(DateFormatInfo.TokenKind.PaddedLongYear, tokens[0].Kind);
            Assert.Same(PatternTokenizer.LiteralKind, tokens[1].Kind);
            Assert.Equal("/", tokens[1].Text);
            Assert.Same(DateFormatInfo.TokenKind.PaddedMonth, tokens[2].Kind);
            Assert.Equal("d", tokens[3].Text);
        }

        [Fact]
        public void UnclosedDelimiterIsAFormatError()
        {
            PatternTokenizer grammar = new PatternTokenizer('\\', PatternTokenizer.DoubleQuotationMarkTokenKey);
            grammar.Add(new TokenRule("Filling", new SimpleDelimitedRule('\\', '{', '}', false)));
            Assert.Equal("*", grammar.Parse("a{*}")[1].Text);
            Assert.Throws<System.FormatException>(() => grammar.Parse("a{*"));
        }
    }
}
