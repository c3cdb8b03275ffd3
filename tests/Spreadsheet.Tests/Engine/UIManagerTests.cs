using System.Collections.Generic;
using System.Globalization;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.UI;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class UIManagerTests
    {
        private sealed class Recorder : UIManager
        {
            public readonly List<string> Changes = new List<string>();

            protected override void OnDataChanged(IWorksheet worksheet, int row, int column, int row2, int column2, ActionCategory invalidateCategory)
            {
                Changes.Add(row + "," + column + " +" + RemainedDataChangedCount);
            }
        }

        [Fact]
        public void CellWritesReachTheViewAndAreHeldBackUntilTheUpdateEnds()
        {
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            var recorder = new Recorder();
            set.UIManager = recorder;
            var sheet = set.Workbooks.Add().ActiveSheet;

            sheet.Cells[0, 0].Value = 1.0;
            Assert.Equal(new[] { "0,0 +0" }, recorder.Changes);

            set.BeginUpdate();
            sheet.Cells[1, 0].Value = 2.0;
            sheet.Cells[2, 1].Formula = "=A1+A2";
            Assert.Single(recorder.Changes);
            set.EndUpdate();
            Assert.Equal(new[] { "0,0 +0", "1,0 +1" }, recorder.Changes);
        }
    }
}
