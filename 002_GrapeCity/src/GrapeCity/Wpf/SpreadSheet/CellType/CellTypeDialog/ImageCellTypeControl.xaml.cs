using System.ComponentModel;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    /// <summary>
    /// The cell type dialog's page for <see cref="ImageCellType"/>, which has no settings: it only
    /// hands the cell type back.
    /// </summary>
    [DesignTimeVisible(false)]
    internal partial class ImageCellTypeControl : UserControl, ICellTypeValidateSupportControl
    {
        private ImageCellType _cellType;

        public ImageCellTypeControl(ImageCellType cellType)
        {
            this.InitializeComponent();
            this._cellType = cellType;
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
}
