/*
 * Converts between CalendarMode and CalendarLevel, and does date arithmetic for each level. It
 * steps a date by whole units, counts the units between two dates, finds the period that holds a
 * date, and clamps dates into a GcDropDownCalendar's MinDate and MaxDate. _aco steps in days and
 * _acn in months. _acm, _bdu, _bdt and _bds step in blocks of 1, 10, 100 and 1000 years, and _adc
 * spans the whole DateTime range. The mode-based overloads go through ToCalendarLevel, so only
 * Month, Year and Decade reach the shared code that way.
 */
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;
using System;

internal static class CalendarHelper
{
	/// <summary>
	/// Any mode other than these three throws NotSupportedException, and so do the mode-based
	/// AddUnits and GetDifference overloads.
	/// </summary>
	public static CalendarLevel ToCalendarLevel(CalendarMode mode)
	{
		return mode switch
		{
			CalendarMode.Month => CalendarLevel._acn, 
			CalendarMode.Year => CalendarLevel._acm, 
			CalendarMode.Decade => CalendarLevel._bdu, 
			_ => throw new NotSupportedException(), 
		};
	}

	/// <summary>
	/// Levels with no mode counterpart, such as _aco or _adc, throw NotSupportedException.
	/// </summary>
	public static CalendarMode ToCalendarMode(CalendarLevel level)
	{
		return level switch
		{
			CalendarLevel._bdu => CalendarMode.Decade, 
			CalendarLevel._acm => CalendarMode.Year, 
			CalendarLevel._acn => CalendarMode.Month, 
			_ => throw new NotSupportedException(), 
		};
	}

	internal static DateTime AddUnits(DateTime date, CalendarMode mode, int count)
	{
		return AddUnits(date, ToCalendarLevel(mode), count);
	}

	/// <summary>
	/// Drops the time of day, then steps by count units of level. A result past either end of the
	/// DateTime range is clamped to MinValue.Date or MaxValue.Date instead of throwing.
	/// </summary>
	internal static DateTime AddUnits(DateTime date, CalendarLevel level, int count)
	{
		date = date.Date;
		if (level == CalendarLevel._aco)
		{
			// The span to MaxValue.Date is the largest valid forward step. The span to
			// MinValue.Date is negative, so any count below it would land before year 1.
			if (count > 0 && count > (DateTime.MaxValue.Date - date).Days)
			{
				return DateTime.MaxValue.Date;
			}
			if (count < 0 && count < (DateTime.MinValue.Date - date).Days)
			{
				return DateTime.MinValue.Date;
			}
			return date.AddDays(count);
		}
		if (level == CalendarLevel._acn)
		{
			// Months are counted from year 0, so year 9999 December is 9999 * 12 + 12 = 120000 and
			// year 1 January is 13. For example, year 1 March (15) with count -3 gives 12 and
			// clamps to MinValue.Date.
			int num = date.Year * 12 + date.Month;
			if (count > 0 && count + num > 120000)
			{
				return DateTime.MaxValue.Date;
			}
			if (count < 0 && count + num < 13)
			{
				return DateTime.MinValue.Date;
			}
			return date.AddMonths(count);
		}
		// Any non-zero step reaches one end of the range, and zero leaves the date unchanged.
		if (level == CalendarLevel._adc)
		{
			if (count > 0)
			{
				return DateTime.MaxValue.Date;
			}
			if (count < 0)
			{
				return DateTime.MinValue.Date;
			}
			return date;
		}
		int num2 = date.Year;
		int num3 = level switch
		{
			CalendarLevel._bds => 1000, 
			CalendarLevel._bdt => 100, 
			CalendarLevel._bdu => 10, 
			CalendarLevel._acm => 1, 
			_ => throw new NotSupportedException(), 
		};
		// Target year, for example year 1234 at _bdu with count -2 gives 1214. AddYears keeps the
		// month and day.
		num2 += num3 * count;
		if (num2 < 1)
		{
			return DateTime.MinValue.Date;
		}
		if (num2 > 9999)
		{
			return DateTime.MaxValue.Date;
		}
		return date.AddYears(num2 - date.Year);
	}

	/// <summary>
	/// Follows the same rules as AddUnits but returns null where AddUnits would clamp, so callers
	/// can tell an out-of-range step from a real move.
	/// </summary>
	internal static DateTime? TryAddUnits(DateTime date, CalendarLevel level, int count)
	{
		date = date.Date;
		if (level == CalendarLevel._aco)
		{
			if (count > 0 && count > (DateTime.MaxValue.Date - date).Days)
			{
				return null;
			}
			if (count < 0 && count < (DateTime.MinValue.Date - date).Days)
			{
				return null;
			}
			return date.AddDays(count);
		}
		if (level == CalendarLevel._acn)
		{
			int num = date.Year * 12 + date.Month;
			if (count > 0 && count + num > 120000)
			{
				return null;
			}
			if (count < 0 && count + num < 13)
			{
				return null;
			}
			return date.AddMonths(count);
		}
		if (level == CalendarLevel._adc)
		{
			if (count > 0)
			{
				return null;
			}
			if (count < 0)
			{
				return null;
			}
			return date;
		}
		int num2 = date.Year;
		int num3 = level switch
		{
			CalendarLevel._bds => 1000, 
			CalendarLevel._bdt => 100, 
			CalendarLevel._bdu => 10, 
			CalendarLevel._acm => 1, 
			_ => throw new NotSupportedException(), 
		};
		num2 += num3 * count;
		if (num2 < 1)
		{
			return null;
		}
		if (num2 > 9999)
		{
			return null;
		}
		return date.AddYears(num2 - date.Year);
	}

	internal static int GetDifference(DateTime date1, DateTime date2, CalendarMode mode, int startMonth)
	{
		return GetDifference(date1, date2, ToCalendarLevel(mode), startMonth);
	}

	/// <summary>
	/// _acn counts whole months and ignores the day. _bdu and _acm use the start month, and other
	/// levels throw. The result is positive when date1 is later.
	/// </summary>
	internal static int GetDifference(DateTime date1, DateTime date2, CalendarLevel level, int startMonth)
	{
		return level switch
		{
			CalendarLevel._bdu => GetYearBasedDifference(date1, date2, CalendarLevel._bdu, startMonth), 
			CalendarLevel._acm => GetYearBasedDifference(date1, date2, CalendarLevel._acm, startMonth), 
			CalendarLevel._acn => date1.Year * 12 + date1.Month - (date2.Year * 12 + date2.Month), 
			_ => throw new NotSupportedException(), 
		};
	}

	/// <summary>
	/// Divides each year by the block size to get a period index. A date before its period's
	/// startMonth moves back one index. For example, at _acm with startMonth 4, year 1235 month 2
	/// gives 1234 and year 1230 month 5 stays 1230, so the result is 4.
	/// </summary>
	private static int GetYearBasedDifference(DateTime date1, DateTime date2, CalendarLevel level, int startMonth)
	{
		int num = 0;
		int num2 = 0;
		switch (level)
		{
		case CalendarLevel._bds:
			num = date1.Year / 1000;
			num2 = date2.Year / 1000;
			break;
		case CalendarLevel._bdt:
			num = date1.Year / 100;
			num2 = date2.Year / 100;
			break;
		case CalendarLevel._bdu:
			num = date1.Year / 10;
			num2 = date2.Year / 10;
			break;
		case CalendarLevel._acm:
			num = date1.Year;
			num2 = date2.Year;
			break;
		}
		DateTime dateTime = GetPeriodStart(date1, level, startMonth);
		DateTime t = GetPeriodStart(date2, level, startMonth);
		if (date1.CompareTo(dateTime) < 0)
		{
			num--;
			// Years 1 to 9 share index 0, so a date early in that decade stays at 0 instead of
			// going to -1.
			if (level == CalendarLevel._bdu && num == -1)
			{
				num = 0;
			}
		}
		if (date2.CompareTo(t) < 0)
		{
			num2--;
			if (level == CalendarLevel._bdu && num2 == -1)
			{
				num2 = 0;
			}
		}
		return num - num2;
	}

	/// <summary>
	/// Takes the first year of the date's period and returns day 1 of startMonth in that year. A
	/// startMonth outside 1 to 12 makes the DateTime constructor throw.
	/// </summary>
	public static DateTime GetPeriodStart(DateTime date, CalendarLevel level, int startMonth)
	{
		DateRange range = GetPeriodRange(date, level);
		int year = range.Start.Year;
		return new DateTime(year, startMonth, 1);
	}

	public static DateRange GetPeriodRange(DateTime date, CalendarLevel level)
	{
		DateTime start;
		DateTime end;
		if (level == CalendarLevel._aco)
		{
			start = date;
			end = date;
		}
		else if (level == CalendarLevel._acn)
		{
			start = new DateTime(date.Year, date.Month, 1);
			end = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
		}
		else if (level == CalendarLevel._adc)
		{
			start = DateTime.MinValue;
			end = DateTime.MaxValue;
		}
		else
		{
			int num = date.Year;
			int num2 = level switch
			{
				CalendarLevel._bds => 1000, 
				CalendarLevel._bdt => 100, 
				CalendarLevel._bdu => 10, 
				CalendarLevel._acm => 1, 
				_ => throw new NotSupportedException(), 
			};
			// Rounds down to a block boundary, so year 1234 with block 10 gives 1230 to 1239. A
			// block starting at 0 starts at year 1 instead, because DateTime has no year 0.
			int num3 = num - num % num2;
			int year = num3 + num2 - 1;
			if (num3 == 0)
			{
				num3 = 1;
			}
			start = new DateTime(num3, 1, 1);
			end = new DateTime(year, 12, 31);
		}
		return new DateRange(start, end);
	}

	/// <summary>
	/// Compares against the date-only MinDate and MaxDate. When the date lies outside, it is moved
	/// onto the nearest bound and false is returned.
	/// </summary>
	public static bool ClampDate(GcDropDownCalendar calendar, ref DateTime date)
	{
		DateTime date1 = calendar.MaxDate.Date;
		DateTime date2 = calendar.MinDate.Date;
		if (date < date2)
		{
			date = date2;
			return false;
		}
		if (date > date1)
		{
			date = date1;
			return false;
		}
		return true;
	}

	/// <summary>
	/// When both ends lie beyond the same bound, both collapse onto it and false is returned.
	/// Otherwise each end is trimmed separately and true is returned, even if trimming happened.
	/// </summary>
	public static bool ClampDate(GcDropDownCalendar calendar, ref DateTime start, ref DateTime end)
	{
		DateTime date = calendar.MaxDate.Date;
		DateTime date2 = calendar.MinDate.Date;
		if (start < date2 && end < date2)
		{
			start = date2;
			end = date2;
			return false;
		}
		if (start > date && end > date)
		{
			start = date;
			end = date;
			return false;
		}
		if (start < date2)
		{
			start = date2;
		}
		if (end > date)
		{
			end = date;
		}
		return true;
	}
}
