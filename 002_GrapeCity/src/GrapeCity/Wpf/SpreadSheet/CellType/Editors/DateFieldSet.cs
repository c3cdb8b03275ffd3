namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The input format of a date-time control: the fields the date is typed in.
    /// </summary>
    public class DateFieldSet
    {
        private readonly DateFieldCollection _fields;

        public DateFieldSet()
        {
            _fields = new DateFieldCollection(this);
        }

        public DateFieldCollection Fields
        {
            get { return _fields; }
        }

        internal FieldCollection FieldsInternal
        {
            get { return _fields; }
        }

        public bool HasFields
        {
            get { return _fields.Count > 0; }
        }
    }
}
