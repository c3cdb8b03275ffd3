/*
 * Formats the hour's AM or PM designator from the current culture on each call, so a culture
 * change shows on the next format.
 */
using System;
using System.Globalization;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The AM or PM designator of the current culture, whole or its first character.
    /// </summary>
    public class DateAmPmDisplayField : DateInputDisplayField
    {
        private readonly AmPmPattern _pattern;

        public DateAmPmDisplayField(AmPmPattern pattern)
            : base(pattern == AmPmPattern.AmPmDesignator)
        {
            _pattern = pattern;
        }

        public AmPmPattern Pattern
        {
            get { return _pattern; }
        }

        internal override string FormatPart(DateTime date)
        {
            DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
            string designator = date.Hour < 12 ? format.AMDesignator : format.PMDesignator;
            // With designators AM and PM, 15:00 gives "P" under the abbreviated pattern; a
            // designator of one character or none is returned as it is.
            if (_pattern == AmPmPattern.AbbreviatedAmPmDesignator && designator.Length > 1)
            {
                return designator.Substring(0, 1);
            }
            return designator;
        }
    }
}
