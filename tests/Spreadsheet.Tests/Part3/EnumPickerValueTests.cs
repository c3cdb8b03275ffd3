using System;
using DevComponents.WPF.Controls;
using Xunit;

namespace Spreadsheet.Tests.Part3
{
    public class EnumPickerValueTests
    {
        private enum Big : long
        {
            Small = 3,
            Huge = long.MaxValue
        }

        [Fact]
        public void IntegerValueIsNullWhenUnsetAndOverflowsOutsideIntRange()
        {
            Assert.Null(new EnumPickerValue().IntegerValue);
            Assert.Equal(3, new EnumPickerValue { Value = Big.Small }.IntegerValue);
            Assert.Throws<OverflowException>(() => new EnumPickerValue { Value = Big.Huge }.IntegerValue);
        }

        [Fact]
        public void OnlyARealSelectionChangeIsReported()
        {
            var value = new EnumPickerValue();
            int raised = 0;
            value.PropertyChanged += (s, e) => raised++;
            value.IsSelected = false;
            value.IsSelected = true;
            value.IsSelected = true;
            Assert.Equal(1, raised);
        }
    }
}
