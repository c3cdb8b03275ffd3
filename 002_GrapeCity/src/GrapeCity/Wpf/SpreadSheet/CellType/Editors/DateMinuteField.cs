using GrapeCity.Windows.Text;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The minute.
    /// </summary>
    public class DateMinuteField : DateInputField
    {
        internal override DateTimeEntity CreateEntity(DateTimeEditor model)
        {
            // The model's minute entity is the one named HourEditor (type 50, the minute part).
            return new HourEditor(model);
        }

        internal override AbstractSegment CreateSegment(DateTimeEntity entity)
        {
            return new IntegerSegment(2, entity.MinValue, entity.MaxValue);
        }
    }
}
