/*
 * Checks DateRangeCollection, which stores selected days as merged ranges. Count, the indexer and
 * enumeration all go through the days in order.
 */
using System;
using Xunit;

namespace Spreadsheet.Tests.Part2
{
    public class DateRangeCollectionTests
    {
        /// <summary>
        /// All test days fall in January 2024, so only the day number matters.
        /// </summary>
        private static DateTime Day(int day)
        {
            return new DateTime(2024, 1, day);
        }

        [Fact]
        public void RemovingTheMiddleCutsARangeInTwo()
        {
            DateRangeCollection dates = new DateRangeCollection();
            dates.AddRange(Day(1), Day(10));
            // Removing days 4–5 from 1–10 leaves 1–3 and 6–10, which is 8 days in two ranges.
            // Index 3 is the fourth day left, day 6.
            Assert.True(dates.RemoveRange(Day(4), Day(5)));
            Assert.Equal(8, dates.Count);
            Assert.Equal(2, dates.Ranges.Count);
            Assert.Equal(Day(6), dates[3]);
            Assert.DoesNotContain(Day(4), dates);
        }

        [Fact]
        public void OverlappingRangesMerge()
        {
            DateRangeCollection dates = new DateRangeCollection();
            dates.AddRange(Day(2), Day(5));
            // 1–3 overlaps 2–5, so they merge into 1–5, which is 5 days, and index 0 becomes day
            // 1.
            dates.AddRange(Day(1), Day(3));
            Assert.Single(dates.Ranges);
            Assert.Equal(5, dates.Count);
            Assert.Equal(Day(1), dates[0]);
        }

        [Fact]
        public void AWideRangeTakesInEveryRangeItCovers()
        {
            DateRangeCollection dates = new DateRangeCollection();
            dates.AddRange(Day(2), Day(3));
            dates.AddRange(Day(5), Day(6));
            // 1–10 covers both smaller ranges, so all of them merge into one range of 10 days.
            dates.AddRange(Day(1), Day(10));
            Assert.Single(dates.Ranges);
            Assert.Equal(10, dates.Count);
        }

        [Fact]
        public void RemovingAnUnselectedDayReportsFalse()
        {
            DateRangeCollection dates = new DateRangeCollection();
            dates.Add(Day(1));
            // Remove reports false for a day that was never added and leaves the one stored day in
            // place.
            Assert.False(dates.Remove(Day(2)));
            Assert.Single(dates);
        }
    }
}
