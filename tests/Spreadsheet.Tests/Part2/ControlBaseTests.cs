using System;
using System.IO;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class ControlBaseTests
    {
        [Fact]
        public void EnumValueMustBeNamedOrAFlagCombination()
        {
            Assert.True(ControlBase._emo(typeof(DayOfWeek), DayOfWeek.Friday));
            Assert.False(ControlBase._emo(typeof(DayOfWeek), (DayOfWeek)9));
            Assert.True(ControlBase._emo(typeof(FileAttributes), FileAttributes.Hidden | FileAttributes.ReadOnly));
            Assert.False(ControlBase._emo(typeof(FileAttributes), (FileAttributes)(1 << 30)));
            Assert.False(ControlBase._emo(typeof(DayOfWeek), null));
        }
    }
}
