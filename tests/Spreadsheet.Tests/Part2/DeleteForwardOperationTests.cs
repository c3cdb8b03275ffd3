/*
 * Checks that a forward delete with the caret just before the group separator in a
 * SignedNumericEditor removes the digit after the separator.
 */
using GrapeCity.Windows.Text;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class DeleteForwardOperationTests
    {
        [Fact]
        public void DeleteBeforeAGroupSeparatorRemovesTheDigitAfterIt()
        {
            SignedNumericEditor editor = new SignedNumericEditor();
            editor.SetValue(1234m, false);
            // With 1234 shown grouped, the separator sits after the first digit, so its index is
            // greater than 0.
            int separator = editor.IntegerPart.Text.IndexOf(editor.IntegerPart.GroupSeparator);
            Assert.True(separator > 0);
            CharPosition caret = new CharPosition(1, separator);
            editor.SetSelection(caret, caret);
            new DeleteForwardOperation().Execute(editor, new OperationContext());
            // The separator is skipped and the 2 after it is deleted, turning 1234 into 134.
            Assert.Equal(134m, editor.Value);
        }
    }
}
