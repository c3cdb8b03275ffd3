/*
 * Edits a check-box cell type inside a WPF user control. The parameterized constructor fills the
 * localized labels, then copies the cell type's content objects and three-state flag into the text
 * boxes and check box. ValidateValue writes the edited text and flag back into that same cell type
 * object, and Value returns it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Wpf.SpreadSheet.CellType;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    [DesignTimeVisible(false)]
    internal partial class CheckBoxCellTypeControl : UserControl, ICellTypeValidateSupportControl
    {
        /// <summary>
        /// Only the parameterized constructor sets this. InitControlValue, ValidateValue and Value
        /// all read it, so the control is only meaningful when built through that constructor.
        /// </summary>
        private CheckBoxCellType _cellType;

        public CheckBoxCellTypeControl()
        {
            this.InitializeComponent();
        }

        public CheckBoxCellTypeControl(CheckBoxCellType cellType)
        {
            this.InitializeComponent();
            this._cellType = cellType;
            this.InitLabelContent();
            this.InitControlValue();
        }

        private void InitLabelContent()
        {
            this.generalGroupBox.Header = (object)SR.GetString("CellTypeDialog_CheckBox_Content");
            this.contentLabel.Content = (object)SR.GetString("CellTypeDialog_CheckBox_Content");
            this.trueContentLabel.Content = (object)SR.GetString("CellTypeDialog_CheckBox_CheckBox_TrueContent");
            this.falseContentLabel.Content = (object)SR.GetString("CellTypeDialog_CheckBox_CheckBox_FalseContent");
            this.indeterminateContentLabel.Content = (object)SR.GetString("CellTypeDialog_CheckBox_CheckBox_IndeterminateContent");
            this.threeStateGroupBox.Header = (object)SR.GetString("CellTypeDialog_CheckBox_CheckBox_ThreeState");
            this.isThreeState.Content = (object)SR.GetString("CellTypeDialog_CheckBox_CheckBox_IsThreeState");
        }

        private void InitControlValue()
        {
            // A null content gives a null Text, and any other object is shown through ToString.
            // ValidateValue then stores the text as a string, so a non-string content comes back
            // as its string form.
            this.contentTextBox.Text = this._cellType.Content != null ? this._cellType.Content.ToString() : (string)null;
            this.falseContent.Text = this._cellType.FalseContent != null ? this._cellType.FalseContent.ToString() : (string)null;
            this.indeterminateContentTextBox.Text = this._cellType.IndeterminateContent != null ? this._cellType.IndeterminateContent.ToString() : (string)null;
            this.trueContent.Text = this._cellType.TrueContent != null ? this._cellType.TrueContent.ToString() : (string)null;
            this.isThreeState.IsChecked = new bool?(this._cellType.IsThreeState);
        }

        public object Value => (object)this._cellType;

        public bool ValidateValue()
        {
            // Edits go straight into the caller's cell type instance rather than a copy, and Value
            // hands back that same instance.
            this._cellType.Content = (object)this.contentTextBox.Text;
            this._cellType.FalseContent = (object)this.falseContent.Text;
            this._cellType.IndeterminateContent = (object)this.indeterminateContentTextBox.Text;
            this._cellType.TrueContent = (object)this.trueContent.Text;
            // Reading Value assumes IsChecked is non-null, which InitControlValue establishes by
            // assigning a plain bool.
            this._cellType.IsThreeState = this.isThreeState.IsChecked.Value;
            // No field is ever rejected, so validation always succeeds.
            return true;
        }
    }
}
