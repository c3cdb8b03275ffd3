using System.Collections.Generic;
using GrapeCity.Wpf.SpreadSheet;
using Xunit;

namespace Spreadsheet.Tests.Part1
{
    public class DataValidationContextTests
    {
        [Fact]
        public void AFailedEditKeepsItsMessageAndCountsAsAnEditError()
        {
            var context = new DataValidationContext(null, 3, 4, "Value must be a number");

            Assert.True(context.IsEditError);
            Assert.True(context.IsInvalid);
            Assert.False(context.IsFocused);
            Assert.Equal("Value must be a number", context.EditingErrorException);
            Assert.Equal(3, context.Row);
            Assert.Equal(4, context.Column);
        }

        [Fact]
        public void ChangingAFlagAnnouncesItOnceAndOnlyWhenItChanges()
        {
            var context = new DataValidationContext(null, 0, 0, null, false, true, false);
            var changed = new List<string>();
            context.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            context.IsFocused = true;
            context.IsFocused = true;
            context.EditingErrorException = "x";

            Assert.Equal(new[] { "IsFocused", "EditingErrorException" }, changed);
        }
    }
}
