using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
    ///<summary>
    /// Represent a collection of ColumnDefinition objects.
    ///</summary>
    [ContentProperty("Items")]
    public partial class ColumnDefinitionCollection : FrameworkContentElement, INotifyCollectionChanged, IList<ColumnDefinition>
    {
        #region Public events

        /// <summary>
        /// Occurs whenever a property value of a column definition item in the collection has changed.
        /// </summary>
        public event DependencyPropertyChangedEventHandler ColumnPropertyChanged;

        /// <summary>
        /// Occurs whenever a ColumnDefinitionCollection own property has changed.
        /// </summary>
        public new event DependencyPropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Internal events

        internal event ColumnEventHandler ColumnStateChanged;
        internal event ColumnEventHandler ColumnLayoutChanged;
        internal event ColumnEventHandler ColumnWidthChanged;

        #endregion

        #region Private fields

        private bool _IgnoreCollectionChanged;
        private bool _IsLayoutUpdating;
        private bool _ColumnLayoutChangePending;
        private bool _ColumnStateChangePending;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ColumnDefinitionCollection class.
        /// </summary>
        public ColumnDefinitionCollection()
        {
            Items = new ObservableCollection<ColumnDefinition>();
            Items.CollectionChanged += new NotifyCollectionChangedEventHandler(Items_CollectionChanged);

            MaximumSortPriorityLevel = 4;
        }

        #endregion




        #region Public properties




        /// <summary>
        /// Gets or sets the maximum number of columns that can be sorted at a time.
        /// </summary>
        public int MaximumSortPriorityLevel
        {
            get { return _MaximumSortPriorityLevel; }
            set { _MaximumSortPriorityLevel = value; }
        }
        private int _MaximumSortPriorityLevel;


        /// <summary>
        /// Gets an enumerator for the selected column definitions.
        /// </summary>
        public IEnumerable<ColumnDefinition> SelectedColumns
        {
            get { return this.Where(c => c.IsSelected); }
        }


        /// <summary>
        /// Gets if there are any selected column definitions.
        /// </summary>
        public bool HasSelectedColumns
        {
            get { return this.SelectedColumns.HasItems(); }
        }


        internal SortDescriptionCollection SortDescriptions
        {
            get
            {
                if (_SortDescriptions == null)
                {
                    _SortDescriptions = new SortDescriptionCollection();
                    ((INotifyCollectionChanged)_SortDescriptions).CollectionChanged += SortDescriptions_CollectionChanged;
                }

                return _SortDescriptions;
            }
        }
        private SortDescriptionCollection _SortDescriptions;
        


        internal ColumnDefinition ActiveColumn
        {
            get { return _ActiveColumn; }
            set { _ActiveColumn = value; }
        }
        private ColumnDefinition _ActiveColumn;

        internal double LayoutWidth
        {
            get { return _LayoutWidth; }
            set { _LayoutWidth = value; }
        }
        private double _LayoutWidth;

        internal double LayoutOffset
        {
            get { return _LayoutOffset; }
            set { _LayoutOffset = value; }
        }
        private double _LayoutOffset;


        internal SelectionMode SelectionPolicy
        {
            get { return _SelectionPolicy; }
            set { _SelectionPolicy = value; }
        }
        private SelectionMode _SelectionPolicy;


        internal double LayoutExtent
        {
            get { return _LayoutExtent; }
            set { _LayoutExtent = value; }
        }
        private double _LayoutExtent;

        #endregion








        #region Public methods



        /// <summary>
        /// Moves a column definition to a new position in the collection.
        /// </summary>
        /// <param name="oldIndex">The old index of the column definition to move.</param>
        /// <param name="newIndex">The new index of the column definition to move.</param>
        public void Move(int oldIndex, int newIndex)
        {
            // Equal indices are a no-op, so no Move notification is raised. Negative indices are
            // not checked here; the underlying collection throws for them instead.
            if (oldIndex == newIndex)
                return;

            if (oldIndex >= Items.Count)
                throw new IndexOutOfRangeException("oldIndex");
            if (newIndex >= Items.Count)
                throw new IndexOutOfRangeException("newIndex");

            ColumnDefinition item = Items[oldIndex];
            // RemoveAt and Insert would otherwise raise Remove and Add. The Remove would unhook
            // the column's handler, detach it from its parent and drop it as a logical child. The
            // Add would then re-run the inherited-property bindings. Suppressing both and raising
            // one Move keeps the column attached and gives listeners a single event.
            _IgnoreCollectionChanged = true;
            Items.RemoveAt(oldIndex);
            Items.Insert(newIndex, item);
            _IgnoreCollectionChanged = false;

            // Move passes no OldItems or NewItems, so no hooking or unhooking happens below. Only
            // the public CollectionChanged event is raised.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex));
        }


        /// <summary>
        /// Recomputes ActualWidth of star-sized columns so they share the space left after auto and
        /// absolute columns. Returns true only when at least one counted star column had a positive
        /// star value; otherwise nothing is changed.
        /// </summary>
        internal bool ResolveStarWidths(double viewportWidthChange, double startingExtent, double unitChange, bool isResize)
        {
            // -1 means no redistribution. On a resize the whole viewport is shared. Otherwise the
            // target extent moves by unitChange but is clamped so it never crosses the viewport
            // width. For example, startingExtent 400, viewport 500 and unitChange +150 give
            // min(500, 550) = 500.
            double trimViewport = -1;
            if (isResize)
                trimViewport = viewportWidthChange;
            else if (unitChange > 0 && startingExtent <= viewportWidthChange)
                trimViewport = Math.Min(viewportWidthChange, startingExtent + unitChange);
            else if (unitChange < 0 && startingExtent >= viewportWidthChange)
                trimViewport = Math.Max(viewportWidthChange, startingExtent + unitChange);
            bool trimmed = false;

            if (trimViewport >= 0)
            {
                double busyWidths = 0;
                double oldSize = 0;

                foreach (ColumnDefinition column in Items)
                {
                    // On a resize every non-collapsed column takes part. Otherwise only
                    // left-pinned columns are counted and rescaled, so other columns keep their
                    // widths.
                    if (column.Visibility != Visibility.Collapsed &&
                        (column.Pin == ColumnPin.Left || isResize))
                    {
                        if (column.Width.IsAuto || column.Width.IsAbsolute)
                        {
                            // A column not yet measured has a NaN width and is skipped, so the
                            // target does not become NaN.
                            if(!double.IsNaN(column.ActualWidth))
                                trimViewport -= column.ActualWidth;
                        }
                        else
                        {
                            // busyWidths is the current pixel total of the star columns. oldSize
                            // is the sum of their star factors.
                            busyWidths += column.ActualWidth;
                            oldSize += column.Width.Value;
                        }
                    }
                }

                if (oldSize > 0)
                {
                    trimmed = true;

                    // Fixed columns can use up more than the target, so the share is clamped to
                    // zero instead of going negative.
                    if (trimViewport < 0) trimViewport = 0;
                    // A star column whose ActualWidth is still NaN makes busyWidths NaN. Resetting
                    // it to 0 makes the split fall back to the star factors below.
                    if (double.IsNaN(busyWidths)) busyWidths = 0;

                    foreach (ColumnDefinition column in Items)
                    {
                        if (column.Visibility != Visibility.Collapsed)
                        {
                            if (column.Width.IsStar && (column.Pin == ColumnPin.Left || isResize))
                            {
                                // A resize splits the space by star factor. For example, 600 px
                                // with factors 1 and 2 (oldSize 3) gives 200 and 400. Other
                                // changes keep the current pixel proportions. For example, 300 and
                                // 100 scaled into 600 give 450 and 150.
                                if (isResize || busyWidths == 0)
                                    column.ActualWidth = trimViewport * column.Width.Value / oldSize;
                                else
                                    column.ActualWidth = trimViewport * (column.ActualWidth / busyWidths);
                            }
                        }
                    }
                }
            }

            return trimmed;
        }


        internal void RaiseColumnWidthChanged(ColumnDefinition columnDefinition)
        {
            // Star widths are rebalanced before listeners are told, so handlers see the final
            // widths.
            RecalculateStarColumnsActualWidth(columnDefinition);

            ColumnEventHandler handler = this.ColumnWidthChanged;
            if (handler != null)
                handler(this, new ColumnEventArgs(columnDefinition));
        }


        internal void ClearPendingLayout()
        {

        }

        /// <summary>
        /// Ends a layout batch. Layout and state notifications deferred during the batch are raised
        /// once each, with a null column. This means "several columns may have changed".
        /// </summary>
        internal void FlushPendingNotifications()
        {
            // The flag must be cleared first. Otherwise the Raise calls below would defer again
            // and the pending notifications would be lost.
            _IsLayoutUpdating = false;
            if (_ColumnLayoutChangePending)
                RaiseColumnLayoutChanged(null);
            if(_ColumnStateChangePending)
                RaiseColumnStateChanged(null);
        }



        internal void RaiseColumnLayoutChanged(ColumnDefinition columnDefinition)
        {
            // While a layout update is running, notifications are merged into a single pending
            // flag instead of being raised one per column.
            if (_IsLayoutUpdating)
            {
                _ColumnLayoutChangePending = true;
                return;
            }

            // Cleared here so an immediate raise also cancels an older pending one.
            _ColumnLayoutChangePending = false;

            ColumnEventHandler handler = this.ColumnLayoutChanged;
            if (handler != null)
                handler(this, new ColumnEventArgs(columnDefinition));
        }


        internal void RaiseColumnStateChanged(ColumnDefinition columnDefinition)
        {
            // The state pending flag is never cleared here, unlike the layout flag. After one
            // deferral, every later FlushPendingNotifications raises it again.
            if (_IsLayoutUpdating)
            {
                _ColumnStateChangePending = true;
                return;
            }

            ColumnEventHandler handler = this.ColumnStateChanged;
            if (handler != null)
                handler(this, new ColumnEventArgs(columnDefinition));
        }
        #endregion


        #region Protected methods

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Collection-level defaults are re-linked to columns before the public PropertyChanged
            // event, so handlers see columns already bound.
            OnPropertyChangedDefaultPropagation(e.Property);

            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Occurs whenever the collection changes.
        /// </summary>
        /// <param name="e"></param>
        protected void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Suppressed while Move swaps items, so the column is not detached and reattached in
            // between.
            if (_IgnoreCollectionChanged)
                return; // we're in the midst of resetting collections and removing/adding items.
            
            // ObservableCollection's Clear raises Reset with null OldItems. Clear therefore
            // detaches the columns itself before clearing.
            if ((e.Action == NotifyCollectionChangedAction.Reset || e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace) && e.OldItems != null)
            {
                foreach (ColumnDefinition column in e.OldItems)
                {
                    column.PropertyChanged -= new DependencyPropertyChangedEventHandler(Column_PropertyChanged);
                    column.ParentCollection = null;
                    this.RemoveLogicalChild(column);
                }
            }

            // Detach runs before attach, so in a Replace that puts the same instance back, the
            // column ends up hooked and attached.
            if ((e.Action == NotifyCollectionChangedAction.Reset || e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace) && e.NewItems != null)
            {
                foreach (ColumnDefinition column in e.NewItems)
                {
                    column.PropertyChanged += new DependencyPropertyChangedEventHandler(Column_PropertyChanged);
                    column.ParentCollection = this;
                    AddLogicalChild(column);
                }
            }

            var handler = this.CollectionChanged;
            if (handler != null)
                handler(this, e);
        }



        /// <summary>
        /// Raises the ColumnPropertyChanged event.
        /// </summary>
        /// <param name="column"></param>
        /// <param name="e"></param>
        protected virtual void OnColumnPropertyChanged(ColumnDefinition column, DependencyPropertyChangedEventArgs e)
        {
            var handler = this.ColumnPropertyChanged;
            if (handler != null)
                handler(column, e);
        }


        /// <summary>
        /// Propagates inherited properties to a ColumnDefinition object in the collection.
        /// </summary>
        /// <param name="columnDefinition"></param>
        protected virtual void EnsureInheritedProperties(ColumnDefinition columnDefinition)
        {
            // DataContext always flows to every column. The other shared settings are linked only
            // where the column has no value of its own; see _LinkColumnToCollection.
            columnDefinition.Bind(FrameworkContentElement.DataContextProperty, this, FrameworkContentElement.DataContextProperty, BindingMode.OneWay);


            _LinkColumnToCollection(CellStyleProperty, ColumnDefinition.CellStyleProperty, columnDefinition);
            _LinkColumnToCollection(HeaderClickBehaviorProperty, ColumnDefinition.HeaderClickBehaviorProperty, columnDefinition);
            _LinkColumnToCollection(HeaderClickModeProperty, ColumnDefinition.HeaderClickModeProperty, columnDefinition);
            _LinkColumnToCollection(CellPaddingProperty, ColumnDefinition.CellPaddingProperty, columnDefinition);
            _LinkColumnToCollection(GridLineBrushProperty, ColumnDefinition.GridLineBrushProperty, columnDefinition);
            _LinkColumnToCollection(GridLineWidthProperty, ColumnDefinition.GridLineWidthProperty, columnDefinition);
            _LinkColumnToCollection(ShowHeaderProperty, ColumnDefinition.ShowHeaderProperty, columnDefinition);
            _LinkColumnToCollection(HorizontalContentAlignmentProperty, ColumnDefinition.HorizontalContentAlignmentProperty, columnDefinition);
            // One collection property feeds two column properties, the header alignment and the
            // cell alignment. The property-change path below re-links both of the pair.
            _LinkColumnToCollection(HorizontalContentAlignmentProperty, ColumnDefinition.CellHorizontalContentAlignmentProperty, columnDefinition);
            _LinkColumnToCollection(VerticalContentAlignmentProperty, ColumnDefinition.VerticalContentAlignmentProperty, columnDefinition);
            _LinkColumnToCollection(VerticalContentAlignmentProperty, ColumnDefinition.CellVerticalContentAlignmentProperty, columnDefinition);
            _LinkColumnToCollection(AllowColumnResizeProperty, ColumnDefinition.AllowColumnResizeProperty, columnDefinition);
            // ShowGridLines is a bool on the collection but a Visibility on the column, so it
            // needs a converter. It is bound unconditionally, so a column's own grid line
            // visibility is replaced.
            columnDefinition.Bind(ColumnDefinition.GridLineVisibilityProperty, this, ShowGridLinesProperty, BindingMode.OneWay, _BooleanToVisibilityConverter);
        }

        #endregion

        #region Private methods


        /// <summary>
        /// Inherited bindings are set before OnCollectionChanged, so subscribers to
        /// CollectionChanged see added columns already linked. This also runs during Move's Insert,
        /// while change notifications are suppressed.
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                foreach (ColumnDefinition column in e.NewItems)
                {
                    EnsureInheritedProperties(column);
                }
            }

            OnCollectionChanged(e);

        }


        /// <summary>
        /// Rescales the star columns after one column changed width or visibility. Their total
        /// pixel width is kept, and the changed column's new share is worked in.
        /// </summary>
        private void RecalculateStarColumnsActualWidth(ColumnDefinition resizeColumn)
        {
            double oldVisibleWidth = 0;
            double totalStarProportion = 0;
            double nonStarVisibleWidth = 0;

            foreach (ColumnDefinition column in this.Items)
            {
                // Only Visible columns count toward the old totals. A Hidden column is left out
                // here, but it is included in visibleStarColumns below, which uses != Collapsed.
                if (column.Visibility == Visibility.Visible && column != resizeColumn)
                {
                    if (column.Width.IsStar)
                    {
                        oldVisibleWidth += column.ActualWidth;
                        totalStarProportion += column.Width.Value;
                    }
                    else
                    {
                        nonStarVisibleWidth += column.ActualWidth;
                    }
                }
            }

            // A just-collapsed star column is not Visible, so it was skipped above. Its width and
            // factor are added back so the space it freed can be given to the rest.
            if (resizeColumn.Visibility == Visibility.Collapsed)
            {
                if (resizeColumn.Width.IsStar)
                {
                    oldVisibleWidth += resizeColumn.ActualWidth;
                    totalStarProportion += resizeColumn.Width.Value;
                }
            }


            List<ColumnDefinition> visibleStarColumns = this.Where(c => c.Width.IsStar && c.Visibility != Visibility.Collapsed).ToList();
            double[] newWidths = new double[visibleStarColumns.Count];
            double totalNewWidth = 0;

            for (int i = 0; i < visibleStarColumns.Count; i++)
            {
                ColumnDefinition column = visibleStarColumns[i];
                if (column != resizeColumn)
                {
                    // Converts each other star column's pixels back to a proportion of the total
                    // factor. For example, 200 px of 400 px with total factor 2 gives 1.
                    newWidths[i] = column.ActualWidth * totalStarProportion / oldVisibleWidth;
                    totalNewWidth += newWidths[i];
                }
                else
                {
                    // A column not yet measured has NaN width, so it falls back to its declared
                    // star factor.
                    if (double.IsNaN(column.ActualWidth))
                        newWidths[i] = column.Width.Value;
                    else
                        newWidths[i] = column.ActualWidth * totalStarProportion / (oldVisibleWidth - column.ActualWidth);
                    
                    totalNewWidth += newWidths[i];
                }
            }

            if (resizeColumn.Visibility == Visibility.Collapsed)
            {
                double availableWidth = _GetAvailableWidth(this.Parent as UIElement);

                // A collapse is only trimmed when the remaining columns no longer fit the
                // available width.
                if (availableWidth < oldVisibleWidth + nonStarVisibleWidth)
                {
                    double trimOldVisibleWidth = oldVisibleWidth - resizeColumn.ActualWidth;
                    // The star total shrinks by the collapsed column's width, but never below what
                    // the available width can hold next to the fixed columns. For example,
                    // available 700, fixed 200, star 600 and collapsed 150 give 450. This is
                    // raised to 500.
                    if (availableWidth > trimOldVisibleWidth + nonStarVisibleWidth)
                        trimOldVisibleWidth = availableWidth - nonStarVisibleWidth;

                    if (resizeColumn.Width.IsStar)
                        resizeColumn.ActualWidth -= resizeColumn.ActualWidth * (oldVisibleWidth - trimOldVisibleWidth) / oldVisibleWidth;

                    oldVisibleWidth = trimOldVisibleWidth;

                }
            }

            for (int i = 0; i < visibleStarColumns.Count; i++)
            {
                ColumnDefinition column = visibleStarColumns[i];
                // Final pass: every star column is rescaled so their widths add up to
                // oldVisibleWidth exactly. If no column has a width (totalNewWidth is 0), the
                // result is NaN.
                column.ActualWidth = oldVisibleWidth * newWidths[i] /totalNewWidth;
            }
        }

        private static readonly BooleanToVisibilityConverter _BooleanToVisibilityConverter = new BooleanToVisibilityConverter();



        #endregion


        #region Properties



        /// <summary>
        /// Identifies the AllowColumnReorder dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowColumnReorderProperty =
           DependencyProperty.Register("AllowColumnReorder", typeof(bool), typeof(ColumnDefinitionCollection), new UIPropertyMetadata(false));


        /// <summary>
        /// Identifies the AllowColumnResize dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowColumnResizeProperty = ColumnDefinition.AllowColumnResizeProperty.AddOwner(typeof(ColumnDefinitionCollection));



        /// <summary>
        /// Gets or sets the number of different brushes with which to alternate the background behind the cells within a column.
        /// </summary>
        public static readonly DependencyProperty AlternationCountProperty =
          DependencyProperty.Register("AlternationCount", typeof(int), typeof(ColumnDefinitionCollection), new UIPropertyMetadata(0));





        /// <summary>
        /// Gets or sets a brush that is to be used to paint the outer border of the ColumnGrid.
        /// </summary>
        public static readonly DependencyProperty BorderBrushProperty = Control.BorderBrushProperty.AddOwner(typeof(ColumnDefinitionCollection));

        /// <summary>
        /// Gets or sets the thickness of the ColumnGrid's outer border.
        /// </summary>
        public static readonly DependencyProperty BorderThicknessProperty = Control.BorderThicknessProperty.AddOwner(typeof(ColumnDefinitionCollection));






        /// <summary>
        /// Gets or sets the padding that is applied to the underlying cells.
        /// </summary>
        public static readonly DependencyProperty CellPaddingProperty = ColumnDefinition.CellPaddingProperty.AddOwner(typeof(ColumnDefinitionCollection));


        /// <summary>
        /// Gets or sets a System.Windows.Style that is applied to a cell in a column.
        /// </summary>
        public static readonly DependencyProperty CellStyleProperty = ColumnDefinition.CellStyleProperty.AddOwner(typeof(ColumnDefinitionCollection));

        /// <summary>
        /// Gets or sets a System.Windows.Style that is applied to a column definition that belongs to the collection.
        /// </summary>
        public static readonly DependencyProperty ColumnStyleProperty =
            DependencyProperty.Register("ColumnStyle", typeof(Style), typeof(ColumnDefinitionCollection));

        /// <summary>
        /// Gets or sets a System.Windows.Style that is applied to ColumnsPresenter in a GridViewColumnScrollViewer.
        /// </summary>
        public static readonly DependencyProperty ColumnsPresenterStyleProperty =
            DependencyProperty.Register("ColumnsPresenterStyle", typeof(Style), typeof(ColumnDefinitionCollection));






        /// <summary>
        /// Gets or sets a brush that is used to paint the ColumnGrid's grid lines.
        /// </summary>
        public static readonly DependencyProperty GridLineBrushProperty = ColumnDefinition.GridLineBrushProperty.AddOwner(typeof(ColumnDefinitionCollection));

        /// <summary>
        /// Gets or sets the thickness of the grid's grid lines.
        /// </summary>
        public static readonly DependencyProperty GridLineWidthProperty = ColumnDefinition.GridLineWidthProperty.AddOwner(typeof(ColumnDefinitionCollection));




        /// <summary>
        /// Gets or sets the Brush to apply to a column header's background.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty = ColumnDefinition.HeaderBackgroundProperty.AddOwner(typeof(ColumnDefinitionCollection));

        /// <summary>
        /// Gets or sets the behavior of the GridViewColumn when it's header is clicked.
        /// </summary>
        public static readonly DependencyProperty HeaderClickBehaviorProperty =
            ColumnDefinition.HeaderClickBehaviorProperty.AddOwner(typeof(ColumnDefinitionCollection), new UIPropertyMetadata(new PropertyChangedCallback(
                delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    // Keeps the older IsUserSortByColumnEnabled flag in step with
                    // HeaderClickBehavior. The two callbacks set each other, but the second write
                    // stops once the value is unchanged.
                    if ((ColumnHeaderClickBehavior)e.NewValue == ColumnHeaderClickBehavior.SortByColumn)
                        d.SetValue(IsUserSortByColumnEnabledProperty, true);
                    else
                        d.SetValue(IsUserSortByColumnEnabledProperty, false);
                }
                )));

        /// <summary>
        /// Gets or sets the way the ColumnsGrid processes column headers.
        /// </summary>
        public static readonly DependencyProperty HeaderClickModeProperty =
            ColumnDefinition.HeaderClickModeProperty.AddOwner(typeof(ColumnDefinitionCollection));




        /// <summary>
        /// Gets or sets the horizontal alignment characteristics that are applied. For example, when an object, such as a Button, is nested within a parent element, like a Grid, these characteristics determine its width, height, and position in the Grid.
        /// </summary>
        public static readonly DependencyProperty HorizontalAlignmentProperty = FrameworkElement.HorizontalAlignmentProperty.AddOwner(typeof(ColumnDefinitionCollection));


        /// <summary>
        /// Gets or sets the horizontal alignment of the content within the table rows.
        /// </summary>
        public static readonly DependencyProperty HorizontalContentAlignmentProperty = Control.HorizontalContentAlignmentProperty.AddOwner(typeof(ColumnDefinitionCollection));





        /// <summary>
        /// Gets or sets a value that determines whether the column context menu is enabled.
        /// </summary>
        public static readonly DependencyProperty IsContextMenuEnabledProperty =
           DependencyProperty.Register("IsContextMenuEnabled", typeof(bool), typeof(ColumnDefinitionCollection));


        /// <summary>
        /// Gets or sets a value that determines whether the user can use the ColumnHeader to sort.
        /// </summary>
        public static readonly DependencyProperty IsUserSortByColumnEnabledProperty =
           DependencyProperty.Register("IsUserSortByColumnEnabled", typeof(bool), typeof(ColumnDefinitionCollection),
           new UIPropertyMetadata(false, new PropertyChangedCallback(
                delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
                {
                    ColumnDefinitionCollection collection = (ColumnDefinitionCollection)d;
                    // Turning the flag off only clears SortByColumn. Another click behavior that
                    // is already set is left alone.
                    if ((bool)e.NewValue)
                        collection.HeaderClickBehavior = ColumnHeaderClickBehavior.SortByColumn;
                    else if (collection.HeaderClickBehavior == ColumnHeaderClickBehavior.SortByColumn)
                        collection.HeaderClickBehavior = ColumnHeaderClickBehavior.Nothing;

                }
                )));



        /// <summary>
        /// Gets or sets the margin between the ColumnGrid and its parent.
        /// </summary>
        public static readonly DependencyProperty MarginProperty = FrameworkElement.MarginProperty.AddOwner(typeof(ColumnDefinitionCollection));


        /// <summary>
        /// Gets or sets the amount of space between a column's border and its value.
        /// </summary>
        public static readonly DependencyProperty PaddingProperty = Control.PaddingProperty.AddOwner(typeof(ColumnDefinitionCollection));




        /// <summary>
        /// Gets or sets a value that determines whether the ColumnGrid displays its grid lines.
        /// </summary>
        public static readonly DependencyProperty ShowGridLinesProperty =
            DependencyProperty.Register("ShowGridLines", typeof(bool), typeof(ColumnDefinitionCollection), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value that represents a value that determines whether column headers are displayed.
        /// </summary>
        public static readonly DependencyProperty ShowHeaderProperty = ColumnDefinition.ShowHeaderProperty.AddOwner(typeof(ColumnDefinitionCollection));




        /// <summary>
        /// Gets or sets the vertical alignment of the content within the table rows.
        /// </summary>
        public static readonly DependencyProperty VerticalContentAlignmentProperty = ColumnDefinition.VerticalContentAlignmentProperty.AddOwner(typeof(ColumnDefinitionCollection));


        #endregion


        #region Dependency property accessors

        /// <summary>
        /// Gets or sets whether the user can reorder columns.
        /// </summary>
        public bool AllowColumnReorder
        {
            get { return (bool)GetValue(AllowColumnReorderProperty); }
            set { SetValue(AllowColumnReorderProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the user can resize columns.
        /// </summary>
        public bool AllowColumnResize
        {
            get { return (bool)GetValue(AllowColumnResizeProperty); }
            set { SetValue(AllowColumnResizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the number of different brushes with which to alternate the background behind the cells within a column.
        /// </summary>
        public int AlternationCount
        {
            get { return (int)GetValue(AlternationCountProperty); }
            // SetCurrentValue is used so a binding or style on this property is not replaced when
            // the value is set from code.
            set { SetCurrentValue(AlternationCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets a brush that is to be used to paint the outer border of the ColumnGrid.
        /// </summary>
        public Brush BorderBrush
        {
            get { return (Brush)GetValue(BorderBrushProperty); }
            set { SetValue(BorderBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the thickness of the ColumnGrid's outer border.
        /// </summary>
        public Thickness BorderThickness
        {
            get { return (Thickness)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the padding that is applied to the underlying cells.
        /// </summary>
        public Thickness CellPadding
        {
            get { return (Thickness)GetValue(CellPaddingProperty); }
            set { SetCurrentValue(CellPaddingProperty, value); }
        }

        /// <summary>
        /// Gets or sets a System.Windows.Style that is applied to a cell in a column.
        /// </summary>
        public Style CellStyle
        {
            get { return (Style)GetValue(CellStyleProperty); }
            set { SetValue(CellStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets a System.Windows.Style that is applied to a column definition that belongs to the collection.
        /// </summary>
        public Style ColumnStyle
        {
            get { return (Style)GetValue(ColumnStyleProperty); }
            set { SetValue(ColumnStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets a System.Windows.Style that is applied to ColumnsPresenter in a GridViewColumnScrollViewer.
        /// </summary>
        public Style ColumnsPresenterStyle
        {
            get { return (Style)GetValue(ColumnsPresenterStyleProperty); }
            set { SetValue(ColumnsPresenterStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets a brush that is used to paint the ColumnGrid's grid lines.
        /// </summary>
        public Brush GridLineBrush
        {
            get { return (Brush)GetValue(GridLineBrushProperty); }
            set { SetValue(GridLineBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the thickness of the grid's grid lines.
        /// </summary>
        public double GridLineWidth
        {
            get { return (double)GetValue(GridLineWidthProperty); }
            set { SetValue(GridLineWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Brush to apply to a column header's background.
        /// </summary>
        public Brush HeaderBackground
        {
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the behavior of the GridViewColumn when it's header is clicked.
        /// </summary>
        public ColumnHeaderClickBehavior HeaderClickBehavior
        {
            get { return (ColumnHeaderClickBehavior)GetValue(HeaderClickBehaviorProperty); }
            set { SetCurrentValue(HeaderClickBehaviorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the way the ColumnsGrid processes column headers.
        /// </summary>
        public ClickMode HeaderClickMode
        {
            get { return (ClickMode)GetValue(HeaderClickModeProperty); }
            set { SetCurrentValue(HeaderClickModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment characteristics that are applied.
        /// </summary>
        public HorizontalAlignment HorizontalAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); }
            set { SetValue(HorizontalAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment of the content within the table rows.
        /// </summary>
        public HorizontalAlignment HorizontalContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); }
            set { SetValue(HorizontalContentAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the column context menu is enabled.
        /// </summary>
        public bool IsContextMenuEnabled
        {
            get { return (bool)GetValue(IsContextMenuEnabledProperty); }
            set { SetValue(IsContextMenuEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the user can use the ColumnHeader to sort.
        /// </summary>
        [Obsolete]
        public bool IsUserSortByColumnEnabled
        {
            get { return (bool)GetValue(IsUserSortByColumnEnabledProperty); }
            set { SetValue(IsUserSortByColumnEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets the margin between the ColumnGrid and its parent.
        /// </summary>
        public Thickness Margin
        {
            get { return (Thickness)GetValue(MarginProperty); }
            set { SetValue(MarginProperty, value); }
        }

        /// <summary>
        /// Gets or sets the amount of space between a column's border and its value.
        /// </summary>
        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the ColumnGrid displays its grid lines.
        /// </summary>
        public bool ShowGridLines
        {
            get { return (bool)GetValue(ShowGridLinesProperty); }
            set { SetValue(ShowGridLinesProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that determines whether column headers are displayed.
        /// </summary>
        public bool ShowHeader
        {
            get { return (bool)GetValue(ShowHeaderProperty); }
            set { SetValue(ShowHeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the vertical alignment of the content within the table rows.
        /// </summary>
        public VerticalAlignment VerticalContentAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalContentAlignmentProperty); }
            set { SetValue(VerticalContentAlignmentProperty, value); }
        }

        #endregion


        private void Column_PropertyChanged(object column, DependencyPropertyChangedEventArgs e)
        {
            // Changing one column's SortPriorityLevel shifts the others. The guard stops those
            // nested priority changes from re-entering SortColumn, and stops the SortDescriptions
            // edits from echoing back through SortDescriptions_CollectionChanged.
            if (e.Property == ColumnDefinition.SortPriorityLevelProperty && !_IgnoringSortDescriptionCollectionChanges)
            {
                _IgnoringSortDescriptionCollectionChanges = true;
                SortColumn((ColumnDefinition)column, (int)e.OldValue, (int)e.NewValue);
                _IgnoringSortDescriptionCollectionChanges = false;
            }
            else if (e.Property == ColumnDefinition.ColumnSortProperty)
            {
                // A direction change only rewrites the sort descriptions. It is not guarded, so
                // the resulting collection changes run UpdateColumnDefinitions.
                UpdateSortDescriptions();
            }

            OnColumnPropertyChanged((ColumnDefinition)column, e);
        }

        /// <summary>
        /// External edits to SortDescriptions are mirrored onto the columns. The flag stops the
        /// column updates from rewriting SortDescriptions while it is being read.
        /// </summary>
        void SortDescriptions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_IgnoringSortDescriptionCollectionChanges)
                return;

            _IgnoringSortDescriptionCollectionChanges = true;
            UpdateColumnDefinitions();
            _IgnoringSortDescriptionCollectionChanges = false;
        }





        private bool _IgnoringSortDescriptionCollectionChanges;
        /// <summary>
        /// Keeps priorities a gapless 1..n sequence after one column's level changes. 0 means not
        /// sorted. For example, with A=1, B=2 and C=3, moving C to 1 shifts A to 2 and B to 3.
        /// </summary>
        private void SortColumn(ColumnDefinition column, int oldSortPriorityLevel, int newSortPriorityLevel)
        {
            // Lazy query. It is re-evaluated as levels change inside the loop, but no column
            // enters or leaves the set while only other sorters are adjusted.
            IEnumerable<ColumnDefinition> sorters = this.Where(c => c.SortPriorityLevel > 0);

            foreach (ColumnDefinition sorter in sorters)
            {
                if (sorter != column)
                {
                    if (newSortPriorityLevel == 0)
                    {// column removing from sorters
                        // Every sorter at or below the removed level moves up one, closing the
                        // gap.
                        if (sorter.SortPriorityLevel >= oldSortPriorityLevel)
                            sorter.SortPriorityLevel--;
                    }
                    else if (oldSortPriorityLevel == 0)
                    {//new column is sorter added
                        // Inserting at a level pushes every sorter at that level or lower down
                        // one.
                        if (sorter.SortPriorityLevel >= newSortPriorityLevel)
                            sorter.SortPriorityLevel++;
                    }
                    else if (newSortPriorityLevel < oldSortPriorityLevel)
                    {// column moves up in priority
                        if (sorter.SortPriorityLevel >= newSortPriorityLevel &&
                            sorter.SortPriorityLevel <= oldSortPriorityLevel)
                            sorter.SortPriorityLevel++;
                    }
                    else
                    {
                        if (sorter.SortPriorityLevel <= newSortPriorityLevel &&
                            sorter.SortPriorityLevel >= oldSortPriorityLevel)
                            sorter.SortPriorityLevel--;
                    }
                }
            }

            // some columns can be re-positioned because of number of
            // maximum sort columns less than column positions.
            IEnumerable<ColumnDefinition> outOfBoundSortColumns = this.Where(OutOfBoundSorters);
            // Columns pushed past MaximumSortPriorityLevel (4 by default) drop out of sorting
            // entirely.
            foreach (ColumnDefinition outOfBoundSortColumn in outOfBoundSortColumns)
                outOfBoundSortColumn.SortPriorityLevel = 0;

            UpdateSortDescriptions();
        }

        private bool OutOfBoundSorters(ColumnDefinition column)
        {
            return column.SortPriorityLevel > MaximumSortPriorityLevel;
        }

        private void UpdateSortDescriptions()
        {

            // Rebuilds SortDescriptions in place to match column priority order. Existing entries
            // are reused and moved rather than cleared, so a view bound to it sees small edits
            // instead of a reset.
            List<ColumnDefinition> Sorters = this.Where(c => c.SortPriorityLevel > 0).OrderBy(c => c.SortPriorityLevel).ToList();
            int columnCount = Sorters.Count;
            for (int i = 0; i < columnCount; i++)
            {
                var columnSort = Sorters[i];
                var columnPropertyName = columnSort.GetBindingPath();
                var columnSortDirection = _GetListSortDirection(columnSort.ColumnSort);

                SortDescription sortDescription = default(SortDescription);
                // Only an index that already exists can hold a reusable entry. The match needs
                // both the same property and the same direction, so a direction change inserts a
                // new entry, and the stale one is later pushed past columnCount and trimmed.
                if (SortDescriptions.Count > i)
                {
                    sortDescription = SortDescriptions.Where(sd => sd.PropertyName == columnPropertyName && sd.Direction == columnSortDirection).FirstOrDefault();
                    // SortDescription is a struct; a null PropertyName from FirstOrDefault means
                    // no match was found.
                    if (sortDescription.PropertyName != null)
                    {
                        if (SortDescriptions.IndexOf(sortDescription) != i)
                        {
                            SortDescriptions.Remove(sortDescription);
                            SortDescriptions.Insert(i, sortDescription);
                        }
                    }
                }

                if (sortDescription.PropertyName == null)
                {
                    sortDescription = new SortDescription()
                    {
                        Direction = _GetListSortDirection(columnSort.ColumnSort),
                        PropertyName = columnPropertyName
                    };

                    SortDescriptions.Insert(i, sortDescription);
                }
            }

            if (SortDescriptions.Count > columnCount)
            {
                // Trimmed from the end so the remaining indices stay valid during removal.
                for (int j = SortDescriptions.Count - 1; j >= columnCount; j--)
                    SortDescriptions.RemoveAt(j);
            }
        }

        /// <summary>
        /// Assigns priorities from SortDescriptions order. Entries beyond the maximum, entries with
        /// no matching column and later duplicates for the same column are removed from
        /// SortDescriptions.
        /// </summary>
        private void UpdateColumnDefinitions()
        {
            bool[] setPriorities = new bool[this.Count];
            // A snapshot is taken because entries are removed from the live collection while
            // looping.
            var sortDescriptions = this.SortDescriptions.ToList();

            int count = sortDescriptions.Count;
            int priority = 1;
            for (int i = 0; i < count; i++)
            {
                var sortDescription = sortDescriptions[i];

                if (priority > MaximumSortPriorityLevel)
                {
                    SortDescriptions.Remove(sortDescription);
                    continue;
                }

                var column = this.Where(c => c.GetBindingPath() == sortDescription.PropertyName).FirstOrDefault();
                if (column == null)
                {
                    this.SortDescriptions.Remove(sortDescription);
                    continue;


                }

                // IndexInParent is assumed to be this column's index here; setPriorities is sized
                // to Count.
                int pos = column.IndexInParent;
                if (setPriorities[pos] == true)
                {
                    this.SortDescriptions.Remove(sortDescription);
                    continue;
                }
                else
                {
                    setPriorities[pos] = true;

                    // Setting ColumnSort and the level raises Column_PropertyChanged. With the
                    // ignore flag set, SortColumn is skipped; the ColumnSort change still calls
                    // UpdateSortDescriptions.
                    column.ColumnSort = _GetColumnSort(sortDescription.Direction);
                    column.SortPriorityLevel = priority++;

                }
            }
        }



        private ColumnSort _GetColumnSort(ListSortDirection direction)
        {
            return
                direction == ListSortDirection.Ascending ?
                ColumnSort.Ascending :
                ColumnSort.Descending;
        }

        private ListSortDirection _GetListSortDirection(ColumnSort sort)
        {
            if (sort == ColumnSort.Ascending)
                return ListSortDirection.Ascending;
            else if (sort == ColumnSort.Descending)
                return ListSortDirection.Descending; ;

            // ColumnSort values other than Ascending and Descending cannot become a
            // SortDescription. This is reached for any sorted column whose ColumnSort is neither
            // value.
            throw new InvalidOperationException(string.Format("Cannot convert ColumnSort value of {0} to ListSortDirection", sort));


        }




        /// <summary>
        /// Prefers the width of the ItemsHost presenter in the parent's template, margins included.
        /// It falls back to the element's rendered width when that is 0 or missing. A null element
        /// reaches the fallback and throws.
        /// </summary>
        static double _GetAvailableWidth(UIElement allowedSpaceElement)
        {
            double availableWidth = 0;
            ItemsControl columnsGrid = allowedSpaceElement as ItemsControl;
            if (columnsGrid != null)
            {
                // Template is used without a null check, so an ItemsControl without a template
                // throws here.
                ItemsPresenter itemsHost = columnsGrid.Template.FindName("ItemsHost", columnsGrid) as ItemsPresenter;
                if (itemsHost != null)
                    availableWidth = itemsHost.ActualWidth + itemsHost.Margin.Left + itemsHost.Margin.Right;
            }

            if (availableWidth == 0)
                availableWidth = allowedSpaceElement.RenderSize.Width;

            return availableWidth;
        }

        private void _LinkColumnToCollection(DependencyProperty collectionProperty, DependencyProperty columnProeprty, ColumnDefinition column)
        {
            // A link is only made where the column has no local value and the collection does have
            // one, so per-column settings win over shared defaults.
            if (columnProeprty.IsUnsetValue(column, true) && !collectionProperty.IsUnsetValue(this, true))
                column.Bind(columnProeprty, this, collectionProperty, BindingMode.OneWay);
        }

        private void OnPropertyChangedDefaultPropagation(DependencyProperty property)
        {
            DependencyProperty columnProperty = null;

            if (property == CellStyleProperty)
                columnProperty = ColumnDefinition.CellStyleProperty;
            else if (property == HeaderClickBehaviorProperty)
                columnProperty = ColumnDefinition.HeaderClickBehaviorProperty;
            else if (property == HeaderClickModeProperty)
                columnProperty = ColumnDefinition.HeaderClickModeProperty;
            else if (property == CellPaddingProperty)
                columnProperty = ColumnDefinition.CellPaddingProperty;
            else if (property == GridLineBrushProperty)
                columnProperty = ColumnDefinition.GridLineBrushProperty;
            else if (property == GridLineWidthProperty)
                columnProperty = ColumnDefinition.GridLineWidthProperty;
            else if (property == ShowHeaderProperty)
                columnProperty = ColumnDefinition.ShowHeaderProperty;
            else if (property == HorizontalContentAlignmentProperty)
                columnProperty = ColumnDefinition.HorizontalContentAlignmentProperty;
            else if (property == VerticalContentAlignmentProperty)
                columnProperty = ColumnDefinition.VerticalContentAlignmentProperty;
            else if (property == AllowColumnResizeProperty)
                columnProperty = ColumnDefinition.AllowColumnResizeProperty;

            if (columnProperty != null)
            {
                foreach (ColumnDefinition columnDefinition in this)
                    _LinkColumnToCollection(property, columnProperty, columnDefinition);
            }

            DependencyProperty cellProperty = property == HorizontalContentAlignmentProperty ? ColumnDefinition.CellHorizontalContentAlignmentProperty :
                property == VerticalContentAlignmentProperty ? ColumnDefinition.CellVerticalContentAlignmentProperty : null;
            if (cellProperty != null)
            {
                foreach (ColumnDefinition columnDefinition in this)
                    _LinkColumnToCollection(property, cellProperty, columnDefinition);
            }
        }



        /// <summary>
        /// Re-links every column. The parameterless overload is not called anywhere in this file.
        /// </summary>
        private void OnPropertyChangedDefaultPropagation()
        {
            foreach (ColumnDefinition column in this)
                EnsureInheritedProperties(column);
        }

        #region INotifyCollectionChanged Members

        /// <summary>
        /// Occurs when the collection changes.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion

        #region IList<ColumnDefinition> Members

        /// <summary>
        /// Gets or sets the underlying ColumnDefinition collection.
        /// </summary>
        public ObservableCollection<ColumnDefinition> Items
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the column definition at the specified index in the collection.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public ColumnDefinition this[int index]
        {
            get { return this.Items[index]; }
            set { this.Items[index] = value; }
        }

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        /// <param name="item"></param>
        public void Add(ColumnDefinition item)
        {
            this.Items.Add(item);
        }

        /// <summary>
        /// Searches for the specified object and returns the zero-based index of the first occurrence within the entire collection. 
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int IndexOf(ColumnDefinition item)
        {
            return this.Items.IndexOf(item);
        }

        /// <summary>
        /// Inserts an item into the collection.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        public void Insert(int index, ColumnDefinition item)
        {
            this.Items.Insert(index, item);
        }

        /// <summary>
        /// Removes the item at the specified index from the collection.
        /// </summary>
        /// <param name="index"></param>
        public void RemoveAt(int index)
        {
            this.Items.RemoveAt(index);
        }

        #endregion

        #region ICollection<ColumnDefinition> Members

        /// <summary>
        /// Clears the collection.
        /// </summary>
        public void Clear()
        {
            foreach (ColumnDefinition column in this.Items)
            {
                column.PropertyChanged -= new DependencyPropertyChangedEventHandler(Column_PropertyChanged);
                column.ParentCollection = null;
                this.RemoveLogicalChild(column);
            }
            this.Items.Clear();
        }

        /// <summary>
        /// Determines if the collection contains the specified item.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Contains(ColumnDefinition item)
        {
            return this.Items.Contains(item);
        }

        /// <summary>
        /// Copies the items from this collection to an array.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="arrayIndex"></param>
        public void CopyTo(ColumnDefinition[] array, int arrayIndex)
        {
            this.Items.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of items in the collection.
        /// </summary>
        public int Count
        {
            get { return this.Items.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the collection is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Removes an item from this collection.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Remove(ColumnDefinition item)
        {
            return this.Items.Remove(item);
        }

        #endregion

        #region IEnumerable<ColumnDefinition> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns></returns>
        IEnumerator<ColumnDefinition> IEnumerable<ColumnDefinition>.GetEnumerator()
        {
            return this.Items.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns></returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.Items.GetEnumerator();
        }

        #endregion
    }

}
