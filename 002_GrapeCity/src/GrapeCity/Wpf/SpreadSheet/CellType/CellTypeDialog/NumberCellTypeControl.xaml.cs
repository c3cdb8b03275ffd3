using System.ComponentModel;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    /// <summary>
    /// The cell type dialog's page for <see cref="NumberCellType"/>, which has no settings: it only
    /// hands the cell type back.
    /// </summary>
    [DesignTimeVisible(false)]
    internal partial class NumberCellTypeControl : UserControl, ICellTypeValidateSupportControl
    {
        private NumberCellType _cellType;

        public NumberCellTypeControl(NumberCellType cellType)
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
