/*
 * Checks SelectionAwareDocument, a document made of fields in which a delete at the start of a
 * field takes a character from the field before it.
 */
using GrapeCity.Windows.Text;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class SelectionAwareDocumentTests
    {
        /// <summary>
        /// Builds a document of two digits, a slash and two digits, with the caret at field 0,
        /// offset 0; CharPosition pairs a field index with an offset in that field.
        /// </summary>
        private static SelectionAwareDocument CreateDate()
        {
            SelectionAwareDocument document = new SelectionAwareDocument();
            document.Fields.Add(new IntegerSegment(2, 0, 99));
            document.Fields.Add(new LiteralSegment("/"));
            document.Fields.Add(new IntegerSegment(2, 0, 99));
            document.SetSelection(new CharPosition(0, 0), new CharPosition(0, 0));
            return document;
        }

        [Fact]
        public void BackspaceAtAFieldStartDeletesFromTheFieldBefore()
        {
            SelectionAwareDocument document = CreateDate();
            string text = "1234";
            // Insert flows across fields: 12 fills field 0, the literal slash is passed over, and
            // 34 fills field 2, leaving the caret at its end.
            document.Insert(ref text);
            Assert.Equal("12/34", document.Text);
            Assert.Equal(new CharPosition(2, 2), document.SelectionEnd);
            // With the caret at the start of field 2, DeleteCommand passes over the literal and
            // removes the last digit of field 0, which leaves an underscore placeholder.
            CharPosition start = new CharPosition(2, 0);
            document.SetSelection(start, start);
            new DeleteCommand().Execute(document, new OperationContext());
            Assert.Equal("1_/34", document.Text);
        }
    }
}
