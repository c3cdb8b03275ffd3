/*
 * A grid control built on AdvTabularControl that uses AdvGridRow objects as its row containers,
 * through its own AdvGridItemContainerManager. It can build column definitions automatically,
 * either from the table columns of a DataView source or from the public properties of the first
 * item. When a column definition collection is attached, PrepareColumnDefinitions binds each
 * shared setting between the grid and the collection, choosing the direction by whether the
 * collection already holds a value. Row header numbers are refreshed on the rows currently
 * realized whenever FirstRowNumber, ShowRowNumbers or the items change. A NaN RowHeaderWidth is
 * resolved after each measure pass from the widest row header.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Represents a tabular-based grid control.
    /// </summary>
    [DesignTimeVisible(false)]
    public class AdvGrid : AdvTabularControl
    {

        #region Static

        /// <summary>
        /// Keyed on AdvTabularControl rather than AdvGrid, so a resource supplied for this key must
        /// use that owner type.
        /// </summary>
        public static readonly ComponentResourceKey DataInitializingMessageStringKey
            = new ComponentResourceKey(typeof(AdvTabularControl), "DataInitializingMessageStringKey");

        public static ComponentResourceKey BorderBrushKey
            = new ComponentResourceKey(typeof(AdvGrid), "BorderBrushKey");

        public static ComponentResourceKey BackgroundKey
            = new ComponentResourceKey(typeof(AdvGrid), "BackgroundKey");

        public static ComponentResourceKey PaddingKey
            = new ComponentResourceKey(typeof(AdvGrid), "PaddingKey");

        public static readonly ComponentResourceKey ScrollViewerStyleKey =
            new ComponentResourceKey(typeof(AdvGrid), "ScrollViewerStyleKey");

        public static readonly ComponentResourceKey ColumnHeaderDropAdornerTemplateKey =
            new ComponentResourceKey(typeof(AdvGrid), "ColumnHeaderDropAdornerTemplateKey");

        public static readonly ComponentResourceKey ColumnHeaderDragAdornerTemplateKey =
            new ComponentResourceKey(typeof(AdvGrid), "ColumnHeaderDragAdornerTemplateKey");

        /// <summary>ComponentResourceKey for Brush that draws grid lines</summary>
        public static readonly ComponentResourceKey GridLineBrushKey =
            new ComponentResourceKey(typeof(AdvGrid), "GridLineBrushKey");

        public static readonly ComponentResourceKey HeaderCornerBackgroundKey =
            new ComponentResourceKey(typeof(AdvGrid), "HeaderCornerBackgroundKey");

        public static readonly ComponentResourceKey HeaderCornerGlyphBrushKey =
            new ComponentResourceKey(typeof(AdvGrid), "HeaderCornerGlyphBrushKey");

        /// <summary>
        /// AddOwner reuses the property declared on ColumnDefinitionCollection, so both types share
        /// one identifier and its metadata; PrepareColumnDefinitions binds the two instances
        /// together.
        /// </summary>
        public static readonly DependencyProperty AllowColumnReorderProperty =
                ColumnDefinitionCollection.AllowColumnReorderProperty.AddOwner(typeof(AdvGrid));
        public static readonly DependencyProperty AutoGenerateColumnsProperty = DependencyProperty.Register("AutoGenerateColumns", 
            typeof(bool), typeof(AdvGrid), new UIPropertyMetadata(true));
        public static readonly DependencyProperty ColumnAlternationCountProperty = DependencyProperty.Register("ColumnAlternationCount", 
            typeof(int), typeof(AdvGrid), new UIPropertyMetadata(0));
        public static readonly DependencyProperty ColumnHeaderClickBehaviorProperty = DependencyProperty.Register("ColumnHeaderClickBehavior", 
            typeof(ColumnHeaderClickBehavior), typeof(AdvGrid));
        public static readonly DependencyProperty ColumnHeaderClickModeProperty = DependencyProperty.Register("ColumnHeaderClickMode", 
            typeof(ClickMode), typeof(AdvGrid), new UIPropertyMetadata(ClickMode.Press));
        /// <summary>
        /// Defaults to 1; every change walks the realized rows and asks each one to rebuild its
        /// number header.
        /// </summary>
        public static readonly DependencyProperty FirstRowNumberProperty = DependencyProperty.Register("FirstRowNumber", 
            typeof(int), typeof(AdvGrid), new UIPropertyMetadata(1, (d, e) => ((AdvGrid)d).UpdateRowHeaders()));
        public static readonly DependencyProperty HighlightSelectedCellRowHeaderProperty = DependencyProperty.Register("HighlightSelectedCellRowHeader", 
            typeof(bool), typeof(AdvGrid));
        public static readonly DependencyProperty IsContextMenuEnabledProperty =
                ColumnDefinitionCollection.IsContextMenuEnabledProperty.AddOwner(typeof(AdvGrid));
        public static readonly DependencyProperty LockRowHeaderWidthProperty = DependencyProperty.Register("LockRowHeaderWidth", 
            typeof(bool), typeof(AdvGrid), new UIPropertyMetadata(false));
        public static readonly DependencyProperty LockRowHeightsProperty = DependencyProperty.Register("LockRowHeights", 
            typeof(bool), typeof(AdvGrid), new UIPropertyMetadata(false));
        /// <summary>
        /// NaN is the auto-size signal checked in MeasureOverride; any real number disables
        /// auto-sizing.
        /// </summary>
        public static readonly DependencyProperty RowHeaderWidthProperty = DependencyProperty.Register("RowHeaderWidth", 
            typeof(double), typeof(AdvGrid), new UIPropertyMetadata(double.NaN));
        /// <summary>
        /// Changing the unit clears the current selection, so a selection made under one unit never
        /// survives into another.
        /// </summary>
        public static readonly DependencyProperty SelectionUnitProperty = DependencyProperty.Register("SelectionUnit", 
            typeof(AdvGridSelectionUnit), typeof(AdvGrid), new PropertyMetadata(
                AdvGridSelectionUnit.CellOrRowHeader, (d, e) => ((AdvGrid)d).ClearSelection()));
        public static readonly DependencyProperty ShowColumnHeaderProperty = DependencyProperty.Register("ShowColumnHeader", 
            typeof(bool), typeof(AdvGrid), new UIPropertyMetadata(true));
        /// <summary>
        /// The callback only reaches the panel when ItemsHost is an AdvGridPanel; with any other
        /// host or no host yet, the change has no immediate layout effect here.
        /// </summary>
        public static readonly DependencyProperty ShowRowHeadersProperty = DependencyProperty.Register("ShowRowHeaders", 
            typeof(bool), typeof(AdvGrid), new UIPropertyMetadata(true, (d, e) =>
                {
                    var grid = (AdvGrid)d;
                    (grid.ItemsHost as AdvGridPanel)?.SetHeaderSize(false);
                }));
        public static readonly DependencyProperty ShowRowNumbersProperty = DependencyProperty.Register("ShowRowNumbers", 
            typeof(bool), typeof(AdvGrid), new UIPropertyMetadata(true, (d, e) =>((AdvGrid)d).UpdateRowHeaders()));
        public static readonly DependencyProperty ShowVerticalGridLinesProperty = DependencyProperty.Register("ShowVerticalGridLines", 
            typeof(bool), typeof(AdvGrid), new UIPropertyMetadata(true));
        public static readonly DependencyProperty VerticalGridLineBrushProperty = DependencyProperty.Register("VerticalGridLineBrush", 
            typeof(Brush), typeof(AdvGrid), new UIPropertyMetadata(null));

        /// <summary>
        /// Points the default style key at AdvGrid so the theme style for this type is picked up,
        /// and makes horizontal grid lines on by default for this type only.
        /// </summary>
        static AdvGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AdvGrid), new FrameworkPropertyMetadata(typeof(AdvGrid)));

            ShowHorizontalGridLinesProperty.OverrideMetadata(typeof(AdvGrid), new UIPropertyMetadata(true));

        }
        #endregion

        /// <summary>
        /// Created in the constructor with a back-reference to this grid and exposed through the
        /// ItemContainerManager override; UpdateRowHeaders enumerates its realized containers.
        /// </summary>
        private AdvGridItemContainerManager _itemContainerManager;
        /// <summary>
        /// Filled in OnApplyTemplate, so it stays null until a template has been applied.
        /// </summary>
        private AdvGridHeaderCorner _headerCorner;

        public AdvGrid()
        {
            _itemContainerManager = new AdvGridItemContainerManager(this);
        }

        public AdvGridHeaderCorner HeaderCorner
        {
            get { return _headerCorner; }
            private set
            {
                _headerCorner = value;
            }
        }

        public override ItemContainerManager ItemContainerManager
        {
            get { return _itemContainerManager; }
        }

        /// <summary>
        /// Every container is an AdvGridRow tied to this grid; UpdateRowHeaders and
        /// AutoSetRowHeaderWidth cast containers and panel children to AdvGridRow, so the two must
        /// stay in step.
        /// </summary>
        protected override AdvRowControl GetContainerForItemOverride()
        {
            return new AdvGridRow(this);
        }


        #region CLR Properties

        [Browsable(true)]
        [Description("Determines whether the user is able to reorder columns using drag and drop.")]
        [Category("Behavior")]
        public bool AllowColumnReorder
        {
            get { return (bool)GetValue(AllowColumnReorderProperty); }
            // Most setters here use SetCurrentValue, which changes the effective value while
            // leaving any binding or style setter on the property in place.
            set { SetCurrentValue(AllowColumnReorderProperty, value); }
        }

        [Browsable(true)]
        [Description("Determines whether columns are automatically generated from the data. Applies only when ColumnDefinitions is null.")]
        [Category("Behavior")]
        public bool AutoGenerateColumns
        {
            get { return (bool)GetValue(AutoGenerateColumnsProperty); }
            // Uses SetValue, so assigning it replaces a binding; PopulateColumns, OnApplyTemplate
            // and OnPropertyChanged assign it through this setter.
            set { SetValue(AutoGenerateColumnsProperty, value); }
        }
        [Browsable(true)]
        [Description("Used to enable alternating column backgrounds.")]
        [Category("Behavior")]
        public int ColumnAlternationCount
        {
            get { return (int)GetValue(ColumnAlternationCountProperty); }
            set { SetCurrentValue(ColumnAlternationCountProperty, value); }
        }

        [Browsable(true)]
        [Description("Determines what happens when a column header is clicked.")]
        [Category("Behavior")]
        public ColumnHeaderClickBehavior ColumnHeaderClickBehavior
        {
            get { return (ColumnHeaderClickBehavior)GetValue(ColumnHeaderClickBehaviorProperty); }
            set { SetCurrentValue(ColumnHeaderClickBehaviorProperty, value); }
        }

        [Browsable(true)]
        [Description("Determines whether click event is raised on mouse press or release.")]
        [Category("Behavior")]
        public ClickMode ColumnHeaderClickMode
        {
            get { return (ClickMode)GetValue(ColumnHeaderClickModeProperty); }
            set { SetCurrentValue(ColumnHeaderClickModeProperty, value); }
        }
        [Browsable(true)]
        [Description("The number displayed in the row header for the first row.")]
        [Category("View")]
        public int FirstRowNumber
        {
            get { return (int)GetValue(FirstRowNumberProperty); }
            set { SetCurrentValue(FirstRowNumberProperty, value); }
        }
        [Browsable(true)]
        [Description("Determines whether the header of a row containing a selected cell should be highlighted.")]
        [Category("View")]
        public bool HighlightSelectedCellRowHeader
        {
            get { return (bool)GetValue(HighlightSelectedCellRowHeaderProperty); }
            set { SetCurrentValue(HighlightSelectedCellRowHeaderProperty, value); }
        }

        [Browsable(true)]
        [Description("Determines whether the built-in column header context menu is enabled.")]
        [Category("Behavior")]
        public bool IsContextMenuEnabled
        {
            get { return (bool)GetValue(IsContextMenuEnabledProperty); }
            set { SetCurrentValue(IsContextMenuEnabledProperty, value); }
        }
        [Browsable(true)]
        [Description("Determines whether the user can change the width of the row headers.")]
        [Category("Behavior")]
        public bool LockRowHeaderWidth
        {
            get { return (bool)GetValue(LockRowHeaderWidthProperty); }
            set { SetCurrentValue(LockRowHeaderWidthProperty, value); }
        }
        [Browsable(true)]
        [Description("Determines whether the user can change row heights.")]
        [Category("Behavior")]
        public bool LockRowHeights
        {
            get { return (bool)GetValue(LockRowHeightsProperty); }
            set { SetCurrentValue(LockRowHeightsProperty, value); }
        }
        [Browsable(true)]
        [Description("Specifies the width of the row headers. The default vaule of NaN results in auto-sizing.")]
        [Category("View")]
        public double RowHeaderWidth
        {
            get { return (double)GetValue(RowHeaderWidthProperty); }
            set { SetCurrentValue(RowHeaderWidthProperty, value); }
        }

        [Browsable(true)]
        [Description("Determines whether cells or rows or both are selectable.")]
        [Category("Behavior")]
        public AdvGridSelectionUnit SelectionUnit
        {
            get { return (AdvGridSelectionUnit)GetValue(SelectionUnitProperty); }
            // Uses SetValue like AutoGenerateColumns, so an assignment replaces any existing
            // binding.
            set { SetValue(SelectionUnitProperty, value); }
        }
        [Browsable(true)]
        [Description("Determines whether colum headers are shown.")]
        [Category("View")]
        public bool ShowColumnHeader
        {
            get { return (bool)GetValue(ShowColumnHeaderProperty); }
            set { SetCurrentValue(ShowColumnHeaderProperty, value); }
        }
        [Browsable(true)]
        [Description("Determines whether the row headers are shown.")]
        [Category("View")]
        public bool ShowRowHeaders
        {
            get { return (bool)GetValue(ShowRowHeadersProperty); }
            set { SetCurrentValue(ShowRowHeadersProperty, value); }
        }
        [Browsable(true)]
        [Description("Determines whether default row header content should contain the row's index.")]
        [Category("View")]
        public bool ShowRowNumbers
        {
            get { return (bool)GetValue(ShowRowNumbersProperty); }
            set { SetCurrentValue(ShowRowNumbersProperty, value); }
        }
        [Browsable(true)]
        [Description("Determines whether vertical grid lines are shown.")]
        [Category("View")]
        public bool ShowVerticalGridLines
        {
            get { return (bool)GetValue(ShowVerticalGridLinesProperty); }
            set { SetCurrentValue(ShowVerticalGridLinesProperty, value); }
        }
        [Browsable(true)]
        [Description("Specifies the brush used to draw vertical grid lines.")]
        [Category("View")]
        public Brush VerticalGridLineBrush
        {
            get { return (Brush)GetValue(VerticalGridLineBrushProperty); }
            set { SetCurrentValue(VerticalGridLineBrushProperty, value); }
        }

        protected internal override bool CellSelectInternal
        {
            get 
            {
                // Cell selection is on for CellOrRowHeader and Cell; every other unit turns it
                // off.
                return SelectionUnit == AdvGridSelectionUnit.CellOrRowHeader || SelectionUnit == AdvGridSelectionUnit.Cell; 
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Finds the header corner, then settles the column state: explicit definitions switch
        /// auto-generation off, otherwise columns are generated if items are already present.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Looks up the named template part first and falls back to searching the visual tree
            // when the template does not name it.
            HeaderCorner = GetTemplateChild("HeaderCorner") as AdvGridHeaderCorner;

            if(HeaderCorner == null)
            {
                HeaderCorner = this.GetFirstDescendent<AdvGridHeaderCorner>();
            }

            if (ColumnDefinitions != null)
                AutoGenerateColumns = false;
            else if (HasItems && AutoGenerateColumns)
                PopulateColumns();
        }
        #endregion

        #region Virtualization Methods

        /// <summary>
        /// Measures the base first so each row header has a current DesiredSize before the auto
        /// width is taken from it.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            Size result = base.MeasureOverride(constraint);

            // AutoSetRowHeaderWidth assigns a real number once it finds a nonzero header, so later
            // passes skip this branch and keep that width until RowHeaderWidth is set back to NaN.
            if (double.IsNaN(RowHeaderWidth))
                AutoSetRowHeaderWidth();

            return result;
        }
        #endregion

        /// <summary>
        /// Keeps column generation in step with the ItemsSource and treats any assignment of
        /// ColumnDefinitions as turning auto-generation off.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == ItemsSourceProperty)
            {
                // Before the template is applied nothing is generated here, because
                // OnApplyTemplate does that step once it runs.
                if (_IsTemplateApplied)
                {
                    if (AutoGenerateColumns)
                        PopulateColumns();
                }
            }
            else if (e.Property == ColumnDefinitionsProperty)
            {
                AutoGenerateColumns = false;
            }
        }

        /// <summary>
        /// Chooses the column source: a DataView is read from its table schema, even when it has no
        /// rows, and anything else is inspected through its first item.
        /// </summary>
        private void PopulateColumns()
        {
            if (ItemsSource is DataView)
                FormatColumns((DataView)ItemsSource);
            else if (Items.HasItems)
                GenerateColumnsFromMemberInspection(Items[0]);

            // Assigning ColumnDefinitions inside FormatColumns or
            // GenerateColumnsFromMemberInspection passes through OnPropertyChanged, which sets
            // AutoGenerateColumns to false; this line turns it back on so a later ItemsSource
            // change regenerates again.
            AutoGenerateColumns = true;
        }

        /// <summary>
        /// Builds one column per public instance property of the item's runtime type; items of
        /// other types later in the list are not inspected. For example, an item with Name and Age,
        /// where Age has DisplayName("Years"), yields headers "Name" and "Years" bound to Name and
        /// Age.
        /// </summary>
        private void GenerateColumnsFromMemberInspection(object item)
        {
            ColumnDefinitionCollection result = new ColumnDefinitionCollection();

            foreach (PropertyInfo info in item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // A property is skipped only when GetDisplayName returns null, meaning a
                // DisplayName attribute whose value is null.
                if (GetDisplayName(info) != null)
                {
                    bool isEditable = false;
                    // The EditorSettings attribute, searched with inherit set to true, both marks
                    // the cell as editable and supplies its editor settings; properties without it
                    // get read-only columns with no settings.
                    EditorSettings settings = (EditorSettings)info.GetCustomAttributes(typeof(EditorSettings), true).FirstOrDefault();
                    if (settings != null)
                        isEditable = true;

                    ColumnDefinition definition = new ColumnDefinition
                    {
                        ParentCollection = result,
                        Header = GetDisplayName(info),
                        BindingMemberPath = info.Name,
                        CellIsEditable = isEditable,
                        EditorSettings = settings
                    };

                    result.Add(definition);
                }
            }

            // When nothing qualifies, the existing ColumnDefinitions are kept rather than replaced
            // with an empty collection.
            if (result.Count > 0)
                ColumnDefinitions = result;
        }

        /// <summary>
        /// Returns the DisplayName attribute's text when one is present, including from inherited
        /// declarations, and falls back to the property name.
        /// </summary>
        private static string GetDisplayName(PropertyInfo info)
        {
            DisplayNameAttribute attribute = info.GetCustomAttributes(typeof(DisplayNameAttribute), true).FirstOrDefault() as DisplayNameAttribute;

            return attribute != null ? attribute.DisplayName : info.Name;
        }

        /// <summary>
        /// Maps each DataColumn of the view's table to a column, using Caption as the header and
        /// ColumnName as the binding path. Editor settings come from SettingsResolver by data type,
        /// and CellIsEditable keeps its ColumnDefinition default. A view without a table yields no
        /// columns.
        /// </summary>
        private void FormatColumns(DataView data)
        {
            ColumnDefinitionCollection result = new ColumnDefinitionCollection();

            if (data.Table != null)
            {
                foreach (DataColumn info in data.Table.Columns)
                {
                    ColumnDefinition definition = new ColumnDefinition
                    {
                        ParentCollection = result,
                        Header = info.Caption,
                        BindingMemberPath = info.ColumnName,
                        EditorSettings = SettingsResolver.GetSettings(info.DataType)
                    };

                    result.Add(definition);
                }
            }

            if (result.Count > 0)
                ColumnDefinitions = result;
        }

        /// <summary>
        /// Only realized rows are touched, because the enumeration covers RealizedContainers and
        /// nothing else.
        /// </summary>
        private void UpdateRowHeaders()
        {
            foreach (AdvGridRow row in ItemContainerManager.RealizedContainers)
                row.UpdateRowNumberHeader();
        }

        /// <summary>
        /// Takes the widest DesiredSize among the row headers in the panel and adds 5. For example,
        /// headers measuring 18 and 24 give 24 + 5 = 29. With no rows or only zero-width headers
        /// the property stays NaN and the next measure tries again.
        /// </summary>
        private void AutoSetRowHeaderWidth()
        {
            if (ItemsHost != null)
            {
                double maxWidth = 0;

                // The foreach casts every panel child to AdvGridRow, so the panel must contain
                // only rows.
                foreach (AdvGridRow row in ItemsHost.Children)
                {
                    if (row.HeaderControl != null)
                        maxWidth = Math.Max(maxWidth, row.HeaderControl.DesiredSize.Width);
                }

                if (maxWidth > 0)
                    RowHeaderWidth = maxWidth + 5; 
            }
        }

        protected override void OnItemsChanged(ItemsChangedRoutedEventArgs args)
        {
            base.OnItemsChanged(args);

            // Row numbers shift when items are inserted or removed, so realized headers are
            // renumbered; before the control is loaded, no renumbering is done here.
            if (IsLoaded)
                UpdateRowHeaders();
        }

        /// <summary>
        /// For each setting shared with the collection, whichever side already holds a value wins.
        /// If the collection's property is unset, Bind is called on the collection so it follows
        /// the grid; otherwise Bind is called on the grid so it follows the collection. A null new
        /// collection leaves the bindings untouched.
        /// </summary>
        protected override void PrepareColumnDefinitions(ColumnDefinitionCollection oldCollection, ColumnDefinitionCollection newCollection)
        {
            base.PrepareColumnDefinitions(oldCollection, newCollection);

            if (newCollection != null)
            {
                // Written with the condition negated but follows the same rule as the blocks
                // below: a collection that already has an alternation count drives
                // ColumnAlternationCount, and otherwise it takes the grid's value.
                if (!DependencyExtensions.IsUnsetValue(ColumnDefinitionCollection.AlternationCountProperty, newCollection, true))
                    this.Bind(ColumnAlternationCountProperty, newCollection, ColumnDefinitionCollection.AlternationCountProperty);
                else
                    newCollection.Bind(ColumnDefinitionCollection.AlternationCountProperty, this, ColumnAlternationCountProperty);

                // ShowHeader
                if (DependencyExtensions.IsUnsetValue(ColumnDefinitionCollection.ShowHeaderProperty, newCollection, true))
                    newCollection.Bind(ColumnDefinitionCollection.ShowHeaderProperty, this, ShowColumnHeaderProperty);
                else
                    this.Bind(ShowColumnHeaderProperty, newCollection, ColumnDefinitionCollection.ShowHeaderProperty);

                // ShowGridLines
                if (DependencyExtensions.IsUnsetValue(ColumnDefinitionCollection.ShowGridLinesProperty, newCollection, true))
                    newCollection.Bind(ColumnDefinitionCollection.ShowGridLinesProperty, this, ShowVerticalGridLinesProperty);
                else
                    this.Bind(ShowVerticalGridLinesProperty, newCollection, ColumnDefinitionCollection.ShowGridLinesProperty);

                // GridLineBrush
                if (DependencyExtensions.IsUnsetValue(ColumnDefinitionCollection.GridLineBrushProperty, newCollection, true))
                    newCollection.Bind(ColumnDefinitionCollection.GridLineBrushProperty, this, VerticalGridLineBrushProperty);
                else
                    this.Bind(VerticalGridLineBrushProperty, newCollection, ColumnDefinitionCollection.GridLineBrushProperty);

                // HeaderClickBehavior
                if (DependencyExtensions.IsUnsetValue(ColumnDefinitionCollection.HeaderClickBehaviorProperty, newCollection, true))
                    newCollection.Bind(ColumnDefinitionCollection.HeaderClickBehaviorProperty, this, ColumnHeaderClickBehaviorProperty);
                else
                    this.Bind(ColumnHeaderClickBehaviorProperty, newCollection, ColumnDefinitionCollection.HeaderClickBehaviorProperty);

                // HeaderClickMode
                if (DependencyExtensions.IsUnsetValue(ColumnDefinitionCollection.HeaderClickModeProperty, newCollection, true))
                    newCollection.Bind(ColumnDefinitionCollection.HeaderClickModeProperty, this, ColumnHeaderClickModeProperty);
                else
                    this.Bind(ColumnHeaderClickModeProperty, newCollection, ColumnDefinitionCollection.HeaderClickModeProperty);

                // AllowColumnReorder
                if (DependencyExtensions.IsUnsetValue(ColumnDefinitionCollection.AllowColumnReorderProperty, newCollection, true))
                    newCollection.Bind(ColumnDefinitionCollection.AllowColumnReorderProperty, this, AllowColumnReorderProperty);
                else
                    this.Bind(AllowColumnReorderProperty, newCollection, ColumnDefinitionCollection.AllowColumnReorderProperty);

                // IsContextMenuEnabled
                if (DependencyExtensions.IsUnsetValue(ColumnDefinitionCollection.IsContextMenuEnabledProperty, newCollection, true))
                    newCollection.Bind(ColumnDefinitionCollection.IsContextMenuEnabledProperty, this, IsContextMenuEnabledProperty);
                else
                    this.Bind(IsContextMenuEnabledProperty, newCollection, ColumnDefinitionCollection.IsContextMenuEnabledProperty);

            }

        }
    }
}
