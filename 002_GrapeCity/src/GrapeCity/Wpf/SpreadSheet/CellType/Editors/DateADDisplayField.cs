using System;
using System.Globalization;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The Christian era designation ("A"), shown with any date.
    /// </summary>
    public class DateADDisplayField : DateDisplayField
    {
        public DateADDisplayField()
        {
        }

        internal override string FormatDate(DateTime? date)
        {
            return date.HasValue ? CultureInfo.InvariantCulture.DateTimeFormat.GetEraName(1) : string.Empty;
        }
    }
}
