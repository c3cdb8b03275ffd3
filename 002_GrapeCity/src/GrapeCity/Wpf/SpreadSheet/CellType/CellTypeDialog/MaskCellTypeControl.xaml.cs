using System.ComponentModel;
using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    /// <summary>
    /// The cell type dialog's page for <see cref="MaskCellType"/>: its prompt character and how it
    /// converts, exits and stores its value.
    /// </summary>
    [DesignTimeVisible(false)]
    internal partial class MaskCellTypeControl : UserControl, ICellTypeValidateSupportControl
    {
        private MaskCellType _cellType;

        public MaskCellTypeControl(MaskCellType cellType)
        {
            this.InitializeComponent();
            this._cellType = cellType;
            this.promptCharBox.Text = cellType.PromptChar.ToString();
            this.autoConvertCheck.IsChecked = cellType.AutoConvert;
            this.exitOnLastCharCheck.IsChecked = cellType.ExitOnLastChar;
            this.useTextAsValueCheck.IsChecked = cellType.UseTextAsValue;
        }

        public object Value
        {
            get
            {
                return this._cellType;
            }
        }

        /// <summary>
        /// The prompt character must be one character.
        /// </summary>
        public bool ValidateValue()
        {
            if (this.promptCharBox.Text.Length != 1)
            {
                this.promptCharBox.Focus();
                return false;
            }
            this._cellType.PromptChar = this.promptCharBox.Text[0];
            this._cellType.AutoConvert = this.autoConvertCheck.IsChecked.GetValueOrDefault();
            this._cellType.ExitOnLastChar = this.exitOnLastCharCheck.IsChecked.GetValueOrDefault();
            this._cellType.UseTextAsValue = this.useTextAsValueCheck.IsChecked.GetValueOrDefault();
            return true;
        }
    }
}
