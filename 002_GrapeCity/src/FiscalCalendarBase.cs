/*
 * Provides a Gregorian calendar that fits the era-based calendar base. Every date query and every
 * date calculation goes to an inner GregorianCalendar. The only era it exposes is one A.D. era
 * with id 1, which spans all of DateTime. Era arguments are accepted and ignored everywhere, so
 * era lookups always resolve to that one era.
 */
using System;
using System.Globalization;

/// <summary>
/// Gregorian calendar with one A.D. era (id 1) covering every date.
/// </summary>
internal class FiscalCalendarBase : EraCalendarBase
{
    /// <summary>
    /// A single entry whose range runs from DateTime.MinValue to DateTime.MaxValue, so every date
    /// falls inside era 1.
    /// </summary>
    private static readonly EraInfo[] GregorianEras = new EraInfo[]
    {
        new EraInfo(1, DateTime.MinValue, DateTime.MaxValue, "A.D.", "A.D.", "Anno Domini", "AD")
    };

    private readonly GregorianCalendar _innerCalendar = new GregorianCalendar();

    public FiscalCalendarBase()
        : base(null)
    {
    }

    /// <summary>
    /// The era list is returned in place of the Japanese era table, which makes the Gregorian list
    /// the only one seen through this member.
    /// </summary>
    internal override EraInfo[] JapaneseEras
    {
        get
        {
            return GregorianEras;
        }
    }

    /// <summary>
    /// Both get and set go to the inner calendar, so two-digit year parsing follows whatever value
    /// is set here.
    /// </summary>
    public override int TwoDigitYearMax
    {
        get
        {
            return _innerCalendar.TwoDigitYearMax;
        }
        set
        {
            _innerCalendar.TwoDigitYearMax = value;
        }
    }

    public override DateTime MaxSupportedDateTime
    {
        get
        {
            return _innerCalendar.MaxSupportedDateTime;
        }
    }

    public override DateTime MinSupportedDateTime
    {
        get
        {
            return _innerCalendar.MinSupportedDateTime;
        }
    }

    public override DateTime AddMonths(DateTime time, int months)
    {
        return _innerCalendar.AddMonths(time, months);
    }

    public override DateTime AddYears(DateTime time, int years)
    {
        return _innerCalendar.AddYears(time, years);
    }

    public override int GetDayOfMonth(DateTime time)
    {
        return _innerCalendar.GetDayOfMonth(time);
    }

    public override DayOfWeek GetDayOfWeek(DateTime time)
    {
        return _innerCalendar.GetDayOfWeek(time);
    }

    public override int GetDayOfYear(DateTime time)
    {
        return _innerCalendar.GetDayOfYear(time);
    }

    /// <summary>
    /// The era argument is ignored, so GetDaysInMonth(2024, 2, anyEra) returns 29.
    /// </summary>
    public override int GetDaysInMonth(int year, int month, int era)
    {
        return _innerCalendar.GetDaysInMonth(year, month);
    }

    public override int GetDaysInYear(int year, int era)
    {
        return _innerCalendar.GetDaysInYear(year);
    }

    /// <summary>
    /// Always 1, which matches the one entry in GregorianEras for any date.
    /// </summary>
    public override int GetEra(DateTime time)
    {
        return 1;
    }

    public override int GetLeapMonth(int year, int era)
    {
        return _innerCalendar.GetLeapMonth(year);
    }

    public override int GetMonth(DateTime time)
    {
        return _innerCalendar.GetMonth(time);
    }

    public override int GetMonthsInYear(int year, int era)
    {
        return _innerCalendar.GetMonthsInYear(year);
    }

    public override int GetWeekOfYear(DateTime time, CalendarWeekRule rule, DayOfWeek firstDayOfWeek)
    {
        return _innerCalendar.GetWeekOfYear(time, rule, firstDayOfWeek);
    }

    public override int GetYear(DateTime time)
    {
        return _innerCalendar.GetYear(time);
    }

    public override bool IsLeapDay(int year, int month, int day, int era)
    {
        return _innerCalendar.IsLeapDay(year, month, day);
    }

    public override bool IsLeapMonth(int year, int month, int era)
    {
        return _innerCalendar.IsLeapMonth(year, month);
    }

    public override bool IsLeapYear(int year, int era)
    {
        return _innerCalendar.IsLeapYear(year);
    }

    public override DateTime ToDateTime(int year, int month, int day, int hour, int minute, int second, int millisecond, int era)
    {
        // The era is dropped here as well, so the year is always read as a Gregorian year.
        return _innerCalendar.ToDateTime(year, month, day, hour, minute, second, millisecond);
    }
}
