/*
 * Edits a MaskCellType on a dialog page. The constructor copies the prompt character and the three
 * flags into the page's controls and sets localized captions. ValidateValue writes them back only
 * after the prompt character passes its check. Value returns the same cell type instance, so the
 * page's edits reach it only once ValidateValue has returned true. The fields button opens the
 * shared collection dialog on the cell type's field set.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Wpf.SpreadSheet.CellType.Editors;

namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    /// <summary>
    /// The cell type dialog's page for <see cref="MaskCellType"/>: its fields, its prompt character
    /// and how it converts, exits and stores its value.
    /// </summary>
    [DesignTimeVisible(false)]
    internal partial class MaskCellTypeControl : UserControl, ICellTypeValidateSupportControl
    {
        /// <summary>
        /// The instance being edited; it is never replaced and is what Value returns.
        /// </summary>
        private MaskCellType _cellType;

        public MaskCellTypeControl(MaskCellType cellType)
        {
            this.InitializeComponent();
            this._cellType = cellType;
            this.promptCharBox.Text = cellType.PromptChar.ToString();
            this.autoConvertCheck.IsChecked = cellType.AutoConvert;
            this.exitOnLastCharCheck.IsChecked = cellType.ExitOnLastChar;
            this.useTextAsValueCheck.IsChecked = cellType.UseTextAsValue;
            this.fieldsButton.Content = SR.GetString("CellTypeDialog_Mask_Fields");
            this.generalGroup.Header = SR.GetString("CellTypeDialog_General");
            this.promptCharLabel.Content = SR.GetString("CellTypeDialog_Mask_PromptChar");
            this.autoConvertCheck.Content = SR.GetString("CellTypeDialog_AutoConvert");
            this.exitOnLastCharCheck.Content = SR.GetString("CellTypeDialog_ExitOnLastChar");
            this.useTextAsValueCheck.Content = SR.GetString("CellTypeDialog_Mask_UseTextAsValue");
        }

        /// <summary>
        /// Opens the collection dialog on the mask's fields, offering the mask field types.
        /// </summary>
        private void OnFieldsButtonClick(object sender, RoutedEventArgs e)
        {
            // With no collection dialog handler assigned, the button does nothing.
            if (CellTypeControl.ShowCollectionDialog != null)
            {
                CellTypeControl.ShowCollectionDialog(Window.GetWindow(this), this._cellType.FieldSet, this._cellType.FieldSet.Fields,
                    new[] { typeof(MaskPatternField), typeof(MaskLiteralField), typeof(MaskEnumerationField) }, "FieldSet");
            }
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
            // Nothing is written when the check fails, for example on an empty box or two
            // characters; the box gets focus so the entry can be corrected.
            if (this.promptCharBox.Text.Length != 1)
            {
                this.promptCharBox.Focus();
                return false;
            }
            this._cellType.PromptChar = this.promptCharBox.Text[0];
            // An unset check box (IsChecked null) is stored as false.
            this._cellType.AutoConvert = this.autoConvertCheck.IsChecked.GetValueOrDefault();
            this._cellType.ExitOnLastChar = this.exitOnLastCharCheck.IsChecked.GetValueOrDefault();
            this._cellType.UseTextAsValue = this.useTextAsValueCheck.IsChecked.GetValueOrDefault();
            return true;
        }
    }
}
