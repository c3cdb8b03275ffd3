/*
 * Builds a grid editor for a two- or three-point colour scale and turns it into a
 * conditional-format rule on the given ranges. Each point has a type combo, a value box and a
 * colour gallery, held in parallel arrays indexed by point. Picking a type runs OnTypeChanged,
 * which enables the value box and fills in a default value. Load can overwrite those defaults from
 * an existing scale, and ValidateValue checks every value a point needs against the active sheet.
 * Execute packs the arrays into a ColorScaleThresholdRuleData, stores it in Value and, when ranges
 * were given, applies it to the workbook and redraws.
 */
using System;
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
    /// The 2- and 3-colour scale rule editor: for the minimum, (midpoint) and maximum a kind of
    /// value, the value where the kind takes one, and a colour. OK adds the rule to the ranges.
    /// </summary>
    internal class ColorScaleRuleControl : UserControl, IDialogControl
    {
        /// <summary>
        /// Every type a point may offer, in display order; the constructor drops Lowest from all
        /// but the first point and Highest from all but the last.
        /// </summary>
        private static readonly CfValueType[] PointTypes = { CfValueType.Lowest, CfValueType.Number, CfValueType.Percent, CfValueType.Percentile, CfValueType.Highest };

        private readonly BelnoRex _spread;
        /// <summary>
        /// May be null; then Execute only builds the rule into Value.
        /// </summary>
        private readonly Reference[] _ranges;
        /// <summary>
        /// Parallel arrays with one entry per point, from the minimum to the maximum.
        /// </summary>
        private readonly ComboBox[] _types;
        private readonly TextBox[] _values;
        private readonly ComboColorGallery[] _colors;

        internal ColorScaleRuleControl(BelnoRex spread, Reference[] ranges, int pointCount)
        {
            _spread = spread;
            _ranges = ranges;
            var rm = ResourceManagers.ConditionalFormatting;
            string[] names = pointCount == 3 ? new[] { "ColorScale_Minimum", "ColorScale_Midpoint", "ColorScale_Maximum" } : new[] { "ColorScale_Minimum", "ColorScale_Maximum" };
            // Default types run from Lowest to Highest, with a Percentile midpoint when there are
            // three points.
            CfValueType[] types = pointCount == 3 ? new[] { CfValueType.Lowest, CfValueType.Percentile, CfValueType.Highest } : new[] { CfValueType.Lowest, CfValueType.Highest };
            GcColor[] colors = pointCount == 3
                ? new[] { GcColor.FromArgb(248, 105, 107), GcColor.FromArgb(255, 235, 132), GcColor.FromArgb(99, 190, 123) }
                : new[] { GcColor.FromArgb(248, 105, 107), GcColor.FromArgb(99, 190, 123) };
            _types = new ComboBox[pointCount];
            _values = new TextBox[pointCount];
            _colors = new ComboColorGallery[pointCount];

            // Column 0 holds the row captions and column i + 1 holds point i; row 0 holds the
            // point names, and rows 1 to 3 hold the type, value and colour.
            var grid = new Grid { Margin = new Thickness(0, 8, 0, 0) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            for (int i = 0; i < pointCount; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
            }
            for (int row = 0; row < 4; row++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            AddCell(grid, new TextBlock { Text = rm.GetString("ColorScale_Type"), VerticalAlignment = System.Windows.VerticalAlignment.Center }, 1, 0);
            AddCell(grid, new TextBlock { Text = rm.GetString("ColorScale_Value"), VerticalAlignment = System.Windows.VerticalAlignment.Center }, 2, 0);
            AddCell(grid, new TextBlock { Text = rm.GetString("ColorScale_Color"), VerticalAlignment = System.Windows.VerticalAlignment.Center }, 3, 0);
            for (int i = 0; i < pointCount; i++)
            {
                // Copied so that each handler keeps its own point index; a lambda capturing i
                // directly would see the loop's final value.
                int point = i;
                _types[i] = new ComboBox { Margin = new Thickness(2) };
                foreach (CfValueType type in PointTypes)
                {
                    // Lowest starts a scale and Highest ends it.
                    if ((type == CfValueType.Lowest && i != 0) || (type == CfValueType.Highest && i != pointCount - 1))
                    {
                        continue;
                    }
                    // With three points, the first offers Lowest, Number, Percent and Percentile,
                    // the middle one only Number, Percent and Percentile, and the last Number,
                    // Percent, Percentile and Highest.
                    _types[i].Items.Add(new ComboBoxItem { Content = rm.GetString("ColorScale_Type_" + type) ?? type.ToString(), Tag = type });
                }
                _values[i] = new TextBox { Margin = new Thickness(2) };
                _colors[i] = new ComboColorGallery { Margin = new Thickness(2) };
                _colors[i].AttachSpread(spread, false);
                _colors[i].SelectedColor = colors[i];
                // Subscribed before the default type is selected, so that selection fills the
                // value box; a three-point midpoint starts as Percentile with 50.
                _types[i].SelectionChanged += (s, e) => OnTypeChanged(point);
                SelectType(_types[i], types[i]);
                AddCell(grid, new TextBlock { Text = rm.GetString(names[i]), FontWeight = FontWeights.Bold, Margin = new Thickness(2) }, 0, i + 1);
                AddCell(grid, _types[i], 1, i + 1);
                AddCell(grid, _values[i], 2, i + 1);
                AddCell(grid, _colors[i], 3, i + 1);
            }
            Content = grid;
        }

        private static void AddCell(Grid grid, UIElement element, int row, int column)
        {
            Grid.SetRow(element, row);
            Grid.SetColumn(element, column);
            grid.Children.Add(element);
        }

        private static void SelectType(ComboBox combo, CfValueType type)
        {
            foreach (ComboBoxItem item in combo.Items)
            {
                if (item.Tag.Equals(type))
                {
                    combo.SelectedItem = item;
                    return;
                }
            }
            // A type the combo does not offer falls back to its first entry; asking a middle point
            // for Lowest gives Number.
            combo.SelectedIndex = 0;
        }

        private CfValueType TypeOf(int point)
        {
            // Relies on the combo having a selection, which SelectType always gives it.
            return (CfValueType)((ComboBoxItem)_types[point].SelectedItem).Tag;
        }

        /// <summary>
        /// The lowest and highest values take no value; a percent or percentile starts at its
        /// place in the scale.
        /// </summary>
        private void OnTypeChanged(int point)
        {
            CfValueType type = TypeOf(point);
            bool takesValue = type != CfValueType.Lowest && type != CfValueType.Highest;
            _values[point].IsEnabled = takesValue;
            // Lowest and Highest clear and disable the box; Number keeps whatever was typed.
            if (!takesValue)
            {
                _values[point].Text = string.Empty;
            }
            else if (type != CfValueType.Number)
            {
                // Percent and Percentile get a default by position: 0 for the first point, 100 for
                // the last and 50 in between, so a two-point scale gets 0 and 100.
                _values[point].Text = point == 0 ? "0" : point == _types.Length - 1 ? "100" : "50";
            }
        }

        /// <summary>
        /// Shows a scale being edited, when it has as many points as this one.
        /// </summary>
        internal void Load(IColorScale scale)
        {
            // A scale with a different number of points is ignored, and the defaults stay.
            if (scale.ColorScaleCriteria.Length != _types.Length)
            {
                return;
            }
            for (int i = 0; i < _types.Length; i++)
            {
                ColorScaleCriterion point = scale.ColorScaleCriteria[i];
                // The type is selected first so that the stored value below replaces its default
                // text; a null stored value keeps the default.
                SelectType(_types[i], point.Type);
                if (point.Value != null)
                {
                    _values[i].Text = point.Value;
                }
                _colors[i].SelectedColor = point.FormatColor.Color;
            }
        }

        public ICommand Command { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// Every value a point takes must be given: a number or formula, a percent or percentile
        /// from 0 to 100.
        /// </summary>
        public bool ValidateValue()
        {
            // Formulas are checked relative to the first range's Row and Column, or a zero
            // Reference when no ranges were given.
            Reference first = _ranges != null && _ranges.Length > 0 ? _ranges[0] : new Reference(0, 0, 0, 0);
            for (int i = 0; i < _types.Length; i++)
            {
                CfValueType type = TypeOf(i);
                if (type == CfValueType.Lowest || type == CfValueType.Highest)
                {
                    continue;
                }
                string message = null;
                if (string.IsNullOrEmpty(_values[i].Text))
                {
                    message = ResourceManagers.ConditionalFormatting.GetString("IconValueControl.Empty.Value");
                }
                else
                {
                    try
                    {
                        // Number values are checked under the Number kind and percent or
                        // percentile values under the ColorScale kind; any exception counts as a
                        // failure, and its message is shown.
                        SpreadsheetHelper.CheckValidFormula(_spread.ActiveSheet, _values[i].Text, first.Row, first.Column, type == CfValueType.Number ? CfValueType.Number : CfValueType.ColorScale, FormatConditionType.ColorScale, true);
                    }
                    catch (Exception ex)
                    {
                        message = ex.Message;
                    }
                }
                if (message != null)
                {
                    // Stops at the first bad point and moves focus to its box.
                    MessageBox.Show(message, BaseRuleFormatControl.DESIGNER_CAPTION, MessageBoxButton.OK, MessageBoxImage.Error);
                    _values[i].Focus();
                    return false;
                }
            }
            return true;
        }

        public bool Execute()
        {
            // Builds the rule from the controls as they stand; it does not run ValidateValue
            // itself.
            var types = new CfValueType[_types.Length];
            var values = new string[_types.Length];
            var colors = new GcColor[_types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                types[i] = TypeOf(i);
                values[i] = _values[i].Text;
                colors[i] = _colors[i].GetGCSelectedColor();
            }
            var rule = new ColorScaleThresholdRuleData(types, values, colors);
            // Stored before the rule is applied, so a caller can read it even when no ranges were
            // given.
            Value = rule;
            if (_ranges != null)
            {
                var workbook = (Workbook)_spread.Workbook;
                // The rule's command runs against the workbook's active sheet for all ranges at
                // once; the spread is then laid out again and told that the workbook changed.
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
