/*
 * A WPF list box that shows each item as a row of sub items, one for each column, under a row of
 * sortable headers, with grid lines between rows and columns. Columns are either the ones given in
 * Columns or, when there are none, ones made from the public properties of the first item. Sorting
 * never reorders Items: ListSorter keeps a map from source index to display index, and
 * ListRowsPanel arranges the containers by that map. GetColumnWidth works out every column width
 * on demand, and the headers, row layout and vertical grid lines all share it. Headers, widths and
 * grid lines take effect only after OnApplyTemplate has found the template parts; before that,
 * every method that needs them returns early or returns null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using GrapeCity.Windows.InputMan.Internal;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// A list box of several columns: each row shows an item's values as sub items, one a column,
    /// under a row of headers that sort the list; grid lines part rows and columns.
    /// </summary>
    [TemplatePart(Name = "PART_ScrollViewer", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "PART_HeaderPanel", Type = typeof(StackPanel))]
    [TemplatePart(Name = "PART_GridLines", Type = typeof(Decorator))]
    public class GcListBox : ListBox
    {
        #region 依存プロパティ

        /// <summary>
        /// Defaults to true. A change runs OnAutoGenerateColumnsChanged, which either makes the
        /// generated columns again or drops them.
        /// </summary>
        public static readonly DependencyProperty AutoGenerateColumnsProperty = DependencyProperty.Register(
            "AutoGenerateColumns", typeof(bool), typeof(GcListBox), new FrameworkPropertyMetadata(true, OnAutoGenerateColumnsChanged));

        /// <summary>
        /// Registered without a change callback, so nothing in this class reacts when it changes.
        /// </summary>
        public static readonly DependencyProperty HeaderVisibilityProperty = DependencyProperty.Register(
            "HeaderVisibility", typeof(Visibility), typeof(GcListBox), new FrameworkPropertyMetadata(Visibility.Visible));

        /// <summary>
        /// The four grid-line properties are added owners of the presenter's own properties.
        /// Because each keeps the same identity, OnApplyTemplate can bind every presenter property
        /// to this control's value of that same property.
        /// </summary>
        public static readonly DependencyProperty HorizontalGridLineBrushProperty = ListBoxGridLinePresenter.HorizontalGridLineBrushProperty.AddOwner(typeof(GcListBox));

        public static readonly DependencyProperty VerticalGridLineBrushProperty = ListBoxGridLinePresenter.VerticalGridLineBrushProperty.AddOwner(typeof(GcListBox));

        public static readonly DependencyProperty HorizontalGridLineStyleProperty = ListBoxGridLinePresenter.HorizontalGridLineStyleProperty.AddOwner(typeof(GcListBox));

        public static readonly DependencyProperty VerticalGridLineStyleProperty = ListBoxGridLinePresenter.VerticalGridLineStyleProperty.AddOwner(typeof(GcListBox));

        #endregion 依存プロパティ

        #region フィールド

        /// <summary>
        /// The scroll viewer of the template; nothing is laid out against the headers and grid
        /// lines until it exists.
        /// </summary>
        internal ScrollViewer _scrollViewer;

        /// <summary>
        /// The columns the caller gives. Once this has any entry, ShownColumns ignores the
        /// generated list completely.
        /// </summary>
        readonly ObservableCollection<ListColumn> _columns = new ObservableCollection<ListColumn>();
        /// <summary>
        /// Filled only by GenerateColumns, which sets this list box as the Owner of each column; it
        /// is emptied again when generation is switched off.
        /// </summary>
        readonly List<ListColumn> _generatedColumns = new List<ListColumn>();
        /// <summary>
        /// Created once in the constructor and handed this list box. Its SortChanged event drives
        /// the header marks and the re-layout of the rows.
        /// </summary>
        readonly ListSorter _sorter;
        /// <summary>
        /// Both fields stay null until OnApplyTemplate finds the matching template parts, and every
        /// method that uses them checks for null first.
        /// </summary>
        StackPanel _headerPanel;
        ListBoxGridLinePresenter _gridLines;

        #endregion フィールド

        static GcListBox()
        {
            // Points the default style key at this type, so the theme style for this class
            // applies; that style's template must supply the named parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GcListBox), new FrameworkPropertyMetadata(typeof(GcListBox)));
        }

        /// <summary>
        /// Chains to the internal constructor with no owner combo box.
        /// </summary>
        public GcListBox()
            : this(null)
        {
        }

        /// <summary>
        /// A list box; in a combo box's drop-down, the combo box is its owner.
        /// </summary>
        internal GcListBox(GcComboBox ownerComboBox)
        {
            // The sorter and the column-change handler are wired before anything can add columns
            // or items, so the first change is already tracked.
            _sorter = new ListSorter(this);
            _sorter.SortChanged += OnSortChanged;
            _columns.CollectionChanged += OnColumnsChanged;
            // Rows appear in sorted order only through ListRowsPanel. If a style puts another
            // panel in its place, ItemsHost finds nothing, and the sort order, content widths and
            // horizontal grid lines all lose their rows.
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(ListRowsPanel)));
        }

        #region プロパティ

        /// <summary>
        /// The columns; when none are given and <see cref="AutoGenerateColumns"/> is set, a text
        /// column is made for each public property of the items.
        /// </summary>
        public ObservableCollection<ListColumn> Columns
        {
            get { return _columns; }
        }

        public bool AutoGenerateColumns
        {
            get { return (bool)GetValue(AutoGenerateColumnsProperty); }
            set { SetValue(AutoGenerateColumnsProperty, value); }
        }

        public Visibility HeaderVisibility
        {
            get { return (Visibility)GetValue(HeaderVisibilityProperty); }
            set { SetValue(HeaderVisibilityProperty, value); }
        }

        public Brush HorizontalGridLineBrush
        {
            get { return (Brush)GetValue(HorizontalGridLineBrushProperty); }
            set { SetValue(HorizontalGridLineBrushProperty, value); }
        }

        public Brush VerticalGridLineBrush
        {
            get { return (Brush)GetValue(VerticalGridLineBrushProperty); }
            set { SetValue(VerticalGridLineBrushProperty, value); }
        }

        public LineStyle HorizontalGridLineStyle
        {
            get { return (LineStyle)GetValue(HorizontalGridLineStyleProperty); }
            set { SetValue(HorizontalGridLineStyleProperty, value); }
        }

        public LineStyle VerticalGridLineStyle
        {
            get { return (LineStyle)GetValue(VerticalGridLineStyleProperty); }
            set { SetValue(VerticalGridLineStyleProperty, value); }
        }

        /// <summary>
        /// The columns shown: the given ones, or the generated ones when none are given.
        /// </summary>
        internal IList<ListColumn> ShownColumns
        {
            // With two given columns, this returns those two even when AutoGenerateColumns is true
            // and generated columns exist.
            get { return _columns.Count > 0 ? (IList<ListColumn>)_columns : _generatedColumns; }
        }

        internal ListSorter Sorter
        {
            get { return _sorter; }
        }

        /// <summary>
        /// The presenter that shows the rows inside the scroll viewer.
        /// </summary>
        internal ScrollContentPresenter ScrollContentPresenter
        {
            get
            {
                // No template has been applied yet, so there is no presenter. Callers read null as
                // "nothing is laid out yet".
                if (_scrollViewer == null || _scrollViewer.Template == null)
                {
                    return null;
                }
                // Looks the presenter up by the standard part name inside the scroll viewer's own
                // template, not inside this list box's template.
                return _scrollViewer.Template.FindName("PART_ScrollContentPresenter", _scrollViewer) as ScrollContentPresenter;
            }
        }

        #endregion プロパティ

        #region イベント

        /// <summary>
        /// Raised for each column made from an item property; a handler may replace the column or
        /// cancel it.
        /// </summary>
        public event EventHandler<AutoGeneratingListColumnEventArgs> AutoGeneratingColumn;

        protected virtual void OnAutoGeneratingColumn(AutoGeneratingListColumnEventArgs e)
        {
            // The delegate is copied into a local first, so a handler removed between the null
            // check and the call cannot cause a null invocation.
            EventHandler<AutoGeneratingListColumnEventArgs> handler = AutoGeneratingColumn;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion イベント

        #region メソッド

        /// <summary>
        /// Lets an edit element derived from the list box register the editor type it stands for.
        /// </summary>
        internal virtual void RegisterEditElement()
        {
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Runs after base initialization, so a derived edit element registers itself once its
            // markup properties have been set.
            RegisterEditElement();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template can be applied more than once. Unhooking the old scroll viewer stops it
            // from still moving the headers and refreshing the grid lines.
            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollChanged -= OnScrollChanged;
            }
            _scrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollChanged += OnScrollChanged;
            }
            _headerPanel = GetTemplateChild("PART_HeaderPanel") as StackPanel;
            // A new grid line presenter is made each time the template is applied, and only when
            // the template has a host for it.
            Decorator gridLineHost = GetTemplateChild("PART_GridLines") as Decorator;
            if (gridLineHost != null)
            {
                _gridLines = new ListBoxGridLinePresenter(this);
                // Not hit-test visible, so clicks on the grid lines fall through to the rows
                // beneath them.
                _gridLines.IsHitTestVisible = false;
                foreach (DependencyProperty property in new[] { HorizontalGridLineBrushProperty, VerticalGridLineBrushProperty, HorizontalGridLineStyleProperty, VerticalGridLineStyleProperty })
                {
                    // Each of the four properties is bound with this control as the source, so
                    // later changes here reach the presenter without any extra code.
                    _gridLines.SetBinding(property, new System.Windows.Data.Binding { Source = this, Path = new PropertyPath(property) });
                }
                gridLineHost.Child = _gridLines;
            }
            // Calls made earlier returned at once because there was no header panel; the headers
            // are built now that it exists.
            RebuildHeaders();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // Columns are generated only when none are given, auto generation is on, and either
            // none have been generated yet or the list was reset. Adding a second item to a list
            // that already has generated columns keeps them. A Reset makes them again from the new
            // first item, which yields no columns when the list is now empty.
            if (_columns.Count == 0 && AutoGenerateColumns && (_generatedColumns.Count == 0 || e.Action == NotifyCollectionChangedAction.Reset))
            {
                GenerateColumns();
            }
            // The sort maps are made for the old items; the list is sorted again by the same
            // column.
            if (_sorter.SortColumn != null)
            {
                _sorter.SetSort(_sorter.SortColumn, _sorter.SortDirection);
            }
            // Rows were added or removed, so the positions of the horizontal lines change.
            RefreshGridLines();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every item, even one that is already a ListBoxItem, gets a new plain ListBoxItem as
            // its container.
            return new ListBoxItem();
        }

        /// <summary>
        /// A row shows one sub item a column; with no columns at all it shows the item as a plain
        /// list box does.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ListBoxItem container = element as ListBoxItem;
            IList<ListColumn> columns = ShownColumns;
            // When there are no columns, for example for a list of strings, the container keeps
            // the content the base class gave it and behaves like a plain list box row.
            if (container == null || columns.Count == 0)
            {
                return;
            }
            ListRowPresenter row = new ListRowPresenter(this);
            foreach (ListColumn column in columns)
            {
                SubItem subItem = new SubItem();
                // Each sub item is bound to one column and this item, in the order of
                // ShownColumns, which is also the order the headers and vertical lines follow.
                subItem.Prepare(column, item);
                row.Children.Add(subItem);
            }
            // The container stretches its content so the row presenter can use the full width of
            // the row.
            container.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            container.Content = row;
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            ListBoxItem container = element as ListBoxItem;
            // Only content of the kind set in PrepareContainerForItemOverride is removed; any
            // other content is left for the base class.
            if (container != null && container.Content is ListRowPresenter)
            {
                container.Content = null;
            }
            base.ClearContainerForItemOverride(element, item);
        }

        /// <summary>
        /// Makes a text column for each public property of the first item; a handler of
        /// <see cref="AutoGeneratingColumn"/> may replace or cancel each.
        /// </summary>
        void GenerateColumns()
        {
            // The old generated columns are released before the list is cleared, so their Owner no
            // longer points at this list box.
            DetachColumns(_generatedColumns);
            _generatedColumns.Clear();
            object first = null;
            // Only the first item is read; enumerating and breaking also works when Items cannot
            // be indexed cheaply.
            foreach (object item in Items)
            {
                first = item;
                break;
            }
            // Strings and primitive values are not broken into properties, so a list of them gets
            // no generated columns and its rows show the plain item.
            if (first != null && !(first is string) && !first.GetType().IsPrimitive)
            {
                foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(first))
                {
                    // Properties marked as not browsable get no column.
                    if (!property.IsBrowsable)
                    {
                        continue;
                    }
                    // Properties of type bool or bool? get a check box column; every other type
                    // gets a text column bound by the property name.
                    ListColumn column = property.PropertyType == typeof(bool) || property.PropertyType == typeof(bool?)
                        ? (ListColumn)new ListCheckBoxColumn()
                        : new ListTextColumn();
                    column.MemberPath = property.Name;
                    column.Header = property.DisplayName;
                    AutoGeneratingListColumnEventArgs args = new AutoGeneratingListColumnEventArgs(property.Name, property.PropertyType, column);
                    OnAutoGeneratingColumn(args);
                    // A handler can cancel a column or set it to null, and either one drops it. A
                    // replacement column is adopted like a made one.
                    if (!args.Cancel && args.Column != null)
                    {
                        args.Column.Owner = this;
                        _generatedColumns.Add(args.Column);
                    }
                }
            }
            // Runs even when no column was made, so rows built for the old columns lose their sub
            // items.
            RebuildRows();
        }

        void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                // Removed columns are released, but only those still owned by this list box.
                DetachColumns(e.OldItems);
            }
            if (e.NewItems != null)
            {
                foreach (ListColumn column in e.NewItems)
                {
                    // A column that already belongs to another list box is refused with an
                    // exception, because a column serves one owner at a time.
                    if (column.Owner != null && column.Owner != this)
                    {
                        throw new InvalidOperationException(SR.GetString("ArgumentException.ValueShouldBe", typeof(ListColumn)));
                    }
                    column.Owner = this;
                }
            }
            // A Reset event carries no item lists, so every column still in the collection is
            // claimed again.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (ListColumn column in _columns)
                {
                    column.Owner = this;
                }
            }
            // A sort by a column that is no longer shown is dropped instead of being kept on a
            // column nobody can see.
            if (_sorter.SortColumn != null && !ShownColumns.Contains(_sorter.SortColumn))
            {
                _sorter.ClearSort();
            }
            RebuildRows();
        }

        void DetachColumns(IEnumerable columns)
        {
            foreach (ListColumn column in columns)
            {
                // A column that has moved to another owner keeps that owner.
                if (column.Owner == this)
                {
                    column.Owner = null;
                }
            }
        }

        static void OnAutoGenerateColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GcListBox listBox = (GcListBox)d;
            // Making columns while some are given fills only the generated list; ShownColumns
            // still shows the given ones.
            if ((bool)e.NewValue)
            {
                listBox.GenerateColumns();
            }
            else
            {
                listBox.DetachColumns(listBox._generatedColumns);
                listBox._generatedColumns.Clear();
                listBox.RebuildRows();
            }
        }

        /// <summary>
        /// Makes the rows and headers again, after the columns changed.
        /// </summary>
        void RebuildRows()
        {
            RebuildHeaders();
            // Refresh makes new containers, so PrepareContainerForItemOverride builds each row
            // again for the new columns. An empty list has nothing to refresh.
            if (ItemsSource != null || Items.Count > 0)
            {
                Items.Refresh();
            }
            RefreshGridLines();
        }

        void RebuildHeaders()
        {
            if (_headerPanel == null)
            {
                return;
            }
            // Headers are made again from scratch, one for each shown column in the same order as
            // the sub items, and then given their widths.
            _headerPanel.Children.Clear();
            foreach (ListColumn column in ShownColumns)
            {
                ListHeader header = new ListHeader();
                header.Prepare(column);
                _headerPanel.Children.Add(header);
            }
            UpdateHeaderWidths();
        }

        /// <summary>
        /// A column property changed: its headers and sub items follow; a new width lays the rows
        /// out again.
        /// </summary>
        internal void OnColumnPropertyChanged(ListColumn column, string propertyName)
        {
            // Only the headers that belong to the changed column are updated.
            if (_headerPanel != null)
            {
                foreach (UIElement child in _headerPanel.Children)
                {
                    ListHeader header = child as ListHeader;
                    if (header != null && header.Column == column)
                    {
                        header.Update();
                    }
                }
            }
            ListRowsPanel panel = ItemsHost;
            if (panel != null)
            {
                foreach (UIElement child in panel.Children)
                {
                    ListBoxItem container = child as ListBoxItem;
                    ListRowPresenter row = container == null ? null : container.Content as ListRowPresenter;
                    if (row == null)
                    {
                        continue;
                    }
                    foreach (UIElement cell in row.Children)
                    {
                        SubItem subItem = cell as SubItem;
                        if (subItem != null && subItem.Column == column)
                        {
                            subItem.OnColumnPropertyChanged(propertyName);
                        }
                    }
                    // "Width" must match the property name the column raises. A row's measure
                    // depends on absolute widths, so that row is measured again.
                    if (propertyName == "Width")
                    {
                        row.InvalidateMeasure();
                    }
                }
            }
            // Header widths and vertical line positions both come from GetColumnWidth, so they are
            // worked out again after the rows.
            if (propertyName == "Width")
            {
                UpdateHeaderWidths();
                RefreshGridLines();
            }
        }

        /// <summary>
        /// Sorts the list by a column: ascending first, then each click turns the direction.
        /// </summary>
        internal void SortByColumn(ListColumn column)
        {
            // Clicking column A gives ascending, a second click descending, a third ascending
            // again. Clicking column B after that starts B at ascending.
            ListSortDirection direction = ListSortDirection.Ascending;
            if (_sorter.SortColumn == column && _sorter.SortDirection == ListSortDirection.Ascending)
            {
                direction = ListSortDirection.Descending;
            }
            _sorter.SetSort(column, direction);
        }

        void OnSortChanged(object sender, ListSorter.SortChangedEventArgs e)
        {
            // A failed sort leaves both the column marks and the layout as they were.
            if (!e.Succeeded)
            {
                return;
            }
            // The old column loses its sort mark before the new column gets the current direction,
            // so when the same column is sorted again it ends up marked correctly.
            if (e.PreviousColumn != null)
            {
                e.PreviousColumn.SortDirection = null;
            }
            if (_sorter.SortColumn != null)
            {
                _sorter.SortColumn.SortDirection = _sorter.SortDirection;
            }
            ListRowsPanel panel = ItemsHost;
            if (panel != null)
            {
                // Measuring the panel again leads to a new arrange, which places the rows by the
                // sorter's new map.
                panel.InvalidateMeasure();
            }
            RefreshGridLines();
        }

        void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (_headerPanel != null)
            {
                // The header panel moves opposite to the horizontal scroll, so the headers follow
                // their columns: an offset of 40 shifts it 40 pixels to the left.
                _headerPanel.RenderTransform = new TranslateTransform(-e.HorizontalOffset, 0);
            }
            RefreshGridLines();
        }

        void RefreshGridLines()
        {
            if (_gridLines != null)
            {
                _gridLines.Refresh();
            }
        }

        ListRowsPanel ItemsHost
        {
            get
            {
                ScrollContentPresenter presenter = ScrollContentPresenter;
                return presenter == null ? null : FindRowsPanel(presenter);
            }
        }

        static ListRowsPanel FindRowsPanel(DependencyObject parent)
        {
            // A depth-first search of the visual tree that returns the first ListRowsPanel it
            // finds below the presenter.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                ListRowsPanel panel = child as ListRowsPanel ?? FindRowsPanel(child);
                if (panel != null)
                {
                    return panel;
                }
            }
            return null;
        }

        /// <summary>
        /// The width a column takes: a pixel width as given; Auto and the size-to kinds the widest
        /// of the header and shown sub items the kind asks for; a star width a share of what the
        /// other columns leave of the shown width.
        /// </summary>
        internal double GetColumnWidth(ListColumn column)
        {
            // An absolute width is returned as it is. Every other kind is worked out again on each
            // call from the current layout.
            ListBoxLength width = column.Width;
            if (width.IsAbsolute)
            {
                return width.Value;
            }
            if (width.IsStar)
            {
                // Non-star columns are summed with their own computed widths; for Auto columns
                // this measures their content.
                double fixedWidth = 0;
                double stars = 0;
                foreach (ListColumn other in ShownColumns)
                {
                    if (other.Width.IsStar)
                    {
                        stars += other.Width.Value;
                    }
                    else
                    {
                        fixedWidth += GetColumnWidth(other);
                    }
                }
                // Uses the scroll viewer's viewport when there is one, otherwise the list box's
                // own width.
                double available = _scrollViewer != null ? _scrollViewer.ViewportWidth : ActualWidth;
                if (double.IsNaN(available) || available <= fixedWidth || stars <= 0)
                {
                    // When there is no room left, no usable star total, or no layout yet, the
                    // column falls back to the natural width of its header and sub items.
                    return MeasureContentWidth(column, true, true);
                }
                // With a viewport of 300, one 100-pixel column and columns of 1* and 2*: 200
                // pixels remain, stars add up to 3, so 1* gets about 66.7 and 2* about 133.3.
                return (available - fixedWidth) * width.Value / stars;
            }
            // Size to sub items leaves out the header, size to header leaves out the sub items,
            // and Auto measures both.
            return MeasureContentWidth(column, !width.IsSizeToSubItems, !width.IsSizeToHeader);
        }

        double MeasureContentWidth(ListColumn column, bool header, bool subItems)
        {
            double result = 0;
            if (header && _headerPanel != null)
            {
                foreach (UIElement child in _headerPanel.Children)
                {
                    ListHeader listHeader = child as ListHeader;
                    if (listHeader != null && listHeader.Column == column)
                    {
                        // Measured with unlimited space, so the result is the header's natural
                        // width rather than the width it currently has.
                        listHeader.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        result = Math.Max(result, listHeader.DesiredSize.Width);
                    }
                }
            }
            ListRowsPanel panel = ItemsHost;
            if (subItems && panel != null)
            {
                foreach (UIElement child in panel.Children)
                {
                    ListBoxItem container = child as ListBoxItem;
                    ListRowPresenter row = container == null ? null : container.Content as ListRowPresenter;
                    if (row != null)
                    {
                        // The widest row wins; this takes in every container the panel holds.
                        result = Math.Max(result, row.GetNaturalWidth(column));
                    }
                }
            }
            return result;
        }

        void UpdateHeaderWidths()
        {
            if (_headerPanel == null)
            {
                return;
            }
            foreach (UIElement child in _headerPanel.Children)
            {
                ListHeader header = child as ListHeader;
                if (header != null)
                {
                    // All header widths are cleared first, so content-sized columns measure their
                    // headers at natural size and not at the last width set.
                    header.ClearValue(WidthProperty);
                }
            }
            foreach (UIElement child in _headerPanel.Children)
            {
                ListHeader header = child as ListHeader;
                if (header != null)
                {
                    // Set in a second pass, after every header has been freed of its old width.
                    header.Width = GetColumnWidth(header.Column);
                }
            }
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Size size = base.ArrangeOverride(arrangeBounds);
            // Star widths depend on the viewport, which is only known after arrange, so headers
            // and grid lines follow each layout pass.
            UpdateHeaderWidths();
            RefreshGridLines();
            return size;
        }

        /// <summary>
        /// Where the horizontal grid lines lie, relative to the scroll content: the top edge
        /// first, then the bottom of each shown row in display order.
        /// </summary>
        internal double[] CalculateGridLineBaseLineH()
        {
            ScrollContentPresenter presenter = ScrollContentPresenter;
            ListRowsPanel panel = ItemsHost;
            if (presenter == null || panel == null)
            {
                return null;
            }
            // The top edge is always the first line. Each row bottom is then converted into
            // presenter coordinates, and bottoms at or above the top are left out.
            List<double> lines = new List<double> { 0 };
            foreach (Rect bounds in panel.GetRowBounds())
            {
                Point bottom = panel.TranslatePoint(new Point(0, bounds.Bottom), presenter);
                // With rows 20 high scrolled 30 down, the bottoms land at -10, 10, 30 and so on;
                // -10 is dropped.
                if (bottom.Y > 0)
                {
                    lines.Add(bottom.Y);
                }
            }
            return lines.ToArray();
        }

        /// <summary>
        /// Where the vertical grid lines lie, relative to the scroll content: the left edge
        /// first, then the right edge of each column.
        /// </summary>
        internal double[] CalculateGridLineBaseLineV()
        {
            IList<ListColumn> columns = ShownColumns;
            if (_scrollViewer == null || columns.Count == 0)
            {
                return null;
            }
            // Lines start at minus the horizontal offset. With an offset of 25 and widths of 100
            // and 50, the result is 0, 75 and 125.
            double offset = -_scrollViewer.HorizontalOffset;
            List<double> lines = new List<double> { 0 };
            foreach (ListColumn column in columns)
            {
                offset += GetColumnWidth(column);
                lines.Add(offset);
            }
            return lines.ToArray();
        }

        #endregion メソッド

        /// <summary>
        /// Stacks the rows in display order: the containers stand in source order, and the
        /// sorter's map says where each is shown.
        /// </summary>
        internal sealed class ListRowsPanel : Panel
        {
            GcListBox Owner
            {
                get { return ItemsControl.GetItemsOwner(this) as GcListBox; }
            }

            int DisplayIndexOf(int sourceIndex)
            {
                GcListBox owner = Owner;
                if (owner == null || owner.Sorter.InverseOrder == null || sourceIndex >= owner.Sorter.InverseOrder.Count)
                {
                    // Without a map, or for an index beyond it, a row is shown at its source
                    // position.
                    return sourceIndex;
                }
                return owner.Sorter.ToDisplayIndex(sourceIndex);
            }

            UIElement[] ChildrenInDisplayOrder()
            {
                UIElement[] ordered = new UIElement[InternalChildren.Count];
                List<UIElement> extra = new List<UIElement>();
                // Each container goes to its display slot. An index out of range, or a slot
                // already taken, sends the container to a spare list instead.
                for (int i = 0; i < InternalChildren.Count; i++)
                {
                    int index = DisplayIndexOf(i);
                    if (index >= 0 && index < ordered.Length && ordered[index] == null)
                    {
                        ordered[index] = InternalChildren[i];
                    }
                    else
                    {
                        extra.Add(InternalChildren[i]);
                    }
                }
                // Spares fill the empty slots in order. With three rows mapped to 2, 0 and 2, the
                // third row collides and fills slot 1.
                int next = 0;
                for (int i = 0; i < ordered.Length; i++)
                {
                    if (ordered[i] == null && next < extra.Count)
                    {
                        ordered[i] = extra[next++];
                    }
                }
                return ordered;
            }

            protected override Size MeasureOverride(Size availableSize)
            {
                // Rows are measured with unlimited space: the panel is as wide as the widest row
                // and as tall as all rows together.
                Size childSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
                double width = 0;
                double height = 0;
                foreach (UIElement child in InternalChildren)
                {
                    child.Measure(childSize);
                    width = Math.Max(width, child.DesiredSize.Width);
                    height += child.DesiredSize.Height;
                }
                return new Size(width, height);
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                double top = 0;
                foreach (UIElement child in ChildrenInDisplayOrder())
                {
                    if (child == null)
                    {
                        continue;
                    }
                    double height = child.DesiredSize.Height;
                    // Each row is at least as wide as the panel, so a short row still stretches
                    // across it.
                    child.Arrange(new Rect(0, top, Math.Max(finalSize.Width, child.DesiredSize.Width), height));
                    top += height;
                }
                return finalSize;
            }

            internal IEnumerable<Rect> GetRowBounds()
            {
                double top = 0;
                foreach (UIElement child in ChildrenInDisplayOrder())
                {
                    if (child == null)
                    {
                        continue;
                    }
                    // Uses the size from the last layout, so the bounds match what is on screen,
                    // and each row spans the panel's width.
                    double height = child.RenderSize.Height;
                    yield return new Rect(0, top, RenderSize.Width, height);
                    top += height;
                }
            }
        }

        /// <summary>
        /// One row: its sub items side by side, each as wide as its column.
        /// </summary>
        internal sealed class ListRowPresenter : Panel
        {
            readonly GcListBox _owner;

            public ListRowPresenter(GcListBox owner)
            {
                _owner = owner;
            }

            internal double GetNaturalWidth(ListColumn column)
            {
                foreach (UIElement child in InternalChildren)
                {
                    SubItem subItem = child as SubItem;
                    if (subItem != null && subItem.Column == column)
                    {
                        // Measured with unlimited space, so the result is the sub item's natural
                        // width.
                        subItem.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        return subItem.DesiredSize.Width;
                    }
                }
                return 0;
            }

            protected override Size MeasureOverride(Size availableSize)
            {
                double width = 0;
                double height = 0;
                foreach (UIElement child in InternalChildren)
                {
                    SubItem subItem = child as SubItem;
                    // A sub item in an absolute-width column is measured within that width; any
                    // other sub item gets unlimited width and adds its desired width.
                    double columnWidth = subItem != null && subItem.Column != null && subItem.Column.Width.IsAbsolute
                        ? subItem.Column.Width.Value
                        : double.PositiveInfinity;
                    child.Measure(new Size(columnWidth, availableSize.Height));
                    width += double.IsInfinity(columnWidth) ? child.DesiredSize.Width : columnWidth;
                    height = Math.Max(height, child.DesiredSize.Height);
                }
                return new Size(width, height);
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                double left = 0;
                foreach (UIElement child in InternalChildren)
                {
                    SubItem subItem = child as SubItem;
                    // Arranging by GetColumnWidth gives each sub item the same width as its
                    // header, so the columns line up with the headers and vertical lines.
                    double width = subItem != null && subItem.Column != null ? _owner.GetColumnWidth(subItem.Column) : child.DesiredSize.Width;
                    child.Arrange(new Rect(left, 0, width, finalSize.Height));
                    left += width;
                }
                // The row reports at least the width it was given, even when its columns together
                // are narrower.
                return new Size(Math.Max(left, finalSize.Width), finalSize.Height);
            }
        }
    }
}
