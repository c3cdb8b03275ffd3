/*
 * Checks SegmentActionExecutor running edit actions against a SignedNumericEditor, covering undo
 * and the cancellable TextChanging event.
 */
using GrapeCity.Windows.Text;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class SegmentActionExecutorTests
    {
        [Fact]
        public void ToggleUndoGoesBackAndForth()
        {
            SignedNumericEditor editor = new SignedNumericEditor();
            SegmentActionExecutor executor = new SegmentActionExecutor(editor);
            decimal? before = editor.Value;
            // Undo must be enabled before Execute, or the insert is not recorded.
            executor.UndoEnabled = true;
            executor.Execute(new InsertAction("7"), true, true, true);
            Assert.Equal(7m, editor.Value);
            // ToggleUndo reverts the last action and a second call reapplies it, so it alternates
            // between two states instead of walking further back.
            executor.ToggleUndo();
            Assert.Equal(before, editor.Value);
            executor.ToggleUndo();
            Assert.Equal(7m, editor.Value);
        }

        [Fact]
        public void CancelledTextChangingLeavesTextAlone()
        {
            SignedNumericEditor editor = new SignedNumericEditor();
            SegmentActionExecutor executor = new SegmentActionExecutor(editor);
            decimal? before = editor.Value;
            // The executor must be enabled, and the handler cancels every change. ExecuteByName
            // therefore finds and runs InsertAction by name, but its text never reaches the
            // editor, and the returned context records the cancellation.
            executor.IsEnabled = true;
            executor.TextChanging += (s, e) => e.Cancel = true;
            OperationContext context = executor.ExecuteByName("InsertAction", new object[] { "5" });
            Assert.True(context.Canceled);
            Assert.Equal(before, editor.Value);
        }
    }
}
