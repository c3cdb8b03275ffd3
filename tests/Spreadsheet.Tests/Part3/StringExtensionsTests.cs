/*
 * Checks the string extensions that test whether text is a number, in a general, integer-only or
 * per-type mode. Also checks ToNumber's conversion for nullable types.
 */
using DevComponents.WPF.Controls;
using Xunit;

namespace Spreadsheet.Tests.Part3
{
    public class StringExtensionsTests
    {
        [Fact]
        public void IntegerModeRejectsDecimalsAndSeparators()
        {
            Assert.False("".IsNumber());
            // Empty and null text are not numbers, but in integer mode surrounding spaces and a
            // sign are accepted.
            Assert.False(((string)null).IsNumber(true));
            Assert.True(" -42 ".IsNumber(true));
            Assert.False("1.5".IsNumber(true));
            Assert.True("1.5".IsNumber());
        }

        [Fact]
        public void TypedCheckFollowsTheNumberType()
        {
            Assert.True("200".IsNumber(typeof(byte)));
            // 300 is past byte's maximum of 255, so the typed check fails on range alone.
            Assert.False("300".IsNumber(typeof(byte)));
            Assert.False("1.5".IsNumber(typeof(int)));
        }

        [Fact]
        public void NullableNumberTypeChecksAndConvertsAsItsUnderlyingType()
        {
            Assert.True("5".IsNumber(typeof(int?)));
            Assert.False("x".IsNumber(typeof(int?)));
            Assert.Equal(5, "5".ToNumber(typeof(int?)));
            // Empty text converts to 0, not null, even for a nullable type.
            Assert.Equal(0, "".ToNumber(typeof(int?)));
        }
    }
}
