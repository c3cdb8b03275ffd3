/*
 * Specializes CalendarNames for the editors' JapaneseCalendar, taking names and formats from a
 * ja-JP culture whose format uses the framework's Japanese era calendar.
 */
#pragma warning disable CS1591

using System.Globalization;
using JapaneseCalendar = GrapeCity.Wpf.SpreadSheet.CellType.Editors.JapaneseCalendar;

class JapaneseNames : CalendarNames
{
    private System.Globalization.DateTimeFormatInfo dateTimeFormat;

    public JapaneseNames()
        : this(new JapaneseCalendar())
    { }

    public JapaneseNames(JapaneseCalendar calendar)
        : base(calendar)
    {
    }

    #region wrapper

    public new JapaneseCalendar Calendar
    {
        get
        {
            return base.Calendar as JapaneseCalendar;
        }
    }

    internal override System.Globalization.DateTimeFormatInfo DateTimeFormat
    {
        get
        {
            if (dateTimeFormat == null)
            {
                var currentCulture = new CultureInfo("ja-JP");
                if (currentCulture != null)
                {
                    dateTimeFormat = currentCulture.DateTimeFormat;
                    // In this file JapaneseCalendar names the editors' type through the alias, so
                    // the framework calendar is written in full. A CultureInfo built with its
                    // constructor has a writable format, which is what lets Calendar be replaced.
                    // Assigning the field before the two setters keeps their DateTimeFormat reads
                    // from recursing.
                    dateTimeFormat.Calendar = new System.Globalization.JapaneseCalendar();
                    this.CalendarWeekRule = dateTimeFormat.CalendarWeekRule;
                    this.FirstDayOfWeek = dateTimeFormat.FirstDayOfWeek;
                }
            }

            return dateTimeFormat;
        }
    }

    #endregion
}
