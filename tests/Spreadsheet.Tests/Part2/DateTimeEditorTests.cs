using System;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class DateTimeEditorTests
    {
        private static DateTimeEditor CreateDateEditor()
        {
            DateTimeEditor editor = new DateTimeEditor();
            editor.TryAddField(new YearEditor(editor));
            editor.TryAddField(new MonthEditor(editor, MonthPattern.Number));
            editor.TryAddField(new DayEditor(editor));
            return editor;
        }

        [Fact]
        public void ValueFillsTheFieldsWithTheEraYear()
        {
            DateTimeEditor editor = CreateDateEditor();
            editor.Value = new DateTime(2024, 2, 29);
            Assert.Equal(6, editor.GetField(YearEditor._TypeId).Value);
            Assert.Equal(2, editor.GetField(MonthEditor._TypeId).Value);
            Assert.Equal(29, editor.GetField(DayEditor._TypeId).Value);
        }

        [Fact]
        public void ContextualDayMaximumFollowsTheMonth()
        {
            DateTimeEditor editor = CreateDateEditor();
            editor.Value = new DateTime(2023, 2, 10);
            DateTimeEntity day = editor.GetField(DayEditor._TypeId);
            Assert.Equal(28, day.GetMaxValueFor(ValidateMode.Contextual));
            Assert.Equal(31, day.GetMaxValueFor(ValidateMode.Absolute));
        }

        [Fact]
        public void MinimumAboveMaximumThrows()
        {
            DateTimeEditor editor = CreateDateEditor();
            editor.MaxValue = new DateTime(2000, 1, 1);
            Assert.Throws<ArgumentOutOfRangeException>(() => editor.MinValue = new DateTime(2001, 1, 1));
        }
    }
}
