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
        public void OpeningAMissingFileThrowsWithItsReason()
        {
            var set = new WorkbookSet(null, CultureInfo.InvariantCulture);
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xlsx");

            var error = Assert.Throws<FileNotFoundException>(() => set.Workbooks.Open(path, new ImportContext()));
            Assert.Contains(Path.GetFileName(path), error.Message);
            Assert.Equal(0, set.Workbooks.Count);
        }
    }
}
