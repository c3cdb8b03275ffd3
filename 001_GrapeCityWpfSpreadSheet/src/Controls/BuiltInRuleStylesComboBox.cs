/*
 * Offers the conditional-format rule styles as combo box items, and opens Format Cells when the
 * custom entry is picked. AttachOwner has to run first: it stores the owner and refills the list
 * with five preset styles built from a text color and a fill color, followed by one custom entry
 * with an empty format. When the custom entry is selected, the dialog's result is written into
 * that entry's format. On cancel the earlier item is selected again under the _reverting flag, so
 * that this second selection does not reopen the dialog.
 */
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Controls.CellStyle;
using GrapeCity.Wpf.SpreadSheet.Dialogs;
using GrapeCity.Wpf.SpreadSheet.Services;
using GcColor = GrapeCity.Spreadsheet.Color;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// The list of formats a conditional-format rule can give: the preset styles and, last,
    /// Custom Format, which opens Format Cells (conditional mode) to make one. Cancelling that
    /// dialog goes back to the style chosen before.
    /// </summary>
    internal class BuiltInRuleStylesComboBox : ComboBox
    {
        /// <summary>
        /// Owner handed to the Format Cells control; while it is null, picking the custom entry
        /// opens nothing.
        /// </summary>
        private BelnoRex _owner;
        /// <summary>
        /// Set only while the handler puts the earlier item back, so that the SelectionChanged this
        /// raises is ignored.
        /// </summary>
        private bool _reverting;

        public BuiltInRuleStylesComboBox()
        {
            DisplayMemberPath = "Text";
            SelectionChanged += OnSelectionChanged;
        }

        internal void AttachOwner(BelnoRex owner)
        {
            _owner = owner;
            Items.Clear();
            var rm = UI.ResourceManagers.ConditionalFormatting;
            Items.Add(new BuiltInRuleStyle(rm.GetString("RuleStyle_LightRedFillDarkRedText"), BuiltInRuleStyle.Create(GcColor.FromArgb(156, 0, 6), GcColor.FromArgb(255, 199, 206)), false));
            Items.Add(new BuiltInRuleStyle(rm.GetString("RuleStyle_YellowFillDarkYellowText"), BuiltInRuleStyle.Create(GcColor.FromArgb(156, 101, 0), GcColor.FromArgb(255, 235, 156)), false));
            Items.Add(new BuiltInRuleStyle(rm.GetString("RuleStyle_GreenFillDarkGreenText"), BuiltInRuleStyle.Create(GcColor.FromArgb(0, 97, 0), GcColor.FromArgb(198, 239, 206)), false));
            Items.Add(new BuiltInRuleStyle(rm.GetString("RuleStyle_LightRedFill"), BuiltInRuleStyle.Create(GcColor.Empty, GcColor.FromArgb(255, 199, 206)), false));
            Items.Add(new BuiltInRuleStyle(rm.GetString("RuleStyle_RedText"), BuiltInRuleStyle.Create(GcColor.FromArgb(156, 0, 6), GcColor.Empty), false));
            // The custom entry starts with an empty format; passing true marks it as the entry
            // that opens the dialog.
            Items.Add(new BuiltInRuleStyle(rm.GetString("RuleStyle_CustomFormat"), StyleFormat.Empty, true));
        }

        /// <summary>
        /// The format of the chosen entry; empty when nothing is chosen.
        /// </summary>
        internal StyleFormat SelectedStyleFormat
        {
            get
            {
                var style = SelectedItem as BuiltInRuleStyle;
                return style != null ? style.Format : StyleFormat.Empty;
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var style = SelectedItem as BuiltInRuleStyle;
            // The dialog opens only for the custom entry, only after AttachOwner, and only while
            // the combo box is loaded.
            if (_reverting || style == null || !style.IsCustom || _owner == null || !IsLoaded)
            {
                return;
            }
            var control = new FormatCellsControl(_owner, null, style.Format, FormatCellsTabs.Font, true);
            var dialog = new DesignerDialog(control);
            DialogOwner.Assign(dialog, this);
            if (dialog.ShowDialog())
            {
                // The format is stored on the custom entry itself, so SelectedStyleFormat returns
                // it and the next opening of the dialog starts from it.
                style.Format = control.StyleFormat;
            }
            else
            {
                _reverting = true;
                // With no earlier item the selection is cleared.
                SelectedItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
                _reverting = false;
            }
        }
    }
}
