/*
 * Supplies display names for a calendar's eras, days and months, plus the date and time separators
 * and the AM/PM designators. Era lists come from the EraCalendarBase given to the constructor.
 * Every other value is either an override stored through an internal setter or, when none was set,
 * the matching member of a lazily built DateTimeFormatInfo taken from Culture. Loading that format
 * also seeds the first day of week and the week rule, so FirstDayOfWeek and CalendarWeekRule touch
 * DateTimeFormat before they read or write their fields. Derived classes replace DateTimeFormat to
 * fix the source of the format.
 */
#pragma warning disable CS1591

using System;
using System.Globalization;

class CalendarNames
{
    #region field
    /// <summary>
    /// Each name field below stays null until its internal setter runs, and while it is null the
    /// property falls through to DateTimeFormat. Assigning null to a designator or separator
    /// restores that fallback.
    /// </summary>
    private String[] dayNames;
    private String[] shortestDayNames;
    private String[] abbreviatedDayNames;
    private String[] monthNames;
    private String[] monthGenitiveNames;
    private String[] abbreviatedMonthGenitiveNames;
    private String amDesignator;
    private String pmDesignator;
    private String dateSeparator;
    private String timeSeparator;
    /// <summary>
    /// These two are filled from DateTimeFormat on its first load and again after each Culture
    /// change, which overwrites any value set before that load.
    /// </summary>
    private DayOfWeek firstDayOfWeek;
    private CalendarWeekRule calendarWeekRule;
    #endregion

    #region ctor
    private EraCalendarBase calendar;
    private CultureInfo culture;
    private System.Globalization.DateTimeFormatInfo dateTimeFormat;

    /// <summary>
    /// The calendar is required; a null argument throws ArgumentNullException.
    /// </summary>
    public CalendarNames(EraCalendarBase calendar)
    {
        if (calendar == null)
        {
            throw new ArgumentNullException("calendar");
        }

        this.calendar = calendar;
    }
    #endregion

    #region properties

    /// <summary>
    /// Each era property builds a new array on every read, with one entry per element of
    /// Calendar.Eras in the same order, so a caller can change the result without affecting this
    /// object.
    /// </summary>
    public String[] EraAbbreviations
    {
        get
        {
            var value = new string[Calendar.Eras.Length];
            for (int i = 0; i < Calendar.Eras.Length; i++)
            {
                value[i] = Calendar.Eras[i].ShortName;
            }

            return value;
        }
    }

    /// <summary>
    /// Each entry is the era's RomanName turned into text by ToString.
    /// </summary>
    public String[] EraMaxYears
    {
        get
        {
            var value = new string[Calendar.Eras.Length];
            for (int i = 0; i < Calendar.Eras.Length; i++)
            {
                value[i] = Calendar.Eras[i].RomanName.ToString();
            }

            return value;
        }
    }

    public String[] EraNames
    {
        get
        {
            var value = new string[Calendar.Eras.Length];
            for (int i = 0; i < Calendar.Eras.Length; i++)
            {
                value[i] = Calendar.Eras[i].EraName;
            }

            return value;
        }
    }

    public String[] EraSymbols
    {
        get
        {
            var value = new string[Calendar.Eras.Length];
            for (int i = 0; i < Calendar.Eras.Length; i++)
            {
                value[i] = Calendar.Eras[i].LongName;
            }

            return value;
        }
    }

    /* This is the culture's native day names (not genitive)
     * Note: the first day should be day-of-week = 0 (Sunday).
     */
    public String[] DayNames
    {
        get
        {
            // An override, once set, is returned as the stored array itself, so changing its
            // elements changes later reads.
            if (dayNames == null)
                return DateTimeFormat.DayNames;
            return dayNames;
        }
        internal set
        {
            // Arrays with fewer than seven entries are rejected with ArgumentNullException, the
            // same exception as null; longer arrays are accepted as they are.
            if (value == null || value.Length < 7)
                throw new System.ArgumentNullException("value");

            dayNames = value;
        }
    }

    public String[] ShortestDayNames
    {
        get
        {
            if (shortestDayNames == null)
                return DateTimeFormat.ShortestDayNames;
            return shortestDayNames;
        }

        internal set
        {
            if (value == null || value.Length < 7)
                throw new System.ArgumentNullException("value");

            shortestDayNames = value;
        }
    }

    /* This is the culture's native abbreviated day names (not genitive).
     * Note: the first day should be day-of-week = 0 (Sunday).
     */
    public String[] AbbreviatedDayNames
    {
        get
        {
            if (abbreviatedDayNames == null)
                return DateTimeFormat.AbbreviatedDayNames;
            return abbreviatedDayNames;
        }

        internal set
        {
            if (value == null || value.Length < 7)
                throw new System.ArgumentNullException("value");

            abbreviatedDayNames = value;
        }
    }

    /* This is the culture's native month names (not genitive).
     */
    public String[] MonthNames
    {
        get
        {
            if (monthNames == null)
                return DateTimeFormat.MonthNames;
            return monthNames;
        }

        internal set
        {
            // Month arrays need at least twelve entries. The framework's own month arrays carry a
            // thirteenth entry, so arrays of either 12 or 13 entries pass.
            if (value == null || value.Length < 12)
                throw new System.ArgumentNullException("value");

            monthNames = value;
        }
    }

    /* This is the month names in genitive form.
     */
    public String[] MonthGenitiveNames
    {
        get
        {
            if (monthGenitiveNames == null)
                return DateTimeFormat.MonthGenitiveNames;
            return monthGenitiveNames;
        }

        internal set
        {
            if (value == null || value.Length < 12)
                throw new System.ArgumentNullException("value");

            monthGenitiveNames = value;
        }
    }

    /* This is the culture's native abbreviated month names in genitive form.
     */
    public String[] AbbreviatedMonthGenitiveNames
    {
        get
        {
            if (abbreviatedMonthGenitiveNames == null)
                return DateTimeFormat.AbbreviatedMonthGenitiveNames;
            return abbreviatedMonthGenitiveNames;
        }

        internal set
        {
            if (value == null || value.Length < 12)
                throw new System.ArgumentNullException("value");

            abbreviatedMonthGenitiveNames = value;
        }
    }

    /* String designator for hours in the morning (00:00:00 - 11:59:59).
     */
    public String AmDesignator
    {
        get
        {
            if (amDesignator == null)
                return DateTimeFormat.AMDesignator;
            return amDesignator;
        }

        internal set
        {
            amDesignator = value;
        }
    }

    /* String designator for hours in the afternoon (12:00:00 - 23:59:59).
     */
    public String PmDesignator
    {
        get
        {
            if (pmDesignator == null)
                return DateTimeFormat.PMDesignator;
            return pmDesignator;
        }

        internal set
        {
            pmDesignator = value;
        }
    }

    /* String which separates the components of a date (eg, "/" in "12/31/95").
     */
    public String DateSeparator
    {
        get
        {
            if (dateSeparator == null)
                return DateTimeFormat.DateSeparator;
            return dateSeparator;
        }

        internal set
        {
            dateSeparator = value;
        }
    }

    /* String which separates the components of a time of day (eg, ":" in "11:15:03").
     */
    public String TimeSeparator
    {
        get
        {
            if (timeSeparator == null)
                return DateTimeFormat.TimeSeparator;
            return timeSeparator;
        }

        internal set
        {
            timeSeparator = value;
        }
    }

    public DayOfWeek FirstDayOfWeek
    {
        get
        {
            // Reading DateTimeFormat first forces its one-time load, which seeds firstDayOfWeek
            // from the culture. Without it, an untouched instance would return the enum default,
            // Sunday.
            System.Globalization.DateTimeFormatInfo format = DateTimeFormat;
            return this.firstDayOfWeek;
        }

        internal set
        {
            // Loading the format before storing keeps a later first load from overwriting the
            // value just set. A Culture change still reseeds it.
            System.Globalization.DateTimeFormatInfo format = DateTimeFormat;
            firstDayOfWeek = value;
        }
    }

    public CalendarWeekRule CalendarWeekRule
    {
        get
        {
            // The same forced load as FirstDayOfWeek; without it the value would be the enum
            // default, FirstDay.
            System.Globalization.DateTimeFormatInfo format = DateTimeFormat;
            return this.calendarWeekRule;
        }

        internal set
        {
            System.Globalization.DateTimeFormatInfo format = DateTimeFormat;
            calendarWeekRule = value;
        }
    }
    #endregion

    #region wrapper

    public virtual EraCalendarBase Calendar
    {
        get
        {
            // Falls back to a new FiscalCalendarBase when the field is null, and keeps the
            // calendar it creates.
            if (calendar == null)
            {
                calendar = new FiscalCalendarBase();
            }

            return calendar;
        }
    }

    public virtual CultureInfo Culture
    {
        get
        {
            // The thread's culture is captured on first read and kept, so later changes to the
            // thread culture do not reach this instance.
            if (culture == null)
            {
                culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            }

            return culture;
        }

        set
        {
            culture = value;
            // Clearing the cached format makes the next DateTimeFormat read reload from the new
            // culture and reseed FirstDayOfWeek and CalendarWeekRule. Name overrides set through
            // the internal setters are kept.
            dateTimeFormat = null;
        }
    }
    internal virtual System.Globalization.DateTimeFormatInfo DateTimeFormat
    {
        get
        {
            // The format and both week settings are taken together once, then reused until Culture
            // is assigned again.
            if (dateTimeFormat == null)
            {
                dateTimeFormat = Culture.DateTimeFormat;
                this.calendarWeekRule = dateTimeFormat.CalendarWeekRule;
                this.firstDayOfWeek = dateTimeFormat.FirstDayOfWeek;
            }

            return dateTimeFormat;
        }
    }

    /// <summary>
    /// Matches on EraName using an invariant-culture, case-insensitive comparison. It returns the
    /// matching era's EraId, not its position in Eras, and -1 when no era matches. Null or empty
    /// input throws ArgumentNullException.
    /// </summary>
    public int GetEraIndex(String eraName)
    {
        if (string.IsNullOrEmpty(eraName))
        {
            throw new ArgumentNullException("eraName");
        }

        foreach (var era in Calendar.Eras)
        {
            if (era.EraName.Equals(eraName, StringComparison.InvariantCultureIgnoreCase))
            {
                return era.EraId;
            }
        }

        return -1;
    }

    public String GetEraName(int eraId)
    {
        // The era is looked up by id; a null result becomes ArgumentOutOfRangeException rather
        // than a null name.
        var era = Calendar.GetEra(eraId);
        if (era != null)
        {
            return era.EraName;
        }

        throw new ArgumentOutOfRangeException();
    }

    public String GetEraAbbreviation(int eraId)
    {
        var era = Calendar.GetEra(eraId);
        if (era != null)
        {
            return era.ShortName;
        }

        throw new ArgumentOutOfRangeException();
    }

    public String GetDayName(System.DayOfWeek dayofWeek)
    {
        // The DayOfWeek value is the array index, so Sunday (0) reads element 0 and Saturday (6)
        // reads element 6.
        return DayNames[(int)dayofWeek];
    }

    public String GetAbbreviatedDayName(DayOfWeek dayofWeek)
    {
        return AbbreviatedDayNames[(int)dayofWeek];
    }

    public String GetShortestDayName(DayOfWeek dayofWeek)
    {
        return ShortestDayNames[(int)dayofWeek];
    }

    public String GetMonthName(int month)
    {
        // The month number is used directly as the index, with no offset added and no range check;
        // an index outside the array throws IndexOutOfRangeException.
        return MonthNames[month];
    }

    public String GetAbbreviatedMonthGenitiveName(int month)
    {
        return AbbreviatedMonthGenitiveNames[month];
    }
    #endregion
}
