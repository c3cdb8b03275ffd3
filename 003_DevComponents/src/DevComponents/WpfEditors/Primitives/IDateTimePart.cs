using System;

namespace DevComponents.WpfEditors.Primitives
{
    /// <summary>
    /// Interfaces for date-time part input handling
    /// </summary>
    public interface IDateTimePartInput
    {
        /// <summary>
        /// Indicates value stored in the part.
        /// </summary>
        int? Value { get; set; }
        /// <summary>
        /// Defines minimum part value required.
        /// </summary>
        int MinValue { get; set; }
        /// <summary>
        /// Indicates maximum value for the part.
        /// </summary>
        int MaxValue { get; set; }
        /// <summary>
        /// Gets the part this input holds the value for.
        /// </summary>
        eDateTimePart Part { get; }
        /// <summary>
        /// Undoes any input made (Called by ESC)
        /// </summary>
        void UndoInput();
    }
    /// <summary>
    /// Identifies DateTime segment types.
    /// </summary>
    public enum eDateTimePart
    {
        /// <summary>
        /// Indicates date-time year
        /// </summary>
        Year,
        /// <summary>
        /// Indicates date-time month
        /// </summary>
        Month,
        /// <summary>
        /// Indicates date-time day
        /// </summary>
        Day,
        /// <summary>
        /// Indicates date-time day name
        /// </summary>
        DayName,
        /// <summary>
        /// Indicates day of year
        /// </summary>
        DayOfYear,
        /// <summary>
        /// Indicates date-time hour
        /// </summary>
        Hour,
        /// <summary>
        /// Indicates date-time minutes
        /// </summary>
        Minute,
        /// <summary>
        /// Indicates date-time seconds
        /// </summary>
        Second
    }
    /// <summary>
    /// Indicates a display mode for the hour part.
    /// </summary>
    public enum eHourPeriod
    {
        /// <summary>
        /// Indicates the AM period of the 12-hour mode
        /// </summary>
        AM,
        /// <summary>
        /// Indicates the PM period of the 12-hour mode
        /// </summary>
        PM
    }
    /// <summary>
    /// Indicates how the up-down button handles automatic update to the displayed part when auto repeat is turned on.
    /// </summary>
    public enum eUpDownButtonAutoChange
    {
        /// <summary>
        /// Indicates that when auto-repeat is turned on the user needs to give focus to the different part before using up-down button auto-repeat.
        /// </summary>
        None,
        /// <summary>
        /// Indicates that when auto-repeat repeatedly presses until Up-Down button is released.
        /// </summary>
        FocusedItem,
        /// <summary>
        /// Indicates that when auto-repeat repeatedly presses until Up-Down button is released and modifies the previous item in input string. Say for example if you have string "12/1" and press up-down buttons the left segment "12" will be modified first even when cursor is at the last segment. 
        /// </summary>
        PreviousInputItem
    }
    /// <summary>
    /// Indicates how to display the year.
    /// </summary>
    public enum eYearDisplayFormat
    {
        /// <summary>
        /// Indicates 4-digit format (ie. 2010)
        /// </summary>
        FourDigit,
        /// <summary>
        /// Indicates 2-digit format (ie. 10)
        /// </summary>
        TwoDigit,
        /// <summary>
        /// Indicates 1-digit format (ie. 0)
        /// </summary>
        OneDigit
    }
}
