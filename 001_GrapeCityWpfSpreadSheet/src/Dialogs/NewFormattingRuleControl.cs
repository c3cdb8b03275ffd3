/*
 * Shows a list of rule types and, for the chosen type, a row of choices plus a rule editor made
 * for that exact choice. Rebuild swaps that editor whenever any choice changes. When an existing
 * condition is being edited, the constructor first selects its operator, top/bottom, percent and
 * above/below settings. Only then does the first Rebuild run, so the first editor is made from
 * those settings. Rebuild also loads the edited condition into each new editor whose kind fits it.
 * Validation, Execute and the dialog's Value are all handed to the editor in _ruleHost, which must
 * implement IDialogControl.
 */
using System;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.UI;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The New Formatting Rule dialog: a rule type (all cells formatted on their values by a 2- or
    /// 3-colour scale, a data bar or an icon set; cell values compared, top or bottom values,
    /// values above or below average, duplicate or unique values, a formula), its choices, and
    /// below them the rule's own control, made anew whenever a choice changes. OK adds the rule
    /// through that control.
    /// </summary>
    internal class NewFormattingRuleControl : UserControl, IDialogControl
    {
        /// <summary>
        /// The rule types offered, by their number in the designer's rule categories.
        /// </summary>
        internal static readonly int[] Categories = { 0, 1, 2, 3, 4, 5 };

        private readonly BelnoRex _spread;
        private readonly Reference[] _ranges;
        private readonly ListBox _types = new ListBox { Height = 110 };
        private readonly ComboBox _formatStyle = new ComboBox { MinWidth = 160 };
        private readonly ComboBox _operator = new ComboBox { MinWidth = 200 };
        private readonly ComboBox _topBottom = new ComboBox { MinWidth = 100 };
        private readonly CheckBox _percent;
        private readonly ComboBox _aboveBelow = new ComboBox { MinWidth = 100 };
        private readonly StackPanel _options = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 8, 0, 8) };
        private readonly ContentControl _ruleHost = new ContentControl();
        /// <summary>
        /// The condition being edited, or null for a new rule. Rebuild loads it into every editor
        /// it makes whose kind fits, so switching choices away and back reloads it.
        /// </summary>
        private readonly IFormatCondition _editing;

        private static ResourceManager Resources
        {
            get { return ResourceManagers.ConditionalFormatting; }
        }

        /// <summary>
        /// Starts on rule category <paramref name="category"/> when it is offered, else on the
        /// first; in category 0, on format style <paramref name="subCategory"/> (2-colour scale,
        /// 3-colour scale, data bar, icon sets). A rule being edited (<paramref name="editing"/>)
        /// shows its settings.
        /// </summary>
        internal NewFormattingRuleControl(BelnoRex spread, Reference[] ranges, int category, int subCategory, IFormatCondition editing = null)
        {
            _spread = spread;
            _ranges = ranges;
            _editing = editing;
            foreach (int offered in Categories)
            {
                _types.Items.Add(new ListBoxItem { Content = Resources.GetString("NewRule_Category" + offered), Tag = offered });
            }
            foreach (FormatConditionOperator value in Enum.GetValues(typeof(FormatConditionOperator)))
            {
                // Labels come from resources keyed "HighlightRule_" plus the enum name, falling
                // back to that name when no resource exists. Tag holds the enum value that TagOf
                // reads back.
                _operator.Items.Add(new ComboBoxItem { Content = Resources.GetString("HighlightRule_" + value) ?? value.ToString(), Tag = value });
            }
            _operator.SelectedIndex = 0;
            for (int style = 0; style < 4; style++)
            {
                _formatStyle.Items.Add(new ComboBoxItem { Content = Resources.GetString("NewRule_Style" + style), Tag = style });
            }
            // A subCategory outside 0–3 falls back to the 2-colour scale; for example, -1 or 4
            // selects index 0.
            _formatStyle.SelectedIndex = subCategory >= 0 && subCategory < 4 ? subCategory : 0;
            _topBottom.Items.Add(new ComboBoxItem { Content = Resources.GetString("NewRule_Top"), Tag = TopBottom.Top });
            _topBottom.Items.Add(new ComboBoxItem { Content = Resources.GetString("NewRule_Bottom"), Tag = TopBottom.Bottom });
            _topBottom.SelectedIndex = 0;
            _percent = new CheckBox { Content = Resources.GetString("NewRule_Percent"), Margin = new Thickness(6, 0, 0, 0), VerticalAlignment = System.Windows.VerticalAlignment.Center };
            // Tag true means above average; Rebuild passes the tag unchanged as the last argument
            // of HighlightRuleFormatControl.
            _aboveBelow.Items.Add(new ComboBoxItem { Content = Resources.GetString("NewRule_Above"), Tag = true });
            _aboveBelow.Items.Add(new ComboBoxItem { Content = Resources.GetString("NewRule_Below"), Tag = false });
            _aboveBelow.SelectedIndex = 0;

            var root = new StackPanel { MinWidth = 460 };
            root.Children.Add(new TextBlock { Text = Resources.GetString("NewRule_SelectType"), Margin = new Thickness(0, 0, 0, 4) });
            root.Children.Add(_types);
            root.Children.Add(_options);
            root.Children.Add(_ruleHost);
            Content = root;

            // The edited settings are applied before any handler is attached, so selecting them
            // triggers no rebuilds.
            if (editing != null)
            {
                SelectTag(_operator, editing.Operator);
                if (editing.Type == FormatConditionType.TopBottom)
                {
                    // The casts follow from Type: TopBottom conditions are used as ITop10, and
                    // Averages conditions as IAboveAverage.
                    SelectTag(_topBottom, ((ITop10)editing).TopBottom);
                    _percent.IsChecked = ((ITop10)editing).Percent;
                }
                if (editing.Type == FormatConditionType.Averages)
                {
                    // SelectTag compares with object Equals, so this bool matches the item whose
                    // boxed Tag holds the same value.
                    SelectTag(_aboveBelow, ((IAboveAverage)editing).AboveBelow == AboveBelow.AboveAverage);
                }
            }
            int index = Array.IndexOf(Categories, category);
            _types.SelectedIndex = index >= 0 ? index : 0;
            // Called directly because the handlers are attached only afterwards, so the initial
            // selections raised no events.
            Rebuild();
            _types.SelectionChanged += (s, e) => Rebuild();
            _formatStyle.SelectionChanged += (s, e) => Rebuild();
            _operator.SelectionChanged += (s, e) => Rebuild();
            _topBottom.SelectionChanged += (s, e) => Rebuild();
            _percent.Click += (s, e) => Rebuild();
            _aboveBelow.SelectionChanged += (s, e) => Rebuild();
        }

        /// <summary>
        /// Selects each item whose Tag equals the given value, so with duplicate tags the last one
        /// wins. When nothing matches, the current selection is kept.
        /// </summary>
        private static void SelectTag(Selector selector, object tag)
        {
            foreach (FrameworkElement item in selector.Items)
            {
                if (Equals(item.Tag, tag))
                {
                    selector.SelectedItem = item;
                }
            }
        }

        /// <summary>
        /// Needs a selected item, since a null SelectedItem cannot be read here; the constructor
        /// gives every selector a selection.
        /// </summary>
        private static object TagOf(Selector selector)
        {
            return ((FrameworkElement)selector.SelectedItem).Tag;
        }

        /// <summary>
        /// Shows the choices of the chosen rule type and makes its rule control.
        /// </summary>
        private void Rebuild()
        {
            // The same combo boxes and check box are added again on each rebuild, so their
            // selections survive a change of rule type.
            _options.Children.Clear();
            UserControl rule;
            switch ((int)TagOf(_types))
            {
                case 0:
                    _options.Children.Add(new TextBlock { Text = Resources.GetString("NewRule_FormatStyle"), Margin = new Thickness(0, 0, 6, 0), VerticalAlignment = System.Windows.VerticalAlignment.Center });
                    _options.Children.Add(_formatStyle);
                    // Each format style tag maps to its own editor: 0 makes a 2-colour scale, 1 a
                    // 3-colour scale, 2 a data bar, and anything else an icon set.
                    switch ((int)TagOf(_formatStyle))
                    {
                        case 0:
                            rule = new ColorScaleRuleControl(_spread, _ranges, 2);
                            break;
                        case 1:
                            rule = new ColorScaleRuleControl(_spread, _ranges, 3);
                            break;
                        case 2:
                            rule = new DataBarRuleControl(_spread, _ranges);
                            break;
                        default:
                            rule = new IconSetRuleControl(_spread, _ranges);
                            break;
                    }
                    break;
                case 1:
                    _options.Children.Add(_operator);
                    // For cell-value rules only the operator counts; the percent, top/bottom and
                    // above arguments get fixed values.
                    rule = new HighlightRuleFormatControl(_spread, _ranges, FormatConditionType.CellValue, (FormatConditionOperator)TagOf(_operator), false, TopBottom.Top, true);
                    break;
                case 2:
                    _options.Children.Add(_topBottom);
                    _options.Children.Add(_percent);
                    // IsChecked is nullable, so only an explicit true counts as percent.
                    rule = new HighlightRuleFormatControl(_spread, _ranges, FormatConditionType.TopBottom, default(FormatConditionOperator), _percent.IsChecked == true, (TopBottom)TagOf(_topBottom), true);
                    break;
                case 3:
                    _options.Children.Add(_aboveBelow);
                    rule = new HighlightRuleFormatControl(_spread, _ranges, FormatConditionType.Averages, default(FormatConditionOperator), false, TopBottom.Top, (bool)TagOf(_aboveBelow));
                    break;
                case 4:
                    rule = new DuplicateValuesFormatControl(_spread, _ranges);
                    break;
                // Any other tag, including 5, makes a formula rule.
                default:
                    rule = new FormulaRuleFormatControl(_spread, _ranges);
                    break;
            }
            // Replaces the previous editor, discarding anything typed into it.
            _ruleHost.Content = rule;
            // Each branch needs both the edited condition's Type and the editor's class to match.
            // The last branch hands any remaining edited condition to an editor derived from
            // BaseRuleFormatControl. An editor that matches no branch starts empty.
            if (_editing != null && _editing.Type == FormatConditionType.ColorScale && rule is ColorScaleRuleControl)
            {
                ((ColorScaleRuleControl)rule).Load((IColorScale)_editing);
            }
            else if (_editing != null && _editing.Type == FormatConditionType.DataBar && rule is DataBarRuleControl)
            {
                ((DataBarRuleControl)rule).Load((IDatabar)_editing);
            }
            else if (_editing != null && _editing.Type == FormatConditionType.IconSet && rule is IconSetRuleControl)
            {
                ((IconSetRuleControl)rule).Load((IIconSetCondition)_editing);
            }
            else if (_editing != null && rule is BaseRuleFormatControl)
            {
                ((BaseRuleFormatControl)rule).Load(_editing);
            }
        }

        private IDialogControl Rule
        {
            // The cast is unchecked, so a hosted control without IDialogControl would throw here.
            get { return (IDialogControl)_ruleHost.Content; }
        }

        public ICommand Command { get; set; }

        public object Value { get; set; }

        public bool ValidateValue()
        {
            return Rule.ValidateValue();
        }

        public bool Execute()
        {
            // Value is taken only after the editor's Execute succeeds; on failure it keeps its
            // earlier contents.
            if (!Rule.Execute())
            {
                return false;
            }
            Value = Rule.Value;
            return true;
        }

        void IDialogControl.AttachToDialogWindow(DesignerDialogBase dialog)
        {
            dialog.Title = Resources.GetString("NewRule_Title");
        }

        void IDialogControl.OnClosing()
        {
        }

        public void OnShown()
        {
        }
    }
}
