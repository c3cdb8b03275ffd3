/*
 * Pairs a DayEditor entity with a two-digit integer segment whose minimum and maximum are read
 * from that entity when the segment is made.
 */
using GrapeCity.Windows.Text;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The day of the month.
    /// </summary>
    public class DateDayField : DateInputField
    {
        internal override DateTimeEntity CreateEntity(DateTimeEditor model)
        {
            return new DayEditor(model);
        }

        internal override AbstractSegment CreateSegment(DateTimeEntity entity)
        {
            return new IntegerSegment(2, entity.MinValue, entity.MaxValue);
        }
    }
}
