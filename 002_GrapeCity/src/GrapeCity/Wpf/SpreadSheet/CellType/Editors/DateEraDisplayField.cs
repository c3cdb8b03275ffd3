using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The Japanese era of the date: its letter, one-character name or full name. A date before
    /// the first era shows nothing.
    /// </summary>
    public class DateEraDisplayField : DateInputDisplayField
    {
        private readonly EraPattern _pattern;

        public DateEraDisplayField(EraPattern pattern)
            : base(false)
        {
            _pattern = pattern;
        }

        public EraPattern Pattern
        {
            get { return _pattern; }
        }

        internal override string FormatPart(DateTime date)
        {
            EraInfo era = CalendarProvider.EraCalendar.GetEraInfo(date);
            // Dates outside every era fall in the table's row of era 0, which is no era.
            if (era == null || era.EraId == 0)
            {
                return string.Empty;
            }
            switch (_pattern)
            {
                case EraPattern.Symbol:
                    return era.RomanName;
                case EraPattern.AbbreviatedEraName:
                    return era.ShortName;
                default:
                    return era.EraName;
            }
        }
    }
}
