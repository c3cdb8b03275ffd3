using System.Globalization;
using System.IO;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO.OpenXml;
using Xunit;

namespace Spreadsheet.Tests.Engine
{
    public class WorkbooksTests
    {
        [Fact]
        public void AnUnreadableFileGivesNoWorkbookAndAMissingOneThrows()
        {
            // The control's open takes null for a failed load and puts a blank workbook in its place.
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xlsx");
            Assert.Throws<FileNotFoundException>(() => set.Workbooks.Open(path, new ImportContext()));

            File.WriteAllText(path, "not a workbook");
            Assert.Null(set.Workbooks.Open(path, new ImportContext()));
            File.Delete(path);
            Assert.Equal(0, set.Workbooks.Count);
        }
    }
}
