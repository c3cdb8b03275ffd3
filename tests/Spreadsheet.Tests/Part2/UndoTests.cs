/*
 * Checks how Undo records and merges edits, and how EditableText undoes them.
 */
using GrapeCity.Windows.Views.Documents;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class UndoTests
    {
        [Fact]
        public void BackspacesMergeWithTextPrepended()
        {
            Undo undo = new Undo();
            // Two one-character deletes are recorded, the second just before the first as
            // backspace produces them; they merge into one action that starts at 3 and holds cd,
            // with the later text prepended.
            undo.RecordAction(EditKind.Delete, 4, 1, "d");
            undo.RecordAction(EditKind.Delete, 3, 1, "c");
            UndoAction action = undo.TakeUndoAction();
            Assert.Equal(3, action.Start);
            Assert.Equal("cd", action.Text);
        }

        [Fact]
        public void BackspaceThenTypingOverTheCharacterBeforeUndoesToTheOriginal()
        {
            EditableText text = new EditableText();
            text.SetText("ABCD");
            // Removing C and then replacing B with Z records two edits, and a single UndoLast is
            // expected to restore ABCD.
            text.Remove(2, 1);
            text.Replace(1, 1, "Z");
            Assert.Equal("AZD", text.Text);
            text.UndoLast();
            Assert.Equal("ABCD", text.Text);
        }

        [Fact]
        public void DisabledUndoRecordsNothing()
        {
            // With Enable false, RecordAction keeps nothing, so CanUndo stays false.
            Undo undo = new Undo { Enable = false };
            undo.RecordAction(EditKind.Insert, 0, 1, "");
            Assert.False(undo.CanUndo);
        }
    }
}
