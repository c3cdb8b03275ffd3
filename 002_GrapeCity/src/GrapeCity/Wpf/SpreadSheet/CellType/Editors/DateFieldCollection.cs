namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The input fields of a date-time control, in the order they show.
    /// </summary>
    public class DateFieldCollection : FieldCollection
    {
        public DateFieldCollection()
        {
        }
    }
}
