/*
 * Provides a dialog page for cell types with nothing to configure: it shows a localized note and
 * returns the cell type unchanged. The base constructor is protected, so only the subclasses below
 * create it, each passing its own cell type and note text.
 */
using System.ComponentModel;
using System.Windows.Controls;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    /// <summary>
    /// The cell type dialog's page for a cell type that has no settings: it only hands the cell type back.
    /// </summary>
    [DesignTimeVisible(false)]
    internal partial class NoSettingsCellTypeControl : UserControl, ICellTypeValidateSupportControl
    {
        /// <summary>
        /// Held as object so the same page serves every subclass's cell type.
        /// </summary>
        private object _cellType;

        protected NoSettingsCellTypeControl(object cellType, string note)
        {
            this.InitializeComponent();
            this.generalGroup.Header = SR.GetString("CellTypeDialog_General");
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

        /// <summary>
        /// There is nothing to check, so validation always succeeds and Value is the object passed
        /// in.
        /// </summary>
        public bool ValidateValue()
        {
            return true;
        }
    }

    internal class DateTimeCellTypeControl : NoSettingsCellTypeControl
    {
        public DateTimeCellTypeControl(DateTimeCellType cellType)
            : base(cellType, SR.GetString("CellTypeDialog_NoSettings_DateTime"))
        {
        }
    }

    internal class NumberCellTypeControl : NoSettingsCellTypeControl
    {
        public NumberCellTypeControl(NumberCellType cellType)
            : base(cellType, SR.GetString("CellTypeDialog_NoSettings_Number"))
        {
        }
    }

    internal class ImageCellTypeControl : NoSettingsCellTypeControl
    {
        public ImageCellTypeControl(ImageCellType cellType)
            : base(cellType, SR.GetString("CellTypeDialog_NoSettings_Image"))
        {
        }
    }
}
