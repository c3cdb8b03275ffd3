using System.Collections.Generic;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The display fields of a date-time control, in the order they show; only date display
    /// fields may be added.
    /// </summary>
    public class DateDisplayFieldCollection : FieldCollection
    {
        public DateDisplayFieldCollection(DateDisplayFieldSet owner)
        {
        }

        public new DateDisplayField this[int index]
        {
            get { return (DateDisplayField)base[index]; }
            set { base[index] = value; }
        }

        /// <summary>
        /// Enumerates the fields as date display fields.
        /// </summary>
        public new IEnumerator<DateDisplayField> GetEnumerator()
        {
            foreach (Field field in Items)
            {
                yield return (DateDisplayField)field;
            }
        }

        protected override void InsertItem(int index, Field item)
        {
            base.InsertItem(index, (DateDisplayField)item);
        }

        protected override void SetItem(int index, Field item)
        {
            base.SetItem(index, (DateDisplayField)item);
        }
    }
}
