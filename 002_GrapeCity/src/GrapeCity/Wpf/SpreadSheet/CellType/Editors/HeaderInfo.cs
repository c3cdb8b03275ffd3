using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// What the header of a calendar item shows: its text, the span of the page it heads, and
    /// whether there are earlier and later pages to move to.
    /// </summary>
    public class HeaderInfo
    {
        private readonly string _text;
        private readonly DateTime _startDate;
        private readonly DateTime _endDate;
        private readonly bool _canMovePrevious;
        private readonly bool _canMoveNext;

        public HeaderInfo(string text, DateTime startDate, DateTime endDate, bool canMovePrevious, bool canMoveNext)
        {
            _text = text ?? string.Empty;
            _startDate = startDate;
            _endDate = endDate;
            _canMovePrevious = canMovePrevious;
            _canMoveNext = canMoveNext;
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

        public bool CanMovePrevious
        {
            get { return _canMovePrevious; }
        }

        public bool CanMoveNext
        {
            get { return _canMoveNext; }
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
