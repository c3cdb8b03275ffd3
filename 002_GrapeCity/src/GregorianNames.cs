/*
 * Specializes CalendarNames for a FiscalCalendarBase, taking names and formats from a new
 * culture-independent DateTimeFormatInfo instead of Culture.
 */
using System.Globalization;


class GregorianNames : CalendarNames
{
    private System.Globalization.DateTimeFormatInfo dateTimeFormat;

    public GregorianNames()
        : this(new FiscalCalendarBase())
    { }

    public GregorianNames(FiscalCalendarBase calendar)
        : base(calendar)
    {  }

    #region wrapper

    public new FiscalCalendarBase Calendar
    {
        get
        {
            return base.Calendar as FiscalCalendarBase;
        }
    }

    internal override System.Globalization.DateTimeFormatInfo DateTimeFormat
    {
        get
        {
            if (dateTimeFormat == null)
            {
                // The field is assigned before the two setters run, because they read
                // DateTimeFormat and the non-null field ends that read at once. Assigning Culture
                // clears only the base cache, so it leaves this format unchanged.
                dateTimeFormat = new System.Globalization.DateTimeFormatInfo();
                
                this.CalendarWeekRule = dateTimeFormat.CalendarWeekRule;
                this.FirstDayOfWeek = dateTimeFormat.FirstDayOfWeek;
            }

            return dateTimeFormat;
        }
    }

    #endregion
}
