/*
 * Compares dates by calendar day only. Every comparison first drops the time of day, so IsInRange
 * treats both bounds as inclusive whole days.
 */
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System;
internal static class DateRangeHelper
{
    public static bool IsInRange(DateTime dateTime, CalendarDateRange dateRange)
    {
        return IsInRange(dateTime, dateRange.Start, dateRange.End);
    }

    public static bool IsInRange(DateTime dateTime, DateTime start, DateTime end)
    {
        // Example: 5 March 18:00 checked against Start 5 March 09:00 and End 5 March 08:00
        // compares equal to both bounds, so it counts as in range.
        if (CompareDates(dateTime, start) > -1
            && CompareDates(dateTime, end) < 1)
        {
            return true;
        }

        return false;
    }

    public static int CompareDates(DateTime dataTime1, DateTime dataTime2)
    {
        return DateTime.Compare(StripTime(dataTime1).Value, StripTime(dataTime2).Value);
    }

    public static DateTime? StripTime(DateTime? dataTime)
    {
        if (dataTime == null)
        {
            return null;
        }
        else
        {
            return dataTime.Value.Date;
        }
    }
}
