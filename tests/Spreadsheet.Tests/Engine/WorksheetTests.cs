using System;
using GrapeCity.Spreadsheet;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class WorksheetTests
    {
        [Fact]
        public void ProtectedSheetRefusesLockedCellsAndRecalculatesOnUnlockedInput()
        {
            // The viewer's own steps: the active sheet through IWorkbook, B4:B10 unlocked, ISheet.Protect(null).
            IWorkbook workbook = EngineFiles.Open(EngineFiles.EventBudgetPath);
            var sheet = workbook.ActiveSheet;
            sheet.Cells["B4:B10"].Locked = false;
            (sheet as ISheet).Protect(null);

            Assert.True(sheet.ProtectContents);
            Assert.Throws<InvalidOperationException>(() => sheet.Cells["A4"].Value = "Hall");
            Assert.Throws<InvalidOperationException>(() => sheet.Cells["B12"].Formula = "=1");
            Assert.Equal("Venue", sheet.Cells["A4"].Value);

            double total = (double)sheet.Cells["B12"].Value;
            sheet.Cells["B5"].Value = 2000.0;
            Assert.Equal(total + 200, (double)sheet.Cells["B12"].Value, 6);
        }

        [Fact]
        public void UnprotectNeedsTheMatchingPassword()
        {
            var sheet = EngineFiles.Open(EngineFiles.EventBudgetPath).ActiveSheet;
            sheet.Protect("secret");

            Assert.False(sheet.Unprotect("wrong"));
            Assert.True(sheet.ProtectContents);
            Assert.True(sheet.Unprotect("secret"));
            sheet.Cells["A4"].Value = "Hall";
            Assert.Equal("Hall", sheet.Cells["A4"].Value);
        }
    }
}
