using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// What the header of a calendar item shows: its text and the span of the page it heads.
    /// </summary>
    public class HeaderInfo
    {
        private readonly string _text;
        private readonly DateTime _startDate;
        private readonly DateTime _endDate;

        public HeaderInfo(string text, DateTime startDate, DateTime endDate)
        {
            _text = text ?? string.Empty;
            _startDate = startDate;
            _endDate = endDate;
        }

        public string Text
        {
            get { return _text; }
        }

        public DateTime StartDate
        {
            get { return _startDate; }
        }

        public DateTime EndDate
        {
            get { return _endDate; }
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
