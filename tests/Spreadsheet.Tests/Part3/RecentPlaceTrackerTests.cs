/*
 * Checks RecentPlaceTracker, which keeps the most recent place first, and PinnedPlaceTracker,
 * which keeps places sorted by name.
 */
using System.Linq;
using Xunit;

namespace Spreadsheet.Tests.Part3
{
    public class RecentPlaceTrackerTests
    {
        private static RecentDirectory Place(string name)
        {
            return new RecentDirectory(name, @"C:\" + name);
        }

        [Fact]
        public void ReusedPlaceMovesToFrontAndTheOldestFallsOff()
        {
            var tracker = new RecentPlaceTracker();
            // MaxRecentPlaces inserts fill the tracker, and the later count checks expect that
            // limit to be 10.
            for (int i = 0; i < RecentPlaceTracker.MaxRecentPlaces; i++)
            {
                tracker.Insert(Place("p" + i));
            }
            // Inserting p4 again moves it to the front without adding a second copy.
            tracker.Insert(Place("p4"));
            Assert.Equal("p4", tracker.Places[0].DirectoryName);
            Assert.Equal(10, tracker.Places.Count);

            // A new place inserted at the limit drops the oldest place, p0.
            tracker.Insert(Place("new"));
            Assert.Equal(10, tracker.Places.Count);
            Assert.DoesNotContain(tracker.Places, p => p.DirectoryName == "p0");
        }

        [Fact]
        public void PinnedPlacesStaySortedByNameAndAreNotRepeated()
        {
            var tracker = new PinnedPlaceTracker();
            // Places inserted as b, c, a come out as a, b, c, and the second b is not added again.
            tracker.Insert(Place("b"));
            tracker.Insert(Place("c"));
            tracker.Insert(Place("a"));
            tracker.Insert(Place("b"));
            Assert.Equal(new[] { "a", "b", "c" }, tracker.Places.Select(p => p.DirectoryName));
        }
    }
}
