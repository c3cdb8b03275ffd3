/*
 * Carries two dates for a range-change notification: the constructor stores them, and the two
 * read-only properties return them unchanged, so the values are fixed once the object is created.
 */
using System;

internal class DateRangeChangedEventArgs : EventArgs
{
    private DateTime _newDate;

    private DateTime _oldDate;

    public DateRangeChangedEventArgs(DateTime oldDate, DateTime newDate)
    {
        this._oldDate = oldDate;
        this._newDate = newDate;
    }

    public DateTime OldValue
    {
        get
        {
            return this._oldDate;
        }
    }

    public DateTime NewValue
    {
        get
        {
            return this._newDate;
        }
    }
}
