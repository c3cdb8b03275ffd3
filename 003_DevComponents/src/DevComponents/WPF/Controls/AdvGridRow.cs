using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.ComponentModel;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Row container for AdvGrid. One instance is reused for different items through Connect and
    /// Disconnect, and it owns the header found in its template.
    /// </summary>
    [DesignTimeVisible(true)]
    public class AdvGridRow : AdvRowControl
    {
         #region Static fields
        public static readonly ComponentResourceKey DataLoadingMessageStringKey;

        /// <summary>Identifies the HeaderPadding resource key.</summary>
        public static readonly ComponentResourceKey HeaderPaddingKey;
        /// <summary>Identifies the HeaderBackground resource key.</summary>
        public static readonly ComponentResourceKey HeaderBackgroundKey;
        /// <summary>Identifies the HeaderForeground resource key.</summary>
        public static readonly ComponentResourceKey HeaderForegroundKey;

        /// <summary>Contains the resource used when the node is selected and the row header has focus.</summary>
        public static readonly ComponentResourceKey HeaderSelectedGlyphStyleKey;

        /// <summary>Contains the resource used for the row header when the row is selected.</summary>
        public static readonly ComponentResourceKey RowSelectedHeaderForegroundKey;
        /// <summary>Contains the resource used for the row header backgrounds when the row is selected.</summary>
        public static readonly ComponentResourceKey RowSelectedHeaderBackgroundKey;
        /// <summary>Contains the resource used for the border of the row header when the row is selected.</summary>
        public static readonly ComponentResourceKey RowSelectedHeaderBorderBrushKey;

        /// <summary>Contains the resource used for the row header when the an individual cell within the row is selected</summary>
        public static readonly ComponentResourceKey CellSelectedHeaderForegroundKey;
        /// <summary>Contains the resource used for the row header backgrounds when the an individual cell within the row is selected.</summary>
        public static readonly ComponentResourceKey CellSelectedHeaderBackgroundKey;
        /// <summary>Contains the resource used for the border of the row header when the an individual cell within the row is selected.</summary>
        public static readonly ComponentResourceKey CellSelectedHeaderBorderBrushKey;

        /// <summary>Contains the background brush used when cell is selected.</summary>
        public static readonly ComponentResourceKey SelectedBackgroundKey;

        /// <summary>Contains the resource used for the row header when highlighted.</summary>
        public static readonly ComponentResourceKey HighlightHeaderForegroundKey;
        /// <summary>Contains the resource used for the row header background when highlighted.</summary>
        public static readonly ComponentResourceKey HighlightHeaderBackgroundKey;
        /// <summary>Contains the resource used for the border of the row header when highlighted.</summary>
        public static readonly ComponentResourceKey HighlightHeaderBorderBrushKey;

        /// <summary>Contains the background brush used when item is highlighted.</summary>
        public static readonly ComponentResourceKey HighlightBackgroundKey;

        /// <summary>Contains the foreground brush used when item is selected but outside the focused area</summary>
        public static readonly ComponentResourceKey SelectedInactiveForegroundKey;

        /// <summary>Contains the background brush used when item is selected but outside the focused area</summary>
        public static readonly ComponentResourceKey SelectedInactiveBackgroundKey;

        /// <summary>Contains the header background brush used when item is selected but outside the focused area</summary>
        public static readonly ComponentResourceKey SelectedInactiveHeaderBackgroundKey;

        /// <summary>Contains the header border brush used when item is selected but outside the focused area</summary>
        public static readonly ComponentResourceKey SelectedInactiveHeaderBorderBrushKey;
        #endregion

        #region Private Variables

        private AdvGridRowHeader _Header;
        #endregion

        #region Static constructor
        static AdvGridRow()
        {
            DataLoadingMessageStringKey = new ComponentResourceKey(typeof(AdvGridRow), "DataLoadingMessageStringKey");
            HeaderPaddingKey = new ComponentResourceKey(typeof(AdvGridRow), "HeaderPaddingKey");
            HeaderBackgroundKey = new ComponentResourceKey(typeof(AdvGridRow), "HeaderBackgroundKey");
            HeaderForegroundKey = new ComponentResourceKey(typeof(AdvGridRow), "HeaderForegroundKey");

            HeaderSelectedGlyphStyleKey = new ComponentResourceKey(typeof(AdvGridRow), "HeaderSelectedGlyphStyleKey");

            // A ComponentResourceKey matches on both type and id. These keys must therefore be
            // defined in resources under AdvTreeNode, not AdvGridRow, and they resolve to the same
            // brushes as any AdvTreeNode key with that id.
            RowSelectedHeaderForegroundKey = new ComponentResourceKey(typeof(AdvTreeNode), "RowSelectedHeaderForegroundKey");
            RowSelectedHeaderBackgroundKey = new ComponentResourceKey(typeof(AdvTreeNode), "RowSelectedHeaderBackgroundKey");
            RowSelectedHeaderBorderBrushKey = new ComponentResourceKey(typeof(AdvTreeNode), "RowSelectedHeaderBorderBrushKey");

            CellSelectedHeaderForegroundKey = new ComponentResourceKey(typeof(AdvTreeNode), "CellSelectedHeaderForegroundKey");
            CellSelectedHeaderBackgroundKey = new ComponentResourceKey(typeof(AdvTreeNode), "CellSelectedHeaderBackgroundKey");
            CellSelectedHeaderBorderBrushKey = new ComponentResourceKey(typeof(AdvTreeNode), "CellSelectedHeaderBorderBrushKey");

            SelectedBackgroundKey = new ComponentResourceKey(typeof(AdvTreeNode), "SelectedBackgroundKey");

            HighlightHeaderForegroundKey = new ComponentResourceKey(typeof(AdvTreeNode), "HighlightHeaderForegroundKey");
            HighlightHeaderBackgroundKey = new ComponentResourceKey(typeof(AdvTreeNode), "HighlightHeaderBackgroundKey");
            HighlightHeaderBorderBrushKey = new ComponentResourceKey(typeof(AdvTreeNode), "HighlightHeaderBorderBrushKey");

            HighlightBackgroundKey = new ComponentResourceKey(typeof(AdvTreeNode), "HighlightBackgroundKey");

            SelectedInactiveForegroundKey = new ComponentResourceKey(typeof(AdvTreeNode), "SelectedInactiveForegroundKey");
            SelectedInactiveBackgroundKey = new ComponentResourceKey(typeof(AdvTreeNode), "SelectedInactiveBackgroundKey");

            SelectedInactiveHeaderBackgroundKey = new ComponentResourceKey(typeof(AdvTreeNode), "SelectedInactiveHeaderBackgroundKey");
            SelectedInactiveHeaderBorderBrushKey = new ComponentResourceKey(typeof(AdvTreeNode), "SelectedInactiveHeaderBorderBrushKey");

            // Without this the row keeps the base class's default style instead of an AdvGridRow
            // theme style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AdvGridRow), new FrameworkPropertyMetadata(typeof(AdvGridRow)));
        }
        #endregion

        #region Constructor

        public AdvGridRow(AdvGrid parent)
        {
            // ParentGrid is null for a table that is not an AdvGrid, but the members below cast
            // ParentTable to AdvGrid directly.
            ParentTable = parent;
        }
        #endregion
        
        #region Public Properties
        /// <summary>
        /// Gets the header control for this row.
        /// </summary>
        public AdvGridRowHeader HeaderControl
        {
            get { return _Header; }
            private set { _Header = value; }
        }

        /// <summary>
        /// Gets the parent grid for this row.
        /// </summary>
        public AdvGrid ParentGrid
        {
            get { return ParentTable as AdvGrid; }
        }
        #endregion

        #region Dependency Properties

        /// <summary>
        /// Identifies the HeaderBackground dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty =
            DependencyProperty.Register("HeaderBackground", typeof(Brush), typeof(AdvGridRow),
            new UIPropertyMetadata(null));
        /// <summary>
        /// Gets or sets the HeaderBackground property.
        /// </summary>
        public Brush HeaderBackground
        {
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            // The setters use SetCurrentValue, so assigning from code changes the value without
            // removing a binding on the property.
            set { SetCurrentValue(HeaderBackgroundProperty, value); }
        }

        /// <summary>
        /// Identifies the Header dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(AdvGridRow),
            new UIPropertyMetadata(null));
        /// <summary>
        /// Gets or sets the Header property.
        /// </summary>
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetCurrentValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Identifies the HeaderTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(AdvGridRow),
            new UIPropertyMetadata(null));
        /// <summary>
        /// Gets or sets the HeaderTemplate property.
        /// </summary>
        public DataTemplate HeaderTemplate
        {
            get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
            set { SetCurrentValue(HeaderTemplateProperty, value); }
        }


        /// <summary>
        /// Identifies the HeaderPadding dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderPaddingProperty =
            DependencyProperty.Register("HeaderPadding", typeof(Thickness), typeof(AdvGridRow));
        /// <summary>
        /// Gets or sets the HeaderPadding property.
        /// </summary>
        public Thickness HeaderPadding
        {
            get { return (Thickness)GetValue(HeaderPaddingProperty); }
            set { SetCurrentValue(HeaderPaddingProperty, value); }
        }

        public static readonly DependencyProperty LockHeightProperty =
            DependencyProperty.Register("LockHeight", typeof(Boolean), typeof(AdvGridRow),
            new UIPropertyMetadata(false));
        /// <summary>
        /// Gets or sets the LockHeight property.
        /// </summary>
        public bool LockHeight
        {
            get { return (bool)GetValue(LockHeightProperty); }
            set { SetCurrentValue(LockHeightProperty, value); }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Applies the template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The header is the template part named RowHeader. If that part is missing, the header
            // stays null and selection visuals are not passed on.
            HeaderControl = GetTemplateChild("RowHeader") as AdvGridRowHeader;

            if (HeaderControl != null)
            {
                // Background and Padding come from the row only when the header reports no value
                // of its own, so a value given to the header directly wins.
                if (DependencyExtensions.IsUnsetValue(Control.BackgroundProperty, HeaderControl, true))
                {
                    HeaderControl.Bind(Control.BackgroundProperty, this, "HeaderBackground", BindingMode.OneWay);
                }
                if (DependencyExtensions.IsUnsetValue(Control.PaddingProperty, HeaderControl, true))
                {
                    HeaderControl.Bind(Control.PaddingProperty, this, "HeaderPadding", BindingMode.OneWay);
                }
            }

            // This is also done in Connect. The template can be applied after the row is
            // connected, so cells are connected again once template parts exist.
            ConnectCells();
        }
        #endregion

        #region Internal Implementation

        protected internal override AdvCellControl CreateCell()
        {
            // All cells of a grid row are AdvGridCell.
            return new AdvGridCell();
        }

        protected internal override void Disconnect(bool isConnecting)
        {
            // Repeated calls do nothing once the row is disconnected.
            if (!IsConnected)
                return;

            IsConnected = false;
            OnDisconnecting();

            // Header and template are cleared so a reused container shows nothing of its previous
            // item. The Height cleared below is the value the container manager stores and
            // restores.
            ClearValue(HeaderProperty);
            ClearValue(HeaderTemplateProperty);

            // Clean off anything that the Grid may have changed.
            this.ClearValue(HeightProperty);

            base.Disconnect(isConnecting);
        }

        protected internal override void Connect(AdvTabularControl parentTable, object item)
        {
            if (IsConnected)
            {
                // A connected container is disconnected first, so a recycled row starts from a
                // cleared state.
                Disconnect(true);
            }

            base.Connect(parentTable, item);
            // Held false until style, header and cells are set up, so checks made during setup see
            // a row that is not connected. It becomes true only after OnConnecting.
            IsConnected = false;

            // We get an override my styleselector of the grid.
            Style style = parentTable.ItemContainerStyle;
            // The grid's ItemContainerStyle wins over its selector, and the selector is asked only
            // when no style is set.
            if (style == null && parentTable.ItemContainerStyleSelector != null)
            {
                style = parentTable.ItemContainerStyleSelector.SelectStyle(item, this);
            }
            if (Style != style)
            {
                // The local style is cleared first, and the chosen one is set only if IsUnsetValue
                // then reports no style on the row.
                ClearValue(StyleProperty);
                if (DependencyExtensions.IsUnsetValue(StyleProperty, this, true))
                {
                    SetValue(StyleProperty, style);
                }
            }

            // Recomputed on every connect, because a recycled container may now hold an item at
            // another position.
            UpdateRowNumberHeader();

            ConnectCells();

            OnConnecting();
            IsConnected = true;
        }

        protected internal override bool IsSelectableInternal
        {
            get
            {
                AdvGrid grid = (AdvGrid)ParentTable;
                // Only Row selection makes the row itself selectable; the header also accepts
                // CellOrRowHeader.
                return grid.SelectionUnit == AdvGridSelectionUnit.Row;
            }
        }

        protected internal override RowSelectionState SelectionState
        {
            get { return base.SelectionState; }
            set
            {
                base.SelectionState = value;

                // Before the template is applied there is no header, so only the row's state
                // changes.
                if (HeaderControl != null)
                    HeaderControl.UpdateSelectionVisual(value);
            }
        }
        #endregion
        #region Methods
        internal void UpdateRowNumberHeader()
        {
            // A header supplied by a binding or style is left as it is; a number is written only
            // when nothing else provides one.
            ClearValue(HeaderProperty);
            if (!DependencyExtensions.IsUnsetValue(HeaderProperty, this, true))
                return;

            AdvGrid grid = (AdvGrid)ParentTable;

            if (grid.ShowRowNumbers)
            {
                // With FirstRowNumber 1 the third item gets 3. IndexOf returns the first match, so
                // duplicate items share a number, and an item missing from Items gets
                // FirstRowNumber - 1. With ShowRowNumbers off the header stays empty.
                Header = grid.Items.IndexOf(Item) + grid.FirstRowNumber;
            }

        }
        #endregion
    }
}
