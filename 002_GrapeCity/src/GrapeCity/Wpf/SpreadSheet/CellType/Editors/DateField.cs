using System.ComponentModel;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// One field of a date-time control's input format: a part of the date that is typed, or
    /// literal text between the parts.
    /// </summary>
    [DesignTimeVisible(false)]
    public abstract class DateField : Field
    {
        /// <summary>
        /// The date editor the field is attached to, or null.
        /// </summary>
        internal DateFieldsEditor DateEditor
        {
            get { return Editor as DateFieldsEditor; }
        }
    }
}
