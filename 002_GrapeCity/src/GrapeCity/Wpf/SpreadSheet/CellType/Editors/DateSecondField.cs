using GrapeCity.Windows.Text;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The second.
    /// </summary>
    public class DateSecondField : DateInputField
    {
        internal override DateTimeEntity CreateEntity(DateTimeEditor model)
        {
            // The model's second entity is the one named MinuteEditor (type 60, the second part).
            return new MinuteEditor(model);
        }

        internal override AbstractSegment CreateSegment(DateTimeEntity entity)
        {
            return new IntegerSegment(2, entity.MinValue, entity.MaxValue);
        }
    }
}
