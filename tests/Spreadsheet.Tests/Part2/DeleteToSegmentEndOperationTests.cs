/*
 * Checks that DeleteToSegmentEndOperation, run with the caret at the end of the integer part,
 * clears the whole fraction.
 */
using GrapeCity.Windows.Text;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class DeleteToSegmentEndOperationTests
    {
        [Fact]
        public void FromTheIntegerEndTheWholeFractionGoes()
        {
            SignedNumericEditor editor = new SignedNumericEditor();
            editor.SetValue(12.34m, false);
            // The caret is placed at the last position of the integer part, just before the
            // fraction.
            CharPosition caret = new CharPosition(1, editor.IntegerPart.Length);
            editor.SetSelection(caret, caret);
            new DeleteToSegmentEndOperation().Execute(editor, new OperationContext());
            // 12.34 becomes 12: the integer digits stay and every fraction digit goes.
            Assert.Equal(12m, editor.Value);
        }
    }
}
