/*
 * Builds the alignment page, copies a FormatCellStyleInfo into its controls once, and then writes
 * each later user change straight back into that same object. Loading happens before any change
 * handler is attached. Every handler goes through OnChanged, which drops the write when there is
 * no info object or when another write is in progress. Nullable attributes stand for unset values:
 * they map to an unselected combo, an empty spinner, a three-state check box or a hidden rotation
 * hand, and such a control writes nothing until the user changes it. Rotation is stored either as
 * an angle or as StackedTextRotation for stacked text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Controls;
using HAlign = GrapeCity.Spreadsheet.HorizontalAlignment;
using VAlign = GrapeCity.Spreadsheet.VerticalAlignment;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The Alignment tab of Format Cells: horizontal and vertical alignment, indent, wrap, shrink,
    /// merge and text orientation. Controls showing an unset attribute start empty or
    /// indeterminate and write nothing until the user changes them.
    /// </summary>
    internal class AlignmentView : UserControl
    {
        /// <summary>
        /// Orientation value the spreadsheet uses for stacked (vertical) text.
        /// </summary>
        internal const int StackedTextRotation = 255;

        /// <summary>
        /// Shared with the caller and edited in place; may be null, in which case the page shows
        /// its defaults and writes nothing.
        /// </summary>
        private readonly FormatCellStyleInfo _info;
        private readonly ComboBox _horizontal;
        private readonly ComboBox _vertical;
        private readonly Spinner _indent;
        private readonly CheckBox _wrapText;
        private readonly CheckBox _shrinkToFit;
        private readonly CheckBox _mergeCells;
        private readonly TextRotationControl _rotation;
        /// <summary>
        /// Guards writes: it is set during loading and while a change is being applied, so events
        /// raised in the meantime are ignored.
        /// </summary>
        private bool _changing;

        private System.Resources.ResourceManager resourceManager => UI.ResourceManagers.AlignmentView;

        public AlignmentView(BelnoRex spread, IRange range, FormatCellStyleInfo info)
        {
            _info = info;
            _horizontal = CreateCombo(typeof(HAlign), "HorizontalAlignment.");
            _vertical = CreateCombo(typeof(VAlign), "VerticalAlignment.");
            // Indent is held to 0 through 15 by the spinner's own clamping.
            _indent = new Spinner { Minimum = 0, Maximum = 15, Width = 60, HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
            _wrapText = new CheckBox { Content = resourceManager.GetString("chkWrapText.Text"), Margin = new Thickness(0, 4, 0, 0) };
            _shrinkToFit = new CheckBox { Content = resourceManager.GetString("chkShrinkToFit.Text"), Margin = new Thickness(0, 4, 0, 0) };
            _mergeCells = new CheckBox { Content = resourceManager.GetString("chkMergeCells.Text"), Margin = new Thickness(0, 4, 0, 0) };
            _rotation = new TextRotationControl { Width = 150, Height = 180 };

            var left = new StackPanel { Margin = new Thickness(0, 0, 12, 0), MinWidth = 220 };
            left.Children.Add(new Label { Content = resourceManager.GetString("grpTextAlignment.Text"), FontWeight = FontWeights.Bold });
            left.Children.Add(new Label { Content = resourceManager.GetString("lblHorizontal.Text"), Target = _horizontal });
            left.Children.Add(_horizontal);
            left.Children.Add(new Label { Content = resourceManager.GetString("lblIndent.Text"), Target = _indent });
            left.Children.Add(_indent);
            left.Children.Add(new Label { Content = resourceManager.GetString("lblVertical.Text"), Target = _vertical });
            left.Children.Add(_vertical);
            left.Children.Add(new Label { Content = resourceManager.GetString("grpTextControl.Text"), FontWeight = FontWeights.Bold, Margin = new Thickness(0, 8, 0, 0) });
            left.Children.Add(_wrapText);
            left.Children.Add(_shrinkToFit);
            left.Children.Add(_mergeCells);

            var root = new DockPanel { Margin = new Thickness(8) };
            DockPanel.SetDock(left, Dock.Left);
            root.Children.Add(left);
            root.Children.Add(_rotation);
            Content = root;

            _changing = true;
            LoadState();
            _changing = false;

            // Handlers are attached only after LoadState, so loading never writes into the info
            // object; a combo with nothing selected writes null.
            _horizontal.SelectionChanged += (s, e) => OnChanged(() => _info.HorizontalAlignment = (HAlign?)SelectedEnum(_horizontal));
            _vertical.SelectionChanged += (s, e) => OnChanged(() => _info.VerticalAlignment = (VAlign?)SelectedEnum(_vertical));
            _indent.ValueChanged += (s, e) => OnChanged(() =>
            {
                // Clearing the indent box writes nothing and leaves the earlier indent in place; a
                // typed fraction is truncated, so 3.7 becomes 3.
                if (_indent.Value.HasValue)
                {
                    _info.Indent = (int)_indent.Value.Value;
                }
            });
            // A three-state box can report null, and that null is written as it is.
            _wrapText.Click += (s, e) => OnChanged(() => _info.WrapText = _wrapText.IsChecked);
            _shrinkToFit.Click += (s, e) => OnChanged(() => _info.ShrinkToFit = _shrinkToFit.IsChecked);
            _mergeCells.Click += (s, e) => OnChanged(() => _info.IsMergedCell = _mergeCells.IsChecked);
            // While stacked text is on, angle changes still write StackedTextRotation; otherwise
            // the angle is written, and it may be null.
            _rotation.ValueChanged += (s, e) => OnChanged(() => _info.TextRotation = _rotation.IsVIndent ? StackedTextRotation : _rotation.Value);
            // Turning stacking off with no angle chosen falls back to 0.
            _rotation.IsVIndentChanged += (s, e) => OnChanged(() => _info.TextRotation = _rotation.IsVIndent ? StackedTextRotation : (_rotation.Value ?? 0));
        }

        private void LoadState()
        {
            if (_info == null)
            {
                return;
            }
            SelectEnum(_horizontal, _info.HorizontalAlignment);
            SelectEnum(_vertical, _info.VerticalAlignment);
            _indent.Value = _info.Indent;
            SetCheck(_wrapText, _info.WrapText);
            SetCheck(_shrinkToFit, _info.ShrinkToFit);
            SetCheck(_mergeCells, _info.IsMergedCell);
            int? rotation = _info.TextRotation;
            // The stacked value switches on stacked mode rather than being shown as an angle; when
            // there is no rotation at all, the hand is hidden.
            if (rotation == StackedTextRotation)
            {
                _rotation.IsVIndent = true;
            }
            else
            {
                _rotation.Value = rotation;
                _rotation.IsHideHand = !rotation.HasValue;
            }
        }

        private void OnChanged(Action apply)
        {
            if (_changing || _info == null)
            {
                return;
            }
            // The flag stays set while apply runs, so events raised by its own write are not
            // applied a second time.
            _changing = true;
            apply();
            _changing = false;
        }

        private static void SetCheck(CheckBox box, bool? value)
        {
            // The box is three-state only for an unknown value, so an unset attribute shows as
            // indeterminate, while a known one toggles between checked and unchecked.
            box.IsThreeState = !value.HasValue;
            box.IsChecked = value;
        }

        private ComboBox CreateCombo(Type enumType, string keyPrefix)
        {
            var combo = new ComboBox();
            foreach (object value in Enum.GetValues(enumType))
            {
                string name = Enum.GetName(enumType, value);
                // Enum.GetValues returns a value once for each name, so names that share a value
                // would add the same entry twice; only the first one found gets an item.
                bool present = false;
                foreach (ComboBoxItem existing in combo.Items)
                {
                    present |= existing.Tag.Equals(value);
                }
                if (!present)
                {
                    // Each item carries the enum value in Tag, and its text falls back to the
                    // member name when the resource has no string for it.
                    combo.Items.Add(new ComboBoxItem { Content = resourceManager.GetString(keyPrefix + name) ?? name, Tag = value });
                }
            }
            return combo;
        }

        private static object SelectedEnum(ComboBox combo)
        {
            var item = combo.SelectedItem as ComboBoxItem;
            // Null when nothing is selected, which writes a null alignment.
            return item != null ? item.Tag : null;
        }

        private static void SelectEnum(ComboBox combo, object value)
        {
            // Clearing the selection first means a null or unmatched value leaves the combo empty
            // instead of keeping an older selection.
            combo.SelectedIndex = -1;
            if (value == null)
            {
                return;
            }
            foreach (ComboBoxItem item in combo.Items)
            {
                if (item.Tag.Equals(value))
                {
                    combo.SelectedItem = item;
                    return;
                }
            }
        }

        public bool ValidateValue()
        {
            // The page has no check of its own and always reports valid.
            return true;
        }
    }
}
