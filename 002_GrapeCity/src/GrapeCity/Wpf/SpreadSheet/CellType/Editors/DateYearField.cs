using GrapeCity.Windows.Text;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The year, typed with four digits or with two (the century then follows the calendar's
    /// two-digit year rule).
    /// </summary>
    public class DateYearField : DateInputField
    {
        private readonly YearDigitType _digitType;

        public DateYearField()
            : this(YearDigitType.FourDigitYear)
        {
        }

        public DateYearField(YearDigitType digitType)
        {
            _digitType = digitType;
        }

        public YearDigitType DigitType
        {
            get { return _digitType; }
        }

        internal override DateTimeEntity CreateEntity(DateTimeEditor model)
        {
            // The year of the date itself (YearEditor is the era's year), in the digits given.
            TwoDigitYearEditor editor = new TwoDigitYearEditor(model);
            editor.DigitType = _digitType;
            return editor;
        }

        internal override AbstractSegment CreateSegment(DateTimeEntity entity)
        {
            return new IntegerSegment(_digitType == YearDigitType.TwoDigitYear ? 2 : CalendarProvider.YearDigits, entity.MinValue, entity.MaxValue);
        }
    }
}
