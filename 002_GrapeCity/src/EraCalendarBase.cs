using System;
using System.Globalization;

/// <summary>
/// Calendar whose eras are <see cref="EraInfo"/> rows. Era years count from 1 in the calendar
/// year an era starts; era id 0 marks plain A.D. rows, whose years are Gregorian years.
/// </summary>
internal abstract class EraCalendarBase
{
    private readonly EraInfo[] _eras;

    protected EraCalendarBase(EraInfo[] eras)
    {
        _eras = eras;
    }

    /// <summary>
    /// Eras used when none were passed to the constructor.
    /// </summary>
    internal abstract EraInfo[] JapaneseEras { get; }

    public EraInfo[] EraInfos
    {
        get
        {
            return _eras ?? JapaneseEras;
        }
    }

    public EraInfo[] Eras
    {
        get
        {
            return EraInfos;
        }
    }

    public abstract int TwoDigitYearMax { get; set; }

    public abstract DateTime MaxSupportedDateTime { get; }

    public abstract DateTime MinSupportedDateTime { get; }

    public abstract DateTime AddMonths(DateTime time, int months);

    public abstract DateTime AddYears(DateTime time, int years);

    public abstract int GetDayOfMonth(DateTime time);

    public abstract DayOfWeek GetDayOfWeek(DateTime time);

    public abstract int GetDayOfYear(DateTime time);

    public abstract int GetDaysInMonth(int year, int month, int era);

    public abstract int GetDaysInYear(int year, int era);

    public abstract int GetEra(DateTime time);

    public abstract int GetLeapMonth(int year, int era);

    public abstract int GetMonth(DateTime time);

    public abstract int GetMonthsInYear(int year, int era);

    public abstract int GetWeekOfYear(DateTime time, CalendarWeekRule rule, DayOfWeek firstDayOfWeek);

    public abstract int GetYear(DateTime time);

    public abstract bool IsLeapDay(int year, int month, int day, int era);

    public abstract bool IsLeapMonth(int year, int month, int era);

    public abstract bool IsLeapYear(int year, int era);

    public abstract DateTime ToDateTime(int year, int month, int day, int hour, int minute, int second, int millisecond, int era);

    /// <summary>
    /// The row covering the date, or null.
    /// </summary>
    public EraInfo GetEraInfo(DateTime time)
    {
        foreach (EraInfo item in EraInfos)
        {
            if (item.StartDate <= time && time <= item.EndDate)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// The named (non-zero) era with the id, or null.
    /// </summary>
    public EraInfo GetEraInfo(int era)
    {
        if (era == 0)
        {
            return null;
        }
        foreach (EraInfo item in EraInfos)
        {
            if (item.EraId == era)
            {
                return item;
            }
        }
        return null;
    }

    public EraInfo GetEra(int eraId)
    {
        return GetEraInfo(eraId);
    }

    public int GetMaxEra()
    {
        int max = int.MinValue;
        foreach (EraInfo item in EraInfos)
        {
            if (item.EraId != 0 && item.EraId > max)
            {
                max = item.EraId;
            }
        }
        return max == int.MinValue ? 0 : max;
    }

    public int GetMinEra()
    {
        int min = int.MaxValue;
        foreach (EraInfo item in EraInfos)
        {
            if (item.EraId != 0 && item.EraId < min)
            {
                min = item.EraId;
            }
        }
        return min == int.MaxValue ? 0 : min;
    }

    /// <summary>
    /// Number of calendar years an era touches, e.g. 31 for an era from 1989-01-08 to 2019-04-30.
    /// </summary>
    public int GetYearsInEra(int era)
    {
        EraInfo eraInfo = GetEraInfo(era);
        if (eraInfo == null)
        {
            throw new ArgumentOutOfRangeException("era");
        }
        return eraInfo.EndDate.Year - eraInfo.StartDate.Year + 1;
    }

    public int GetMaxYearInEra(int era)
    {
        return GetYearsInEra(era);
    }

    public int GetMinYearInEra(int era)
    {
        if (GetEraInfo(era) == null)
        {
            throw new ArgumentOutOfRangeException("era");
        }
        return 1;
    }

    /// <summary>
    /// Largest year that can be shown for the era of the date; the Gregorian bound outside
    /// named eras or without a date.
    /// </summary>
    public int GetMaxYear(DateTime? time)
    {
        EraInfo eraInfo = time.HasValue ? GetEraInfo(time.Value) : null;
        if (eraInfo == null || eraInfo.EraId == 0)
        {
            return MaxSupportedDateTime.Year;
        }
        return GetYearsInEra(eraInfo.EraId);
    }

    public int GetMinYear(DateTime? time)
    {
        EraInfo eraInfo = time.HasValue ? GetEraInfo(time.Value) : null;
        if (eraInfo == null || eraInfo.EraId == 0)
        {
            return MinSupportedDateTime.Year;
        }
        return 1;
    }

    public int ToGregorianYear(int year, int era)
    {
        return ToGregorianYear(year, era, true);
    }

    /// <summary>
    /// Gregorian year of an era year; era 0 takes the year as Gregorian. With checkEraEnd the
    /// year must also lie within the era's years; year 0 or less and unknown eras always throw.
    /// </summary>
    public int ToGregorianYear(int year, int era, bool checkEraEnd)
    {
        if (era == 0)
        {
            return year;
        }
        EraInfo eraInfo = GetEraInfo(era);
        if (eraInfo == null)
        {
            throw new ArgumentOutOfRangeException("era");
        }
        if (year < 1 || (checkEraEnd && year > GetYearsInEra(era)))
        {
            throw new ArgumentOutOfRangeException("year");
        }
        return eraInfo.StartDate.Year + year - 1;
    }

    /// <summary>
    /// Expands a two-digit year into the hundred years ending at twoDigitYearMax.
    /// </summary>
    public int ToFourDigitYear(int year, int twoDigitYearMax)
    {
        if (year < 0)
        {
            throw new ArgumentOutOfRangeException("year");
        }
        if (year >= 100)
        {
            return year;
        }
        int result = (twoDigitYearMax / 100) * 100 + year;
        if (result > twoDigitYearMax)
        {
            result -= 100;
        }
        return result;
    }
}
