/*
 * Checks that a DateTimeEditor built from year, month and day fields limits the day by the month
 * it currently holds.
 */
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
            // The fields are added in year, month, day order and looked up later by each type's
            // _TypeId.
            editor.TryAddField(new YearEditor(editor));
            editor.TryAddField(new MonthEditor(editor, MonthPattern.Number));
            editor.TryAddField(new DayEditor(editor));
            return editor;
        }

        [Fact]
        public void ContextualDayMaximumFollowsTheMonth()
        {
            DateTimeEditor editor = CreateDateEditor();
            editor.Value = new DateTime(2023, 2, 10);
            Assert.Equal(5, editor.GetField(YearEditor._TypeId).Value);
            DateTimeEntity day = editor.GetField(DayEditor._TypeId);
            // February 2023 is not a leap year, so the contextual maximum is 28. The absolute
            // maximum ignores the month and stays 31.
            Assert.Equal(28, day.GetMaxValueFor(ValidateMode.Contextual));
            Assert.Equal(31, day.GetMaxValueFor(ValidateMode.Absolute));
        }
    }
}
