using System.Windows.Controls;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// The element that stands for one table of the sheet in the view; a drag that starts on it
    /// moves the table's own rows or columns.
    /// </summary>
    internal class TableControl : Control
    {
        internal TableControl(Table source)
        {
            Source = source;
        }

        /// <summary>
        /// The table shown; its range is in sheet rows and columns.
        /// </summary>
        internal Table Source { get; private set; }
    }
}
