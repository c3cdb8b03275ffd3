/*
 * Runs the signed numeric editor through insertion, clearing, backspace and direct value setting.
 * Each test checks the decimal Value, the current sign, the ValueChanged event or the
 * OperationResult flags that the call returns.
 */
using GrapeCity.Windows.Text;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class SignedNumericEditorTests
    {
        [Fact]
        public void TypedDigitsAndMinusMakeANegativeValue()
        {
            SignedNumericEditor editor = new SignedNumericEditor();
            string text = "-42";
            // The leading minus sets CurrentSign to Negative and the digits give 42, so Value
            // reads -42.
            editor.Insert(ref text);
            Assert.Equal(-42m, editor.Value);
            Assert.Equal(SignState.Negative, editor.CurrentSign);
        }

        [Fact]
        public void PasteWithoutDigitsOrSignsLeavesAnEmptyEditorAlone()
        {
            SignedNumericEditor editor = new SignedNumericEditor();
            editor.Clear();
            bool valueChanged = false;
            editor.ValueChanged += (sender, e) => valueChanged = true;
            string text = "abc";
            // With no digit or sign to take, the paste fails and is flagged as invalid. Value
            // stays null and ValueChanged is not raised, since the empty editor is left unchanged.
            Assert.Equal(OperationResult.Fail | OperationResult.HasInvalid, editor.InsertWithSign(ref text));
            Assert.Null(editor.Value);
            Assert.False(valueChanged);
        }

        [Fact]
        public void BackspaceRemovesTheLastDigit()
        {
            SignedNumericEditor editor = new SignedNumericEditor();
            editor.SetValue(123m, false);
            // This places the caret after the integer part's last character, so the backspace
            // deletes the 3 of 123 and leaves 12.
            CharPosition end = new CharPosition(1, editor.IntegerPart.Length);
            editor.SetSelection(end, end);
            new BackspaceOperation().Execute(editor, new OperationContext());
            Assert.Equal(12m, editor.Value);
        }

        [Fact]
        public void ValueOfTheForbiddenSignIsRefused()
        {
            SignedNumericEditor editor = new SignedNumericEditor();
            // With only positive values allowed, setting -1 is refused with a plain Fail and no
            // other flag.
            editor.ValueSign = ValueSignControl.Positive;
            Assert.Equal(OperationResult.Fail, editor.SetValue(-1m, false));
        }
    }
}
