using System.ComponentModel;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    /// <summary>
    /// The cell type dialog's page for a cell type that has no settings: it only hands the cell type back.
    /// </summary>
    [DesignTimeVisible(false)]
    internal partial class NoSettingsCellTypeControl : UserControl, ICellTypeValidateSupportControl
    {
        private object _cellType;

        protected NoSettingsCellTypeControl(object cellType, string note)
        {
            this.InitializeComponent();
            this._cellType = cellType;
            this.noteText.Text = note;
        }

        public object Value
        {
            get
            {
                return this._cellType;
            }
        }

        public bool ValidateValue()
        {
            return true;
        }
    }

    internal class DateTimeCellTypeControl : NoSettingsCellTypeControl
    {
        public DateTimeCellTypeControl(DateTimeCellType cellType)
            : base(cellType, "The date-time cell type has no settings.")
        {
        }
    }

    internal class NumberCellTypeControl : NoSettingsCellTypeControl
    {
        public NumberCellTypeControl(NumberCellType cellType)
            : base(cellType, "The number cell type has no settings.")
        {
        }
    }

    internal class ImageCellTypeControl : NoSettingsCellTypeControl
    {
        public ImageCellTypeControl(ImageCellType cellType)
            : base(cellType, "The image cell type has no settings.")
        {
        }
    }
}
