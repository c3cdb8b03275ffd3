/*
 * Presents one Locked check box on the cell protection page and writes its state straight into the
 * FormatCellStyleInfo passed in by the caller. The constructor loads the localized texts, stores
 * the spread and range, and picks a two-state or three-state box from the style info. Only after
 * that does it hook the change handlers. The dialog hooks do no work of their own, so
 * ValidateValue and Execute simply return true.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Input;
using GrapeCity.Spreadsheet.Data;
using GrapeCity.Wpf.SpreadSheet.Dialogs.FormatCell;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// ProtectionView.xaml の相互作用ロジック
    /// </summary>
    internal partial class ProtectionView : UserControl, IDialogControl
    {
        /**************************** Fields ****************************/
        private BelnoRex _spread;
        private GrapeCity.Spreadsheet.IRange _range;
        /**************************** Private Members ****************************/
        private System.Resources.ResourceManager resourceManager
        {
            get
            {
                return UI.ResourceManagers.ProtectionView;
            }
        }

        /**************************** Constructor ****************************/
        public ProtectionView(BelnoRex spread, GrapeCity.Spreadsheet.IRange range, FormatCellStyleInfo cellStyleInfo)
        {
            this.InitializeComponent();

            this.InitResource();

            _spread = spread; _range = range;
            this.CellStyleInfo = cellStyleInfo;
            if (this.CellStyleInfo != null)
            {
                // Two-state mode is used when the style info already carries a Locked value, or
                // when no range was given. Otherwise the box starts indeterminate (null) and
                // allows the third state, so the user can also leave the setting unset.
                if (this.CellStyleInfo.IsLockedSet() || range == null)
                {
                    this.lockedCheckBox.IsChecked = this.CellStyleInfo.Locked;
                    this.lockedCheckBox.IsThreeState = false;
                }
                else
                {
                    this.lockedCheckBox.IsChecked = null;
                    this.lockedCheckBox.IsThreeState = true;
                }
            }

            // Handlers are attached only after the initial IsChecked is set, so that setup does
            // not write back into CellStyleInfo. All three events share one handler, so unchecking
            // and the indeterminate state are copied as well as checking.
            this.lockedCheckBox.Checked += new RoutedEventHandler(LockedCheckBox_CheckedChanged);
            this.lockedCheckBox.Unchecked += new RoutedEventHandler(LockedCheckBox_CheckedChanged);
            this.lockedCheckBox.Indeterminate += new RoutedEventHandler(LockedCheckBox_CheckedChanged);
        }

        /**************************** Public Members ****************************/

        /// <summary>
        /// Gets or sets the command.
        /// </summary>
        /// <value>The command.</value>
        public ICommand Command { get; set; }

        public object Value { get; set; }

        private FormatCellStyleInfo CellStyleInfo { get; set; }

        /**************************** Method ****************************/
        private void InitResource()
        {
            this.lockedCheckBox.Content = resourceManager.GetString("chkLocked.text");
            this.protectView.Text = resourceManager.GetString("ProtectionDescription.text");
        }

        private void LockedCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so the indeterminate state is stored in Locked as
            // null.
            this.CellStyleInfo.Locked = this.lockedCheckBox.IsChecked;
        }

        public bool ValidateValue()
        {
            return true;
        }

        /// <summary>
        /// Nothing is applied here, because LockedCheckBox_CheckedChanged has already pushed every
        /// change into the style info.
        /// </summary>
        public bool Execute()
        {
            return true;
        }

        public void OnShown()
        {
        }

        #region IDialogControl ÉÅÉìÉo

        void IDialogControl.AttachToDialogWindow(DesignerDialogBase dialog)
        {
        }

        void IDialogControl.OnClosing()
        {
        }

        #endregion
    }
}
