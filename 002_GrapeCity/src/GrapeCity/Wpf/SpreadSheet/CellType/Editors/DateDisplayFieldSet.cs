namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The display format of a date-time control: the display fields that show the date while
    /// the control is not being edited.
    /// </summary>
    public class DateDisplayFieldSet
    {
        private readonly DateDisplayFieldCollection _displayFields;

        public DateDisplayFieldSet()
        {
            _displayFields = new DateDisplayFieldCollection(this);
        }

        /// <summary>
        /// Builds the fields from a date format pattern (see <see cref="DateFormatParser"/>).
        /// </summary>
        public DateDisplayFieldSet(string pattern)
            : this()
        {
            DateDisplayField[] fields = DateFormatParser.ParseDateFormat(pattern);
            if (fields != null)
            {
                foreach (DateDisplayField field in fields)
                {
                    _displayFields.Add(field);
                }
            }
        }

        public DateDisplayFieldCollection DisplayFields
        {
            get { return _displayFields; }
        }

        internal FieldCollection FieldsInternal
        {
            get { return _displayFields; }
        }

        public bool HasFields
        {
            get { return _displayFields.Count > 0; }
        }
    }
}
