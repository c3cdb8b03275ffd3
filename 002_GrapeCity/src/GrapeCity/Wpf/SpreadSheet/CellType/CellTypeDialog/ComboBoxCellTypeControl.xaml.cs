using System;
using System.ComponentModel;
using System.Windows.Controls;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    /// <summary>
    /// The cell type dialog's page for <see cref="ComboBoxCellType"/>: its items, one a line.
    /// </summary>
    [DesignTimeVisible(false)]
    internal partial class ComboBoxCellTypeControl : UserControl, ICellTypeValidateSupportControl
    {
        private ComboBoxCellType _cellType;

        public ComboBoxCellTypeControl(ComboBoxCellType cellType)
        {
            this.InitializeComponent();
            this.itemsGroup.Header = SR.GetString("CellTypeDialog_ComboBox_Items");
            this._cellType = cellType;
            this.itemsTextBox.Text = string.Join(Environment.NewLine, cellType.Items);
        }

        public object Value
        {
            get
            {
                return this._cellType;
            }
        }

        /// <summary>
        /// Each line of the box becomes an item; empty lines are dropped.
        /// </summary>
        public bool ValidateValue()
        {
            this._cellType.Items.Clear();
            foreach (string line in this.itemsTextBox.Text.Split(new string[] { "\r\n", "\n", "\r" }, StringSplitOptions.None))
            {
                if (line.Length > 0)
                {
                    this._cellType.Items.Add(line);
                }
            }
            return true;
        }
    }
}
