/*
 * Checks EditableText's undo of typed characters and the TextChanging event's ability to cancel a
 * change.
 */
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class EditableTextTests
    {
        [Fact]
        public void TypingThenUndoRestoresTheText()
        {
            EditableText text = new EditableText();
            text.SetText("abc");
            text.Insert(3, "d");
            text.Insert(4, "e");
            Assert.Equal("abcde", text.Text);
            // "d" and "e" went in as two inserts, yet one UndoLast takes back both, so both edits
            // form a single undo step.
            text.UndoLast();
            Assert.Equal("abc", text.Text);
        }

        [Fact]
        public void CanceledChangeLeavesTheText()
        {
            EditableText text = new EditableText();
            text.SetText("abc");
            // Setting Cancel in the handler stops the Replace, so the text stays "abc".
            text.TextChanging += (s, e) => e.Cancel = true;
            text.Replace(0, 1, "x");
            Assert.Equal("abc", text.Text);
        }
    }
}
