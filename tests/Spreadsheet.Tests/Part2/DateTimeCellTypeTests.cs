using System;
using GrapeCity.Wpf.SpreadSheet.CellType;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class DateTimeCellTypeTests
    {
        [Fact]
        public void SerialNumbersReadAsDates()
        {
            Assert.Equal(new DateTime(2024, 1, 1, 12, 0, 0), DateTimeCellType.ToDateTime(45292.5d));
            Assert.Null(DateTimeCellType.ToDateTime(3e6));
            Assert.Null(DateTimeCellType.ToDateTime("not a date"));
        }
    }
}
