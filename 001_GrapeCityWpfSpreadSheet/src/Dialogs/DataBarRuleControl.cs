/*
 * Builds a data bar conditional format from a fill type and a colour picked in two combo boxes.
 * The editor starts on a gradient fill and a preset colour, and Load overwrites both from an
 * existing bar. On OK, Execute wraps the two choices in a DataBarColorRuleData and returns it as
 * Value. When the control was given ranges, it also creates the rule on the active sheet, runs it
 * against the workbook, redraws and marks the workbook changed; with null ranges only the rule
 * data is returned.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Controls;
using GrapeCity.Wpf.SpreadSheet.UI;
using GcColor = GrapeCity.Spreadsheet.Color;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The data bar rule editor: the bar's fill (gradient or solid) and colour; the bars run from
    /// the lowest to the highest value. OK adds the rule to the ranges.
    /// </summary>
    internal class DataBarRuleControl : UserControl, IDialogControl
    {
        private readonly BelnoRex _spread;
        private readonly Reference[] _ranges;
        /// <summary>
        /// Each item carries its DataBarFillType in Tag, so Execute reads the fill type from the
        /// item rather than from its position.
        /// </summary>
        private readonly ComboBox _fill = new ComboBox { MinWidth = 140, Margin = new Thickness(0, 0, 12, 0) };
        private readonly ComboColorGallery _color = new ComboColorGallery { MinWidth = 140 };

        /// <summary>
        /// ranges may be null, in which case Execute only builds the rule data and applies nothing.
        /// </summary>
        internal DataBarRuleControl(BelnoRex spread, Reference[] ranges)
        {
            _spread = spread;
            _ranges = ranges;
            var rm = ResourceManagers.ConditionalFormatting;
            _fill.Items.Add(new ComboBoxItem { Content = rm.GetString("DataBar_Gradient"), Tag = DataBarFillType.Gradient });
            _fill.Items.Add(new ComboBoxItem { Content = rm.GetString("DataBar_Solid"), Tag = DataBarFillType.Solid });
            _fill.SelectedIndex = 0;
            _color.AttachSpread(spread, false);
            _color.SelectedColor = GcColor.FromArgb(99, 142, 198);

            var root = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 8, 0, 0) };
            root.Children.Add(new TextBlock { Text = rm.GetString("DataBar_Fill"), Margin = new Thickness(0, 0, 6, 0), VerticalAlignment = System.Windows.VerticalAlignment.Center });
            root.Children.Add(_fill);
            root.Children.Add(new TextBlock { Text = rm.GetString("ColorScale_Color"), Margin = new Thickness(0, 0, 6, 0), VerticalAlignment = System.Windows.VerticalAlignment.Center });
            root.Children.Add(_color);
            Content = root;
        }

        /// <summary>
        /// Shows a data bar being edited.
        /// </summary>
        internal void Load(IDatabar bar)
        {
            // Any fill type other than Gradient is shown as Solid, the second item.
            _fill.SelectedIndex = bar.BarFillType == DataBarFillType.Gradient ? 0 : 1;
            _color.SelectedColor = bar.BarColor.Color;
        }

        public ICommand Command { get; set; }

        public object Value { get; set; }

        public bool ValidateValue()
        {
            return true;
        }

        public bool Execute()
        {
            // The fill combo always has a selection, set in the constructor and by Load, so the
            // cast of SelectedItem and its Tag holds.
            var rule = new DataBarColorRuleData(_color.GetGCSelectedColor(), (DataBarFillType)((ComboBoxItem)_fill.SelectedItem).Tag);
            Value = rule;
            // The rule is applied only when ranges were given; Value is set either way.
            if (_ranges != null)
            {
                var workbook = (Workbook)_spread.Workbook;
                rule.Create((Worksheet)workbook.ActiveSheet, _ranges).Execute(workbook);
                _spread.InvalidateLayout();
                _spread.OnWorkbookChanged();
            }
            return true;
        }

        void IDialogControl.AttachToDialogWindow(DesignerDialogBase dialog)
        {
        }

        void IDialogControl.OnClosing()
        {
        }

        public void OnShown()
        {
        }
    }
}
