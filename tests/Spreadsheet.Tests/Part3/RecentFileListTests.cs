/*
 * Checks RecentFileList ordering, its limit of ten entries, and exact path matching in
 * DeleteCurrent.
 */
using System.Runtime.CompilerServices;
using Xunit;

namespace Spreadsheet.Tests.Part3
{
    public class RecentFileListTests
    {
        // Built without its constructor, whose icon parameter is a WPF type the tests can't name.
        private static RecentFileInfo File(string name)
        {
            var file = (RecentFileInfo)RuntimeHelpers.GetUninitializedObject(typeof(RecentFileInfo));
            file.FileName = name;
            file.FilePath = @"C:\d\" + name;
            return file;
        }

        [Fact]
        public void ReopenedFileMovesToFrontAndTheOldestFallsOff()
        {
            var list = new RecentFileList();
            // Ten inserts fill the list, with f9 at the front and f0 at the back.
            for (int i = 0; i < 10; i++)
            {
                list.Insert(File("f" + i));
            }
            // Inserting an entry for a file already listed moves it to the front instead of adding
            // a duplicate, so the count stays 10.
            list.Insert(File("f3"));
            Assert.Equal(10, list.RecentFiles.Count);
            Assert.Equal("f3", list.RecentFiles[0].FileName);

            // A new file inserted at full capacity pushes out the oldest entry, f0.
            list.Insert(File("new"));
            Assert.Equal(10, list.RecentFiles.Count);
            Assert.DoesNotContain(list.RecentFiles, f => f.FileName == "f0");
        }

        [Fact]
        public void PathsMatchOnlyExactly()
        {
            var list = new RecentFileList();
            list.Insert(File("a.xlsx"));
            // Paths compare case-sensitively, so a path that differs only in case removes nothing.
            list.DeleteCurrent(@"c:\d\A.XLSX");
            Assert.Single(list.RecentFiles);
            list.DeleteCurrent(@"C:\d\a.xlsx");
            Assert.Empty(list.RecentFiles);
        }
    }
}
