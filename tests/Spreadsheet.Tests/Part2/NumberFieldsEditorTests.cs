/*
 * Checks NumberFieldsEditor.AdjustToDigits: with true it rounds up toward positive infinity, so
 * 12.345 becomes 12.35 and -12.345 becomes -12.34; with false, 12.345 becomes 12.34.
 */
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class NumberFieldsEditorTests
    {
        [Fact]
        public void AdjustToDigitsRoundsTowardTheGivenDirection()
        {
            Assert.Equal(12.35m, NumberFieldsEditor.AdjustToDigits(12.345m, 2, true));
            Assert.Equal(12.34m, NumberFieldsEditor.AdjustToDigits(12.345m, 2, false));
            Assert.Equal(-12.34m, NumberFieldsEditor.AdjustToDigits(-12.345m, 2, true));
            // A negative digit count acts left of the decimal point: 1234 at -2 becomes 1200.
            Assert.Equal(1200m, NumberFieldsEditor.AdjustToDigits(1234m, -2, false));
        }
    }
}
