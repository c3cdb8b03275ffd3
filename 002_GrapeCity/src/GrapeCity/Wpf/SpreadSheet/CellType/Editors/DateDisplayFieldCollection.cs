using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The display fields of a date-time control, in the order they show; only date display
    /// fields may be added.
    /// </summary>
    public class DateDisplayFieldCollection : FieldCollection
    {
        public DateDisplayFieldCollection(DateDisplayFieldSet owner)
            : base(owner)
        {
        }

        public new DateDisplayField this[int index]
        {
            get { return (DateDisplayField)base[index]; }
            set { base[index] = value; }
        }

        protected override void InsertItem(int index, Control item)
        {
            base.InsertItem(index, (DateDisplayField)item);
        }

        protected override void SetItem(int index, Control item)
        {
            base.SetItem(index, (DateDisplayField)item);
        }
    }
}
