using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Design.Models;
using GrapeCity.Wpf.SpreadSheet.Design.Theme;
using GrapeCity.Wpf.SpreadSheet.Design.Views;

namespace GrapeCity.Wpf.SpreadSheet.Design.Controls
{
    /// <summary>
    /// The table style gallery of the Table tab: one entry per table style of the workbook, in the
    /// workbook's order, so SelectedIndex indexes the workbook's TableStyles. Clicking an entry
    /// raises OnItemExecute with PopupAction.Choice0 as sender (apply, keeping the cells' formats);
    /// its context menu raises the other actions. The _isOn* flags hold the options of the table
    /// the gallery was opened for.
    /// </summary>
    internal class TableStylesViewerControl : UserControl
    {
        private const int ItemsPerRow = 7;

        private readonly WrapPanel panel = new WrapPanel { Width = ItemsPerRow * 64 };
        private readonly ScrollViewer scroller;
        private readonly List<string> styleNames = new List<string>();
        private int selectedIndex = -1;

        internal bool _isOnShowHeaders;
        internal bool _isOnShowTotals;
        internal bool _isOnShowTableStyleRowStripes;
        internal bool _isOnShowTableStyleColumnStripes;
        internal bool _isOnShowTableStyleFirstColumn;
        internal bool _isOnShowTableStyleLastColumn;

        public TableStylesViewerControl()
        {
            scroller = new ScrollViewer { Content = panel, MaxHeight = 360, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            Content = scroller;
        }

        public event EventHandler OnItemExecute;

        /// <summary>
        /// -1 while no entry is selected.
        /// </summary>
        public int SelectedIndex => selectedIndex;

        /// <summary>
        /// Rebuilds the entries from the workbook's table styles, keeping the selection by name.
        /// </summary>
        public void SynchorizeTableStyles(IEnumerable tableStyles)
        {
            string selectedName = selectedIndex >= 0 && selectedIndex < styleNames.Count ? styleNames[selectedIndex] : null;
            styleNames.Clear();
            panel.Children.Clear();
            foreach (ITableStyle style in tableStyles)
            {
                int index = styleNames.Count;
                styleNames.Add(style.Name);
                var item = new ToggleButton { Content = new TableStyleItem(style.Name), Width = 60, Height = 44, Margin = new Thickness(2), ToolTip = style.Name };
                item.Click += (s, e) => Execute(index, PopupAction.Choice0);
                item.ContextMenu = HomeRibbonTabItem.CreateNamedStyleContextMenu(OnMenuItemClick, true);
                // A built-in style can't be deleted: its menu's Delete is disabled when the menu opens.
                var deleteMenu = HomeRibbonTabItem.deleteMenu;
                item.ContextMenuOpening += (s, e) => { SetSelectedIndex(index); deleteMenu.IsEnabled = !style.BuiltIn; };
                panel.Children.Add(item);
            }
            SetSelectedIndex(selectedName == null ? -1 : styleNames.IndexOf(selectedName));
        }

        /// <summary>
        /// Shows the entries with the options of the table the gallery is opened for: a table
        /// without headers or stripes gets entries without them.
        /// </summary>
        public void RefreshState()
        {
            foreach (ToggleButton item in panel.Children)
            {
                TableStylePreview.Apply(item, _isOnShowHeaders, _isOnShowTotals, _isOnShowTableStyleFirstColumn, _isOnShowTableStyleLastColumn);
            }
        }

        /// <summary>
        /// Scrolls the selected entry into view.
        /// </summary>
        public void RefreshScroller()
        {
            if (selectedIndex >= 0 && selectedIndex < panel.Children.Count)
            {
                ((FrameworkElement)panel.Children[selectedIndex]).BringIntoView();
            }
            else
            {
                scroller.ScrollToTop();
            }
        }

        /// <summary>
        /// Selects the entry of the style; a style the workbook does not list clears the selection.
        /// </summary>
        public void Select(ITableStyle style)
        {
            SetSelectedIndex(style == null ? -1 : styleNames.IndexOf(style.Name));
            RefreshScroller();
        }

        /// <summary>
        /// Keyboard use of the gallery while its drop-down is open: the arrows move the selection
        /// (up and down by a row), Enter applies the selected style.
        /// </summary>
        public void CheckThemeShortcut(object sender, KeyEventArgs e)
        {
            if (styleNames.Count == 0 || !IsVisible)
            {
                return;
            }
            int index = selectedIndex;
            switch (e.Key)
            {
                case Key.Left:
                    index--;
                    break;
                case Key.Right:
                    index++;
                    break;
                case Key.Up:
                    index -= ItemsPerRow;
                    break;
                case Key.Down:
                    index = index < 0 ? 0 : index + ItemsPerRow;
                    break;
                case Key.Enter:
                    if (selectedIndex >= 0)
                    {
                        Execute(selectedIndex, PopupAction.Choice0);
                        e.Handled = true;
                    }
                    return;
                default:
                    return;
            }
            SetSelectedIndex(Math.Max(0, Math.Min(styleNames.Count - 1, index)));
            RefreshScroller();
            e.Handled = true;
        }

        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null && menuItem.CommandParameter is PopupAction && selectedIndex >= 0)
            {
                Execute(selectedIndex, (PopupAction)menuItem.CommandParameter);
            }
        }

        private void Execute(int index, PopupAction action)
        {
            SetSelectedIndex(index);
            OnItemExecute?.Invoke(action, EventArgs.Empty);
        }

        private void SetSelectedIndex(int index)
        {
            selectedIndex = index;
            for (int i = 0; i < panel.Children.Count; i++)
            {
                ((ToggleButton)panel.Children[i]).IsChecked = i == index;
            }
        }
    }
}
