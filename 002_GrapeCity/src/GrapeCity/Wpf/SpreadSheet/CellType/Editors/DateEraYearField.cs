using GrapeCity.Windows.Text;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The year within the Japanese era, typed with up to two digits; it goes with a
    /// <see cref="DateEraField"/>.
    /// </summary>
    public class DateEraYearField : DateInputField
    {
        internal override DateTimeEntity CreateEntity(DateTimeEditor model)
        {
            return new YearEditor(model);
        }

        internal override AbstractSegment CreateSegment(DateTimeEntity entity)
        {
            return new IntegerSegment(2, entity.MinValue, entity.MaxValue);
        }
    }
}
