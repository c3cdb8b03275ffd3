using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet.Controls
{
    /// <summary>
    /// The sheet tabs under the panes: one tab per worksheet (a click activates it, a double click
    /// renames it) and a button that adds a sheet. Tabs start at the workbook's first shown sheet.
    /// </summary>
    internal sealed class TabStrip : DockPanel
    {
        private readonly BelnoRex _spread;
        private readonly StackPanel _tabs = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly ScrollViewer _scroller;
        private readonly Button _newSheetButton;
        private readonly List<ToggleButton> _tabButtons = new List<ToggleButton>();
        private TextBox _editor;
        private int _editingIndex = -1;
        private bool _tabsEnabled = true;

        internal TabStrip(BelnoRex spread)
        {
            _spread = spread;
            LastChildFill = true;
            _newSheetButton = new Button { Content = "+", Width = 20, Focusable = false };
            _newSheetButton.Click += (s, e) => AddSheet();
            SetDock(_newSheetButton, Dock.Right);
            Children.Add(_newSheetButton);
            _scroller = new ScrollViewer
            {
                HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden,
                VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
                Content = _tabs,
                Focusable = false,
            };
            Children.Add(_scroller);
            BuildTabs();
        }

        /// <summary>
        /// Whether the add-sheet button works.
        /// </summary>
        internal bool NewSheetEnabled
        {
            get => _newSheetButton.IsEnabled;
            set => _newSheetButton.IsEnabled = value;
        }

        /// <summary>
        /// Whether a tab name is being edited.
        /// </summary>
        internal bool IsEditing => _editor != null;

        /// <summary>
        /// Lets the tabs be clicked or not, as while a formula reference is picked on one sheet.
        /// </summary>
        internal void SetSheetTabsEnable(bool enabled)
        {
            _tabsEnabled = enabled;
            foreach (ToggleButton tab in _tabButtons)
            {
                tab.IsEnabled = enabled;
            }
        }

        /// <summary>
        /// The tab index of a sheet, or -1.
        /// </summary>
        internal int GetSheetTabIndex(Worksheet worksheet)
        {
            Worksheets sheets = _spread.WorkbookInternal.Worksheets;
            for (int i = 0; i < sheets.Count; i++)
            {
                if (ReferenceEquals(sheets[i], worksheet))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The first tab to show so that the tab at index is shown: the current first tab, or the
        /// tab itself when it lies before it.
        /// </summary>
        internal int CalucateFirstSheet(int index)
        {
            int first = _spread.WorkbookInternal.FirstSheet;
            if (index < 0)
            {
                return first;
            }
            return index < first ? index : first;
        }

        /// <summary>
        /// Builds the tabs again, for instance after sheets were added, removed or renamed.
        /// </summary>
        internal void ClearControl()
        {
            StopTabEditing(true, false);
            BuildTabs();
        }

        /// <summary>
        /// Scrolls the tabs so the active sheet's tab shows.
        /// </summary>
        internal void ShowActiveSheet()
        {
            int index = GetSheetTabIndex(_spread.ActiveSheet);
            if (index >= 0 && index < _tabButtons.Count)
            {
                _tabButtons[index].BringIntoView();
            }
        }

        private void BuildTabs()
        {
            _tabs.Children.Clear();
            _tabButtons.Clear();
            Workbook workbook = _spread.WorkbookInternal;
            if (workbook == null)
            {
                return;
            }
            Worksheets sheets = workbook.Worksheets;
            Worksheet active = workbook.ActiveSheet;
            for (int i = 0; i < sheets.Count; i++)
            {
                Worksheet sheet = sheets[i];
                var tab = new ToggleButton
                {
                    Content = sheet.Name,
                    IsChecked = ReferenceEquals(sheet, active),
                    Padding = new Thickness(8, 0, 8, 0),
                    Focusable = false,
                    IsEnabled = _tabsEnabled,
                    Tag = sheet,
                };
                tab.Click += Tab_Click;
                tab.MouseDoubleClick += Tab_MouseDoubleClick;
                _tabButtons.Add(tab);
                _tabs.Children.Add(tab);
            }
        }

        private void Tab_Click(object sender, RoutedEventArgs e)
        {
            var tab = (ToggleButton)sender;
            var sheet = (Worksheet)tab.Tag;
            if (!ReferenceEquals(sheet, _spread.ActiveSheet))
            {
                if (_spread.IsEditing && _spread.StopCellEditing() == StopEditingResult.Cancel)
                {
                    tab.IsChecked = false;
                    return;
                }
                sheet.Activate();
            }
            foreach (ToggleButton other in _tabButtons)
            {
                other.IsChecked = ReferenceEquals(other, tab);
            }
        }

        private void Tab_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            int index = _tabButtons.IndexOf((ToggleButton)sender);
            if (index >= 0 && _spread.ViewMode != ViewMode.ViewOnly)
            {
                _editingIndex = index;
                _spread.StartSheetTabEditing();
                e.Handled = true;
            }
        }

        private void AddSheet()
        {
            if (_spread.IsEditing && _spread.StopCellEditing() == StopEditingResult.Cancel)
            {
                return;
            }
            Worksheet sheet;
            try
            {
                sheet = (Worksheet)_spread.WorkbookInternal.Worksheets.Add();
            }
            catch (InvalidOperationException e)
            {
                // A locked workbook structure adds no sheet and shows why, as a rename does.
                BuiltInCommands.ShowRefusal(e.Message);
                return;
            }
            sheet.Activate();
            BuildTabs();
            ShowActiveSheet();
            _spread.OnWorkbookChanged();
        }

        /// <summary>
        /// Puts a text box over the active sheet's tab (or the double-clicked one) to rename it.
        /// Returns false when no tab can be edited.
        /// </summary>
        internal bool StartTabEditing()
        {
            if (_editor != null)
            {
                return false;
            }
            int index = _editingIndex >= 0 ? _editingIndex : GetSheetTabIndex(_spread.ActiveSheet);
            if (index < 0 || index >= _tabButtons.Count)
            {
                return false;
            }
            _editingIndex = index;
            ToggleButton tab = _tabButtons[index];
            var sheet = (Worksheet)tab.Tag;
            _editor = new TextBox { Text = sheet.Name, MinWidth = 40 };
            _editor.KeyDown += Editor_KeyDown;
            _editor.LostKeyboardFocus += (s, e) => _spread.StopSheetTabEditing(false, false);
            tab.Content = _editor;
            _editor.Loaded += (s, e) =>
            {
                _editor?.SelectAll();
                _editor?.Focus();
            };
            return true;
        }

        /// <summary>
        /// Ends renaming: the new name is kept unless cancelled or empty. Returns false when no
        /// name was being edited.
        /// </summary>
        internal bool StopTabEditing(bool cancel, bool focusToSpread)
        {
            TextBox editor = _editor;
            if (editor == null)
            {
                return false;
            }
            _editor = null;
            ToggleButton tab = _editingIndex >= 0 && _editingIndex < _tabButtons.Count ? _tabButtons[_editingIndex] : null;
            _editingIndex = -1;
            if (tab != null)
            {
                var sheet = (Worksheet)tab.Tag;
                string name = editor.Text.Trim();
                if (!cancel && name.Length != 0 && name != sheet.Name)
                {
                    try
                    {
                        sheet.Name = name;
                        _spread.OnWorkbookChanged();
                    }
                    catch (ArgumentException)
                    {
                        // A name the workbook refuses (taken or invalid) leaves the old name.
                    }
                    catch (InvalidOperationException e)
                    {
                        // A locked workbook structure keeps the old name and shows why.
                        BuiltInCommands.ShowRefusal(e.Message);
                    }
                }
                tab.Content = sheet.Name;
            }
            if (focusToSpread)
            {
                _spread.Focus();
            }
            return true;
        }

        private void Editor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                _spread.StopSheetTabEditing(false, true);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                _spread.StopSheetTabEditing(true, true);
                e.Handled = true;
            }
        }
    }
}
