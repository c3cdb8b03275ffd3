/*
 * Checks that each removal and clear in RecentLists touches exactly one of the two lists, recent
 * or pinned, for both files and places. Each test builds a recent list and a pinned list that
 * share one entry, registers them in the shared SpreadContext through their binding wrappers, and
 * after every call checks that the other list kept its items. RecentLists finds the lists through
 * those registered bindings, so registration must come before any RecentLists call.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using Xunit;

namespace Spreadsheet.Tests.Part3
{
    /// <summary>
    /// The recent page's Remove from list and Clear go through RecentLists, which changes the
    /// filed list and saves it (the registry, which the test host lacks, takes nothing here).
    /// </summary>
    public class RecentListsTests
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
        public void FilesAreRemovedAndClearedOnTheirOwnListOnly()
        {
            var recent = new RecentFileList();
            recent.Insert(File("a.xlsx"));
            recent.Insert(File("b.xlsx"));
            // Pinned entries go straight into RecentFiles rather than through Insert, so they keep
            // the order in which they were added.
            var pinned = new SortedRecentFileList();
            pinned.RecentFiles.Add(File("a.xlsx"));
            pinned.RecentFiles.Add(File("p.xlsx"));
            AppServices.Services.SpreadContext.SetValue(new RecentFilesBinding(recent));
            AppServices.Services.SpreadContext.SetValue(new PinnedFilesBinding(pinned));

            // Removing a from the recent list leaves the pinned copy of a where it is.
            RecentLists.RemoveFile(@"C:\d\a.xlsx");
            Assert.Equal(new[] { "b.xlsx" }, recent.RecentFiles.Select(f => f.FileName));
            Assert.Equal(2, pinned.RecentFiles.Count);

            RecentLists.RemovePinnedFile(@"C:\d\a.xlsx");
            Assert.Equal(new[] { "p.xlsx" }, pinned.RecentFiles.Select(f => f.FileName));

            // false selects the recent list, which empties while the pinned list keeps p; true
            // then clears the pinned list.
            RecentLists.ClearFiles(false);
            Assert.Empty(recent.RecentFiles);
            Assert.Single(pinned.RecentFiles);

            RecentLists.ClearFiles(true);
            Assert.Empty(pinned.RecentFiles);
        }

        [Fact]
        public void PlacesAreRemovedAndClearedOnTheirOwnListOnly()
        {
            var recent = new RecentPlaceTracker();
            recent.Insert(new RecentDirectory("a", @"C:\a"));
            recent.Insert(new RecentDirectory("b", @"C:\b"));
            // PinnedPlaceTracker.Insert keeps places sorted by name, so a comes before p.
            var pinned = new PinnedPlaceTracker();
            pinned.Insert(new RecentDirectory("a", @"C:\a"));
            pinned.Insert(new RecentDirectory("p", @"C:\p"));
            AppServices.Services.SpreadContext.SetValue(new RecentPlacesBinding(recent));
            AppServices.Services.SpreadContext.SetValue(new PinnedPlacesBinding(pinned));

            // Places are matched by directory path: the recent C:\a is removed and the pinned one
            // stays.
            RecentLists.RemovePlace(@"C:\a");
            Assert.Equal(new[] { "b" }, recent.Places.Select(p => p.DirectoryName));
            Assert.Equal(2, pinned.Places.Count);

            RecentLists.RemovePinnedPlace(@"C:\a");
            Assert.Equal(new[] { "p" }, pinned.Places.Select(p => p.DirectoryName));

            // ClearPlaces uses the same flag as ClearFiles to choose between the recent and the
            // pinned list.
            RecentLists.ClearPlaces(false);
            Assert.Empty(recent.Places);
            Assert.Single(pinned.Places);

            RecentLists.ClearPlaces(true);
            Assert.Empty(pinned.Places);
        }
    }
}
