using System;
using System.ComponentModel;
using System.Globalization;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// One field of a date-time control's display format: a formatted part of the date, or literal
    /// text. The date comes from the editor the field is attached to.
    /// </summary>
    [DesignTimeVisible(false)]
    public abstract class DateDisplayField : DisplayField
    {
        private bool _isAlternateField;

        /// <summary>
        /// Set on the fields the editor builds itself for an alternate text pattern, as opposed to
        /// the fields of the control's display field set.
        /// </summary>
        internal bool IsAlternateField
        {
            get { return _isAlternateField; }
            set { _isAlternateField = value; }
        }

        /// <summary>
        /// The date shown, or null when the editor holds none (or the field is not attached).
        /// </summary>
        internal DateTime? Date
        {
            get
            {
                DateFieldsEditor editor = Editor as DateFieldsEditor;
                return editor == null ? null : editor.Value;
            }
        }

        internal override void RefreshDisplayText()
        {
            DisplayText = FormatDate(Date);
        }

        /// <summary>
        /// The text of the field for the date; null stands for no date.
        /// </summary>
        internal abstract string FormatDate(DateTime? date);

        internal static string FormatNumber(int value, bool padded, int width)
        {
            return padded ? value.ToString("D" + width.ToString(CultureInfo.InvariantCulture), CultureInfo.CurrentCulture) : value.ToString(CultureInfo.CurrentCulture);
        }
    }
}
