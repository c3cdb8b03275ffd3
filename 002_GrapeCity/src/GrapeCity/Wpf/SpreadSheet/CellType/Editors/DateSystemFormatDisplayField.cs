using System;
using System.Globalization;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A date shown through one standard .NET date format character ("d", "D", "t", "G", ...) in
    /// the current culture.
    /// </summary>
    public class DateSystemFormatDisplayField : DateDisplayField
    {
        private readonly string _format;

        public DateSystemFormatDisplayField(string format)
        {
            _format = format;
        }

        public string Format
        {
            get { return _format; }
        }

        internal override bool IsHolder
        {
            get { return true; }
        }

        internal override string FormatDate(DateTime? date)
        {
            return date.HasValue ? date.Value.ToString(_format, CultureInfo.CurrentCulture) : string.Empty;
        }
    }
}
