using System.IO;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO;
using GrapeCity.Spreadsheet.Printing;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class PageSetupTests
    {
        [Fact]
        public void PageSetupIsSavedAndOpenedAgain()
        {
            var book = EngineFiles.Open(EngineFiles.EventBudgetPath);
            IPageSetup setup = book.ActiveSheet.PageSetup;
            setup.Orientation = PageOrientation.Landscape;
            setup.LeftMargin = 1.25;
            setup.FitToPagesWide = 2;
            setup.FitToPagesTall = -4105; // as many pages tall as the width needs
            setup.FitToPages = true;
            setup.PrintErrors = PrintErrors.Dash;
            setup.PrintArea = new Reference(0, 0, 11, 2);
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xlsx");
            try
            {
                Assert.True(book.SaveAs(path, FileFormat.OpenXml));
                IPageSetup reopened = EngineFiles.Open(path).ActiveSheet.PageSetup;

                Assert.Equal(PageOrientation.Landscape, reopened.Orientation);
                Assert.Equal(1.25, reopened.LeftMargin, 6);
                Assert.True(reopened.FitToPages);
                Assert.Equal(2, reopened.FitToPagesWide);
                Assert.Equal(-4105, reopened.FitToPagesTall);
                Assert.Equal(PrintErrors.Dash, reopened.PrintErrors);
                Assert.Equal(new Reference(0, 0, 11, 2), reopened.PrintArea);
                Assert.Equal(setup.PaperSize, reopened.PaperSize);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void TheAutomaticDimensionCanMoveWhileFitting()
        {
            IPageSetup setup = EngineFiles.Open(EngineFiles.EventBudgetPath).ActiveSheet.PageSetup;
            setup.FitToPagesWide = 1;
            setup.FitToPagesTall = -4105;
            setup.FitToPages = true;
            setup.FitToPagesWide = -4105;
            setup.FitToPagesTall = 1;
            Assert.True(setup.FitToPages);
            Assert.Equal(1, setup.FitToPagesTall);
        }
    }
}
