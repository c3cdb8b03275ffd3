using System.Collections.Generic;
using System.Globalization;
using GrapeCity.Spreadsheet;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class LayoutManagerTests
    {
        private static Worksheet NewSheet()
        {
            return ((Workbook)new WorkbookSet(null, CultureInfo.InvariantCulture).Workbooks.Add()).ActiveSheet;
        }

        [Fact]
        public void MergedBlockSearchGrowsThroughChainedMerges()
        {
            var sheet = NewSheet();
            sheet.Cells["B2:C3"].Merge();
            sheet.Cells["D1:E2"].Merge();
            sheet.Cells["A5:B5"].Merge();

            Assert.True(sheet.LayoutManager.FindMergedCell(1, 2, 1, 3, out Reference grown));
            Assert.Equal(new Reference(0, 1, 2, 4), grown);
            Assert.False(sheet.LayoutManager.FindMergedCell(9, 9, 9, 9, out _));
        }

        [Fact]
        public void LayoutRunsSplitAtHiddenAndResizedRows()
        {
            var sheet = NewSheet();
            sheet.RowCount = 10;
            sheet.Cells["A3"].RowHeight = 40;
            sheet.Rows[5].RowHeight = 0;
            var runs = new List<(int, int, int)>();

            sheet.LayoutManager.GenerateUILayout(0, 9, true, (start, end, size, resizable, policy) => runs.Add((start, end, size)));

            int normal = sheet.LayoutManager.GetRowHeight(-1);
            Assert.Equal(new[] { (0, 1, normal), (2, 2, 40), (3, 4, normal), (5, 5, 0), (6, 9, normal) }, runs);
        }
    }
}
