/*
 * Builds the tabbed Format Cells dialog body for a spreadsheet selection. The constructors wrap
 * the range, the starting StyleFormat and an optional cell value in one FormatCellStyleInfo. Six
 * view pages share that object: Number, Alignment, Font, Border, Fill and Protection. The mode
 * flags for conditional formats, DXF styles and header/footer text hide the pages that do not
 * apply. Leaving a tab or confirming first runs the validation of every visible page. On closing,
 * the selected tab index is stored back on the spread.
 */
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Controls;
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows;
using System.Windows.Input;


namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    internal partial class FormatCellsControl
    {
        /// <summary>
        /// Holds the FormatCellStyleInfo built in the constructor; the StyleFormat, IsMergedCell
        /// and ChangedFormat getters cast it to that type, so anything assigned through Value must
        /// be one too.
        /// </summary>
        private object _value;
        private BelnoRex _spread;
        private System.Windows.Controls.TabItem _numberTabItem;
        private System.Windows.Controls.TabItem _alignmentTabItem;
        private System.Windows.Controls.TabItem _fontTabItem;
        private System.Windows.Controls.TabItem _borderTabItem;
        private System.Windows.Controls.TabItem _fillTabItem;
        private System.Windows.Controls.TabItem _protectionTabItem;
        private IRange _range;

        /// <summary>
        /// Mode flags are set before InitViewItems runs, because it reads them to choose view
        /// options and to collapse tabs.
        /// </summary>
        private bool _isCfForm = false;
        private bool _isDxf = false;
        private bool _isHeaderFooterForm = false;

        /// <summary>
        /// Supplies the localized tab headers and the dialog title.
        /// </summary>
        private System.Resources.ResourceManager resourceManager
        {
            get
            {
                return UI.ResourceManagers.FormatCell;
            }
        }
       
        /// <summary>
        /// Style-only entry: no range, opens on the Font tab and passes isDxf as true, so the
        /// Number, Alignment and Protection tabs start collapsed.
        /// </summary>
        internal FormatCellsControl(BelnoRex spread, StyleFormat styleFormat) : this(spread, (IRange)null, styleFormat, FormatCellsTabs.Font, false, null, true, false) { }

        internal FormatCellsControl(BelnoRex spread, IRange range, StyleFormat styleFormat, FormatCellsTabs activeTab, bool isCfForm = false, object cellValue = null, bool isDxf = false, bool isHeaderFooterForm = false)
        {
            _isCfForm = isCfForm;
            _isDxf = isDxf;
            _isHeaderFooterForm = isHeaderFooterForm;
            // InitializeComponent must run before InitViewItems, because that method adds pages to
            // FormatCellsTabControl, which the XAML creates.
            InitializeComponent();
            
            this._range = range;
            _spread = spread;
            // A null spread yields a null workbook; the fourth argument is true when either the
            // conditional-format or the DXF mode is on.
            _value = new FormatCellStyleInfo(spread != null ? (Workbook)spread.Workbook : null, range, styleFormat, _isCfForm || _isDxf , cellValue);
            InitViewItems(activeTab);
        }

        internal FormatCellsControl(BelnoRex spread, IRange range, StyleFormat styleFormat, FormatCellsTabs activeTab) : this(spread, range, styleFormat, activeTab, false, null, false, false) { }

        internal FormatCellsControl(BelnoRex spread, IRange range, StyleFormat styleFormat, int numberFormatDetailIndex, object cellValue)
            : this(spread, range, styleFormat, FormatCellsTabs.Number, false, cellValue, false, false)
        {
            // Runs after the chained constructor has built NumberFormatView, so the list exists
            // when its selection is set here.
            this.NumberFormatView.formatTypeList.SelectedIndex = numberFormatDetailIndex;
        }   

        public System.Windows.Input.ICommand Command { get; set; }

        internal StyleFormat StyleFormat
        {
            get
            {
                return ((FormatCellStyleInfo)_value).GetStyleFormat();
            }
        }


        internal Nullable<bool> IsMergedCell => ((FormatCellStyleInfo)_value).IsMergedCell;

        /// <summary>
        /// The settings the user changed, each on its own; only they are applied to a range.
        /// </summary>
        internal StyleFormat ChangedFormat => ((FormatCellStyleInfo)_value).GetChangedFormat();
        
        internal object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Returns the style assembled from the shared style info; assignments through this
        /// interface are ignored.
        /// </summary>
        object IDialogControl.Value { get { return StyleFormat; } set { } }


        internal NumberFormatView NumberFormatView { get; set; }
        internal AlignmentView AlignmentView { get; set; }
        internal FontView FontView { get; set; }
        internal BorderView BorderView { get; set; }
        internal FillView FillView { get; set; }
        internal ProtectionView ProtectionView { get; set; }
        /// <summary>
        /// Exposes the page inside the selected tab, or null when no tab is selected.
        /// </summary>
        public object SelectedView
        {
            get
            {
                return ((System.Windows.Controls.TabItem)FormatCellsTabControl.SelectedItem)?.Content;
            }
            set
            {
                // Matches by reference against each tab's Content; a value that is not one of the
                // six views leaves no tab selected.
                foreach (System.Windows.Controls.TabItem item in FormatCellsTabControl.Items)
                {
                    if (item != null && item.Content == value)
                    {
                        FormatCellsTabControl.SelectedItem = item;
                        return;
                    }
                }

                FormatCellsTabControl.SelectedItem = null;
            }
        }

        /// <summary>
        /// Reads true only for Visible; a tab set to Hidden would also read false, and the setter
        /// only ever uses Visible or Collapsed.
        /// </summary>
        public bool ShowNumberTab
        {
            get 
            { 
                return _numberTabItem.Visibility == System.Windows.Visibility.Visible;
            }
            set
            {
                if (value)
                {
                    _numberTabItem.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    _numberTabItem.Visibility = System.Windows.Visibility.Collapsed;
                }

            }
        }
        public bool ShowAlignmentTab
        {
            get 
            {
                return _alignmentTabItem.Visibility == System.Windows.Visibility.Visible;
            }
            set
            {
                if (value)
                {
                    _alignmentTabItem.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    _alignmentTabItem.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }
        public bool ShowFontTab
        {
            get 
            { 
                return _fontTabItem.Visibility == System.Windows.Visibility.Visible;
            }
            set
            {
                if (value)
                {
                    _fontTabItem.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    _fontTabItem.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }
        public bool ShowBorderTab
        {
            get 
            {
                return _borderTabItem.Visibility == System.Windows.Visibility.Visible;
            }
            set
            {
                if (value)
                {
                    _borderTabItem.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    _borderTabItem.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }
        public bool ShowFillTab
        {
            get 
            {
                return _fillTabItem.Visibility == System.Windows.Visibility.Visible;
            }
            set
            {
                if (value)
                {
                    _fillTabItem.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    _fillTabItem.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }
        /// <summary>
        /// Setting true after construction shows the tab again even if a mode flag collapsed it.
        /// </summary>
        public bool ShowProecttionTab
        {
            get 
            {
                return _protectionTabItem.Visibility == System.Windows.Visibility.Visible;
            }
            set
            {
                if (value)
                {
                    _protectionTabItem.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    _protectionTabItem.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }


        /// <summary>
        /// Every view receives the same FormatCellStyleInfo instance, and StyleFormat and
        /// ChangedFormat are read back from that instance.
        /// </summary>
        void InitViewItems(FormatCellsTabs activeTab)
        {
            var item = Value as FormatCellStyleInfo;

            #region Font
            _fontTabItem = new System.Windows.Controls.TabItem();
            _fontTabItem.Header = resourceManager.GetString("tabPageFont.Text");
            var fontView = new FontView(_spread, _range, item, _isCfForm, _isDxf, _isHeaderFooterForm);
            _fontTabItem.Content = fontView;
            this.FontView = fontView;
            #endregion

            #region Border
            _borderTabItem = new System.Windows.Controls.TabItem();
            _borderTabItem.Header = resourceManager.GetString("tabPageBorder.Text");
            var borderView = new BorderView(_spread, _range, item, _isCfForm, _isDxf);
            _borderTabItem.Content = borderView;
            this.BorderView = borderView;
            #endregion

            #region Fill
            _fillTabItem = new System.Windows.Controls.TabItem();
            _fillTabItem.Header =resourceManager.GetString("tabPageFill.Text");
            var fillView = new FillView(_spread, _range, item, _isCfForm, _isDxf);
            _fillTabItem.Content = fillView;
            this.FillView = fillView;
            #endregion

            #region NumberFormat
            _numberTabItem = new System.Windows.Controls.TabItem();
            _numberTabItem.Header = resourceManager.GetString("tabPageNumber.Text");
            var numberView = new NumberFormatView(_spread, _range, item, _isCfForm);
            _numberTabItem.Content = numberView;
            this.NumberFormatView = numberView;
            #endregion

            #region Alignment
            _alignmentTabItem = new System.Windows.Controls.TabItem();
            _alignmentTabItem.Header = resourceManager.GetString("tabPageAlignment.Text");
            var alignmentView = new AlignmentView(_spread, _range, item);
            _alignmentTabItem.Content = alignmentView;
            this.AlignmentView = alignmentView;
            #endregion

            #region Protection
            _protectionTabItem = new System.Windows.Controls.TabItem();
            _protectionTabItem.Header = resourceManager.GetString("tabPageProtection.Text");
            var protectionView = new ProtectionView(_spread, _range, item);
            _protectionTabItem.Content = protectionView;
            this.ProtectionView = protectionView;
            #endregion

            #region TabControl
            // The add order fixes tab positions 0 to 5: Number, Alignment, Font, Border, Fill,
            // Protection; ValidateValue checks the tabs in this same order.
            FormatCellsTabControl.Items.Add(_numberTabItem);
            FormatCellsTabControl.Items.Add(_alignmentTabItem);
            FormatCellsTabControl.Items.Add(_fontTabItem);
            FormatCellsTabControl.Items.Add(_borderTabItem);
            FormatCellsTabControl.Items.Add(_fillTabItem);
            FormatCellsTabControl.Items.Add(_protectionTabItem);
            // The enum's numeric value becomes a position in that order, for example 2 selects the
            // Font tab; this happens before the handler is attached below, so the first selection
            // runs no validation.
            FormatCellsTabControl.SelectedIndex = (int)activeTab;
            // The flags add up: with conditional-format mode alone, Number, Font, Border and Fill
            // stay visible; header/footer mode leaves only Font.
            if (this._isCfForm)
            {
                _alignmentTabItem.Visibility = System.Windows.Visibility.Collapsed;
                _protectionTabItem.Visibility = System.Windows.Visibility.Collapsed;
            }

            if(this._isDxf)
            {
                _numberTabItem.Visibility = System.Windows.Visibility.Collapsed;
                _alignmentTabItem.Visibility = System.Windows.Visibility.Collapsed;
                _protectionTabItem.Visibility = System.Windows.Visibility.Collapsed;
            }
            if (this._isHeaderFooterForm)
            {
                _numberTabItem.Visibility = System.Windows.Visibility.Collapsed;
                _alignmentTabItem.Visibility = System.Windows.Visibility.Collapsed;
                _borderTabItem.Visibility = System.Windows.Visibility.Collapsed;
                _fillTabItem.Visibility = System.Windows.Visibility.Collapsed;
                _protectionTabItem.Visibility = System.Windows.Visibility.Collapsed;
            }
            FormatCellsTabControl.SelectionChanged += FormatCellsTabControl_SelectionChanged;
            #endregion

        }

        /// <summary>
        /// The last tab that passed validation; it starts null, so a failed first switch has no tab
        /// to go back to.
        /// </summary>
        System.Windows.Controls.TabItem oldTab;
        private  bool isChangingTab;

        /// <summary>
        /// Lets the user leave a tab only if every visible page validates; otherwise focus goes
        /// back to the previous tab.
        /// </summary>
        private void FormatCellsTabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Focusing a TabItem can select it, which raises this event again; the flag stops that
            // nested call.
            if (isChangingTab) return;
            isChangingTab = true;
            var tab = FormatCellsTabControl.SelectedItem as System.Windows.Controls.TabItem;
            if (tab != oldTab)
            {
                if (tab != null && ValidateValue())
                {
                    // Records the new tab as the accepted one and focuses it in a single step.
                    Keyboard.Focus(oldTab = tab);
                }
                else if (oldTab != null)
                {
                    Keyboard.Focus(oldTab);
                }
                // Marks the routed event handled so it does not bubble further up the visual tree.
                e.Handled = true;
            }
            isChangingTab = false;
        }
        /// <summary>
        /// Checks visible pages in tab order and stops at the first failure, so pages after it are
        /// not asked; hidden pages are skipped, and with every tab hidden the result is true.
        /// </summary>
        public bool ValidateValue()
        {
            bool result = true;
            if (this.ShowNumberTab) { result = result && NumberFormatView.ValidateValue(); }
            if (result && this.ShowAlignmentTab) { result = result && AlignmentView.ValidateValue(); }
            if (result && this.ShowFontTab) { result = result && FontView.ValidateValue(); }
            if (result && this.ShowBorderTab) { result = result && BorderView.ValidateValue(); }
            if (result && this.ShowFillTab) { result = result && FillView.ValidateValue(); }
            if (result && this.ShowProecttionTab) { result = result && ProtectionView.ValidateValue(); }
            return result;
        }

        /// <summary>
        /// Confirms only by validating; it returns true when every visible page passes and applies
        /// nothing itself.
        /// </summary>
        public bool Execute()
        {
            bool result = false;
            if (ValidateValue())
                result = true;
            return result;
        }

        void IDialogControl.AttachToDialogWindow(DesignerDialogBase dialog)
        {
            // A null dialog is ignored; otherwise it gets the localized title and its icon is
            // removed.
            if (dialog != null)
            {
                dialog.Title =  resourceManager.GetString("$this.Text");
                IconHelper.RemoveIcon(dialog);
            }
        }

        void IDialogControl.OnClosing()
        {
            // SelectedIndex is -1 when no tab is selected, for example after SelectedView was
            // given an unknown value; that is stored as tab 0.
            int index = this.FormatCellsTabControl.SelectedIndex;
            _spread.FormatCellsRecentTab = (FormatCellsTabs)((index < 0) ? 0 : index);
        }

        // 适配宽度
        public void OnShown()
        {
            // Two passes are needed: the first finds the widest visible tab, for example 64 among
            // widths 48, 64 and 52, and the second sets every visible tab to that width.
            // ActualWidth is zero until layout has run, so this only works once the dialog is
            // shown.
            double tabItemWidth = 0;
            foreach (System.Windows.Controls.TabItem tag in this.FormatCellsTabControl.Items)
            {
                if (tag.Visibility != Visibility.Visible) continue;
                var w = tag.ActualWidth;
                if (tabItemWidth < w) tabItemWidth = w;
            }
            foreach (System.Windows.Controls.TabItem tag in this.FormatCellsTabControl.Items)
            {
                if (tag.Visibility != Visibility.Visible) continue;
                tag.Width = tabItemWidth;
            }
        }

        /// <summary>
        /// Returns true when every element Equals the first one, and false for a null list; a
        /// single-element list returns true at once.
        /// </summary>
        bool AllIsEqual<T>(IList<T> list)
        {
            if (list != null)
            {
                if (list.Count == 1) return true;
                T oldItem = list[0];
                foreach (T newItem in list)
                {
                    if (!Equals(newItem, oldItem)) return false;
                }
                return true;
            }
            return false;
        }
    }
}
