/*
 * Keeps a list of number-format categories and a format-code box in step, and writes each code the
 * user settles on into the shared FormatCellStyleInfo as they go. Choosing a category other than
 * Custom puts that category's code in the box. Typing in the box reselects the category whose code
 * matches, or none. The _changing flag keeps each handler from reacting to the changes the other
 * makes. ValidateValue checks the final text by building a NumberFormat from it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Dialogs.FormatCell;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// The Number tab of Format Cells: a list of format categories and the format code. Picking a
    /// category puts its code in the box; the code in the box is what is applied.
    /// </summary>
    internal class NumberFormatView : UserControl
    {
        /// <summary>
        /// The category list; callers may select an entry by index after construction.
        /// </summary>
        internal readonly ListBox formatTypeList;
        private readonly TextBox _codeBox;
        private readonly TextBlock _description;
        private readonly FormatCellStyleInfo _info;
        /// <summary>
        /// True while this class itself is changing the list or the box; both handlers return at
        /// once while it is set.
        /// </summary>
        private bool _changing;

        private System.Resources.ResourceManager resourceManager => UI.ResourceManagers.NumberFormatView;

        public NumberFormatView(BelnoRex spread, IRange range, FormatCellStyleInfo info, bool isCf)
        {
            _info = info;

            formatTypeList = new ListBox { Height = 220, MinWidth = 120 };
            foreach (NumberFormatCategory category in NumberFormatCategory.All)
            {
                formatTypeList.Items.Add(new ListBoxItem { Content = resourceManager.GetString("Category." + category.Name) ?? category.Name, Tag = category });
            }
            _codeBox = new TextBox { MinWidth = 220 };
            _description = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 8, 0, 0) };

            var left = new DockPanel { Margin = new Thickness(0, 0, 8, 0) };
            var categoryLabel = new Label { Content = resourceManager.GetString("lblCategory.Text"), Target = formatTypeList };
            DockPanel.SetDock(categoryLabel, Dock.Top);
            left.Children.Add(categoryLabel);
            left.Children.Add(formatTypeList);

            var right = new StackPanel();
            right.Children.Add(new Label { Content = resourceManager.GetString("lblType.Text"), Target = _codeBox });
            right.Children.Add(_codeBox);
            right.Children.Add(_description);

            var root = new DockPanel { Margin = new Thickness(8) };
            DockPanel.SetDock(left, Dock.Left);
            root.Children.Add(left);
            root.Children.Add(right);
            Content = root;

            // The first fill runs with _changing set and before the handlers are attached, so it
            // writes nothing into _info.
            _changing = true;
            string code = info != null ? info.NumberFormatCode : null;
            _codeBox.Text = code ?? string.Empty;
            // IndexOf returns -1 when no category matches the code, which leaves the list
            // unselected.
            formatTypeList.SelectedIndex = IndexOf(NumberFormatCategory.Find(code));
            UpdateDescription();
            _changing = false;

            formatTypeList.SelectionChanged += FormatTypeList_SelectionChanged;
            _codeBox.TextChanged += CodeBox_TextChanged;
        }

        private int IndexOf(NumberFormatCategory category)
        {
            for (int i = 0; i < formatTypeList.Items.Count; i++)
            {
                // Tag is typed as object, so == compares references here. The category must be the
                // same instance that NumberFormatCategory.All supplied.
                if (((ListBoxItem)formatTypeList.Items[i]).Tag == category)
                {
                    return i;
                }
            }
            return -1;
        }

        private NumberFormatCategory SelectedCategory
        {
            get
            {
                var item = formatTypeList.SelectedItem as ListBoxItem;
                // Null when nothing is selected, for example after IndexOf returned -1.
                return item != null ? (NumberFormatCategory)item.Tag : null;
            }
        }

        private void FormatTypeList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_changing)
            {
                return;
            }
            NumberFormatCategory category = SelectedCategory;
            if (category == null)
            {
                return;
            }
            _changing = true;
            // Custom keeps the code being edited; every other category starts from its own code.
            if (!category.IsCustom)
            {
                // Setting Text raises CodeBox_TextChanged, which returns at once because _changing
                // is set.
                _codeBox.Text = category.Code;
                SetCode(category.Code);
            }
            UpdateDescription();
            _changing = false;
        }

        private void CodeBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_changing)
            {
                return;
            }
            _changing = true;
            SetCode(_codeBox.Text);
            // A code that matches a category reselects it; an unmatched code clears the selection,
            // and UpdateDescription then shows no description.
            formatTypeList.SelectedIndex = IndexOf(NumberFormatCategory.Find(_codeBox.Text));
            UpdateDescription();
            _changing = false;
        }

        private void SetCode(string code)
        {
            if (_info != null)
            {
                try
                {
                    // When the setter rejects the code with an ArgumentException, _info keeps the
                    // last code it accepted.
                    _info.NumberFormatCode = code;
                }
                catch (ArgumentException)
                {
                    // A code being typed may not be whole yet; ValidateValue refuses it if it
                    // stays so.
                }
            }
        }

        private void UpdateDescription()
        {
            NumberFormatCategory category = SelectedCategory;
            _description.Text = category != null ? resourceManager.GetString("Description." + category.Name) : string.Empty;
        }

        /// <summary>
        /// A code the spreadsheet cannot read is refused, and the box gets the focus back.
        /// </summary>
        public bool ValidateValue()
        {
            string code = _codeBox.Text;
            // An empty box passes without a check.
            if (string.IsNullOrEmpty(code))
            {
                return true;
            }
            try
            {
                // The NumberFormat object is discarded; only whether building it throws matters,
                // and any exception counts as an invalid code.
                new NumberFormat(code);
                return true;
            }
            catch (Exception)
            {
                MessageBox.Show(resourceManager.GetString("InvalidFormat"), UI.ResourceManagers.Constants.DefaultDialogTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                _codeBox.Focus();
                _codeBox.SelectAll();
                return false;
            }
        }
    }
}
