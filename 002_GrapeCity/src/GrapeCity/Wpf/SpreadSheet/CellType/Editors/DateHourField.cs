using GrapeCity.Windows.Text;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The hour, on the 24-hour clock or on the 12-hour clock (which goes with a
    /// <see cref="DateAmPmField"/>).
    /// </summary>
    public class DateHourField : DateInputField
    {
        private readonly bool _is12Hour;

        public DateHourField()
            : this(false)
        {
        }

        public DateHourField(bool is12Hour)
        {
            _is12Hour = is12Hour;
        }

        internal override DateTimeEntity CreateEntity(DateTimeEditor model)
        {
            if (_is12Hour)
            {
                return new Hour12Editor(model);
            }
            return new Hour24Editor(model);
        }

        internal override AbstractSegment CreateSegment(DateTimeEntity entity)
        {
            return new IntegerSegment(2, entity.MinValue, entity.MaxValue);
        }
    }
}
