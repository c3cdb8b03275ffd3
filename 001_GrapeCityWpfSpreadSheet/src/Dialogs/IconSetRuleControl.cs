using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Controls;
using GrapeCity.Wpf.SpreadSheet.UI;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The icon-set rule editor: an icon style, one row per icon (highest first) with the value
    /// the icon starts at, and Show Icon Only. Each row's threshold is the upper bound of the row
    /// below it, which its description shows. OK adds the rule to the ranges.
    /// </summary>
    internal class IconSetRuleControl : UserControl, IDialogControl
    {
        private readonly BelnoRex _spread;
        private readonly Reference[] _ranges;
        private readonly ComboBox _iconSets = new ComboBox { MinWidth = 200 };
        private readonly CheckBox _showIconOnly;
        private readonly StackPanel _rows = new StackPanel { Margin = new Thickness(0, 8, 0, 0) };
        private readonly List<IconValueControl> _controls = new List<IconValueControl>();

        internal IconSetRuleControl(BelnoRex spread, Reference[] ranges)
        {
            _spread = spread;
            _ranges = ranges;
            foreach (IconSetType type in Enum.GetValues(typeof(IconSetType)))
            {
                if (ComboCfIconGallery.IconCount(type) > 0)
                {
                    _iconSets.Items.Add(new ComboBoxItem { Content = ResourceManagers.ConditionalFormatting.GetString("IconSet_" + type) ?? type.ToString(), Tag = type });
                }
            }
            _iconSets.SelectedIndex = 0;
            _showIconOnly = new CheckBox { Content = ResourceManagers.ConditionalFormatting.GetString("IconSet_ShowIconOnly"), Margin = new Thickness(12, 0, 0, 0), VerticalAlignment = System.Windows.VerticalAlignment.Center };

            var top = new StackPanel { Orientation = Orientation.Horizontal };
            top.Children.Add(new TextBlock { Text = ResourceManagers.ConditionalFormatting.GetString("IconSet_IconStyle"), Margin = new Thickness(0, 0, 6, 0), VerticalAlignment = System.Windows.VerticalAlignment.Center });
            top.Children.Add(_iconSets);
            top.Children.Add(_showIconOnly);
            var root = new StackPanel { MinWidth = 520 };
            root.Children.Add(top);
            root.Children.Add(_rows);
            Content = root;
            BuildRows();
            _iconSets.SelectionChanged += (s, e) => BuildRows();
        }

        private IconSetType SelectedIconSet
        {
            get { return (IconSetType)((ComboBoxItem)_iconSets.SelectedItem).Tag; }
        }

        /// <summary>
        /// One row per icon of the chosen set, the highest icon first; each row tells the row
        /// below it where its values end.
        /// </summary>
        private void BuildRows()
        {
            _rows.Children.Clear();
            _controls.Clear();
            IconSetType type = SelectedIconSet;
            int count = ComboCfIconGallery.IconCount(type);
            for (int index = 0; index < count; index++)
            {
                var item = new IconSetConditionalFormattingItem(type, new CfIcon(type, index));
                _controls.Add(new IconValueControl(_spread, item, count, _ranges, index == count - 1));
            }
            for (int index = count - 1; index >= 0; index--)
            {
                _rows.Children.Add(_controls[index]);
            }
            for (int index = 1; index < count; index++)
            {
                IconValueControl upper = _controls[index];
                IconValueControl lower = _controls[index - 1];
                upper.PropertyChanged += (s, e) => PassBound(upper, lower);
                PassBound(upper, lower);
            }
        }

        /// <summary>
        /// The lower row's values end where the upper row's start: below it when the upper row
        /// takes values equal to its threshold, up to and including it otherwise.
        /// </summary>
        private static void PassBound(IconValueControl upper, IconValueControl lower)
        {
            lower.IsPreviousFormulaConditon = upper.IsFormulaCondition;
            lower.SetMaxValue(upper.MinValue, upper.MinValueType, !upper.IsGreaterThanOrEqualToMin);
        }

        /// <summary>
        /// Shows an icon-set rule being edited: its icon set, Show Icon Only, and each row's icon
        /// and the value it starts at.
        /// </summary>
        internal void Load(IIconSetCondition condition)
        {
            foreach (ComboBoxItem item in _iconSets.Items)
            {
                if (Equals(item.Tag, condition.IconSet))
                {
                    _iconSets.SelectedItem = item;
                }
            }
            _showIconOnly.IsChecked = condition.ShowIconOnly;
            for (int index = 0; index < _controls.Count && index < condition.IconCriteria.Length; index++)
            {
                IconCriterion criterion = condition.IconCriteria[index];
                _controls[index].ChangeComboMinCfIcon(criterion.Icon);
                if (index > 0)
                {
                    _controls[index].IconValueType = criterion.Type;
                    _controls[index].IsGreaterThanOrEqualToMin = criterion.Operator != FormatConditionOperator.GreaterThan;
                    _controls[index].MinValue = criterion.Value;
                }
            }
        }

        public ICommand Command { get; set; }

        public object Value { get; set; }

        /// <summary>
        /// Every threshold must be a valid value or formula for the first cell of the ranges.
        /// </summary>
        public bool ValidateValue()
        {
            Reference first = _ranges != null && _ranges.Length > 0 ? _ranges[0] : new Reference(0, 0, 0, 0);
            for (int index = _controls.Count - 1; index > 0; index--)
            {
                if (!_controls[index].IsValid(first.Row, first.Column, true))
                {
                    return false;
                }
            }
            return true;
        }

        public bool Execute()
        {
            var items = new IconItem[_controls.Count];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = _controls[i].Item;
            }
            var rule = new IconSetThresholdRuleData(SelectedIconSet, items, _showIconOnly.IsChecked == true);
            Value = rule;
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
