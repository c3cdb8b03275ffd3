using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Spreadsheet.UI;
using GrapeCity.Wpf.SpreadSheet.CellType;
using GrapeCity.Wpf.SpreadSheet.Controls;
using GrapeCity.Wpf.SpreadSheet.Dialogs;
using GrapeCity.Wpf.SpreadSheet.FormulaControl;
using GrapeCity.Wpf.SpreadSheet.UI;
using GrapeCity.Wpf.SpreadSheet.UI.Commands;
using GrapeCity.Wpf.SpreadSheet.Views;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet.Adapters;
using Brush = System.Windows.Media.Brush;
using Reference = GrapeCity.Spreadsheet.Reference;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// The state, settings and layout of the control: its workbook, the dependency properties and
    /// routed events, the panes with their scroll bars, split bars and sheet tabs, and the new data
    /// row of a bound sheet.
    /// </summary>
    public partial class BelnoRex
    {
        #region fields

        /// <summary>
        /// Added to the import options when a file is opened, so the scroll bar offsets stored in
        /// the file are read in the control's small-change units.
        /// </summary>
        private const int SCROLLBAR_OFFSET_SMALL_CHANGE = 0x40000000;

        private WpfWorkbook _workbook;
        private SharedObjects _sharedObjects;
        private ViewMode _viewMode = ViewMode.SpreadsheetMode;
        internal bool _cellOverflow = true;
        private ShowScrollTip showScrollTip = ShowScrollTip.None;
        private Uri _documentUri;

        private SheetInfoCollection _sheets;
        private CellStyleInfoCollection _styles;
        private NameInfoCollection _names;

        internal bool _isNewRowSelected;
        internal int _newRowAnchorColumn;
        private RowData _newRowData;
        internal Reference _newRowSelection = Reference.Empty;
        private CellData _selectionCellData;
        private CellData _activeCellData;

        internal SelectionStyle _selectionStyle = SelectionStyle.Default;
        internal MergedCellSelectionPolicy _mergedCellSelectionPolicy = MergedCellSelectionPolicy.Default;
        internal DragDropMode _dragDropMode = DragDropMode.Range;
        internal AutoFitMode _autoFitMode = AutoFitMode.All;
        private bool _allowUserZoom = true;

        private ToolTip _tooltip;
        private TooltipType _tooltipType;
        private ToolTip _draggingTooltip;
        private bool _manualHandlingContextMenu;

        private IBackgroundHoverSupport _backgroundHoverSupport;
        private CellBackground _transparentHighlight;
        private double _dpiX = double.NaN;
        private SpreadSkin _spreadSkin = new SpreadSkin();

        private FrameworkElement _editingControl;
        private Worksheet _formulaBarWorksheet;
        private int _formulaBarRow = -1;
        private int _formulaBarColumn = -1;
        private GcFormulaBar _formulaBar;
        private bool? _formulaBarEnabled;
        private FormulaSelectionFeature _formulaSelectionFeature;
        private ModelessWindow _modelessWindow;
        private SelectionAdapterBase _modelessAdapter;
        private bool _allowModelessSelecting;

        private Reference _tableResizingRange = Reference.Empty;
        private Table _resizingTable;

        private Pane[,] _panes;
        private SpreadScrollBar[] _horizontalScrollBars;
        private SpreadScrollBar[] _verticalScrollBars;
        private SplitBar[] _horizontalSplitViewers;
        private SplitBar[] _verticalSplitViewers;
        private TabStrip _tabStrip;
        private GridSplitter _tabStripGridSplitter;
        private Grid _bottomGrid;
        private readonly UIElementCollection _children;

        private bool _suspendLayout;
        private bool _painting;
        private bool _pendingShowActiveSheet;
        private bool _postponeShowActiveSheet;
        private int _remainingMouseWheelDelta;
        private readonly SpreadCommandManager _spreadCommandManager;

        /// <summary>
        /// The layout of the active sheet; made when asked for and dropped whenever the view is
        /// invalidated.
        /// </summary>
        private LayoutData _spreadLayout;

        /// <summary>
        /// Message of the last failed edit, shown by the data-validation layer; null when none.
        /// </summary>
        internal string editErrorException;
        internal bool isEditingError;

        #endregion

        static BelnoRex()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BelnoRex), new FrameworkPropertyMetadata(typeof(BelnoRex)));
            FocusableProperty.OverrideMetadata(typeof(BelnoRex), new FrameworkPropertyMetadata(true));
        }

        /// <summary>
        /// Creates the control with a new workbook of one sheet.
        /// </summary>
        public BelnoRex()
        {
            _children = new UIElementCollection(this, this);
            _sharedObjects = new SharedObjects(this);
            _spreadCommandManager = new SpreadCommandManager(this);
            _formulaSelectionFeature = new FormulaSelectionFeature(this);
            ClipToBounds = true;
            InitializeWorkbook();
            _spreadCommandManager.InitializeNormalInputBinding();
        }

        /// <summary>
        /// Gives the control a new workbook set with one workbook, as a new control has.
        /// </summary>
        private void InitializeWorkbook()
        {
            WorkbookSet workbookSet = _workbook != null ? _workbook.WorkbookSet : WpfFactory.CreateWorkbookSet(CultureInfo.CurrentCulture);
            if (workbookSet.UIManager == null)
            {
                workbookSet.UIManager = new WpfUIManager();
            }
            if (_workbook != null)
            {
                _workbook.Close();
            }
            WorkbookInternal = (WpfWorkbook)workbookSet.Workbooks.Add();
        }

        #region children

        /// <summary>
        /// The elements the control shows: panes, scroll bars, split bars, the sheet tabs and, while
        /// its pane is not shown, the cell editor.
        /// </summary>
        internal UIElementCollection Children => _children;

        protected override int VisualChildrenCount => base.VisualChildrenCount + _children.Count;

        protected override Visual GetVisualChild(int index)
        {
            int baseCount = base.VisualChildrenCount;
            return index < baseCount ? base.GetVisualChild(index) : _children[index - baseCount];
        }

        #endregion

        #region state

        internal bool ControlsCreated => _panes != null;

        internal bool IsEditing => _editingControl != null;

        /// <summary>
        /// Whether a formula is being edited with its reference being picked on the sheet.
        /// </summary>
        internal bool IsFormulaSelecting => (IsEditing || IsModelessSelecting) && _formulaSelectionFeature.IsInputingRangeRef;

        internal ProcessingAction ProcessingAction { get; set; }

        internal bool IsProcessing => ProcessingAction != ProcessingAction.None;

        /// <summary>
        /// While set, invalidations are only recorded (RequiredUpdateView) and done when it is
        /// cleared through UpdateView.
        /// </summary>
        internal bool PostponeUpdateView { get; set; }

        internal bool RequiredUpdateView { get; set; }

        internal bool RequireUpdateLayout { get; set; }

        /// <summary>
        /// Whether the selection is painted; a control that shows only the print layout paints none.
        /// </summary>
        internal bool IsDisplaySelection => _viewMode != ViewMode.Print;

        internal bool IsDropDownOpened => _editingControl is IAllowDropDownElement dropDown && dropDown.IsDropDownOpened;

        internal SpreadSkin SpreadSkin => _spreadSkin;

        internal GcFormulaBar FormulaBar
        {
            get => _formulaBar;
            set
            {
                _formulaBar = value;
                value?.UpdateCellText();
            }
        }

        /// <summary>
        /// The references picked for the formula being edited, painted on the sheet.
        /// </summary>
        internal List<Reference> FormulaChoosingRanges => _formulaSelectionFeature.FormulaChoosingRanges;

        /// <summary>
        /// Where a dragged range would land, or null while nothing is dragged.
        /// </summary>
        internal DraggingBorderInfo DraggingBorderInfo { get; set; }

        internal FormatCellsTabs FormatCellsRecentTab { get; set; } = FormatCellsTabs.Number;

        /// <summary>
        /// Gets or sets whether the user may scroll the panes sideways.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool HorizontalScrollable { get; set; } = true;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool VerticalScrollable { get; set; } = true;

        internal ViewEngine ViewEngine { get; } = new SpreadsheetViewEngine();

        /// <summary>
        /// Scrolls panes while a drag holds the mouse beyond their edges.
        /// </summary>
        internal AutoScrollManager AutoScrollManager => _autoScrollManager ?? (_autoScrollManager = new AutoScrollManager(this));

        private AutoScrollManager _autoScrollManager;

        internal LayoutData LayoutData
        {
            get
            {
                if (_printingLayoutData != null)
                {
                    return _printingLayoutData;
                }
                LayoutData layout = _spreadLayout;
                Worksheet sheet = ActiveSheet;
                if (layout == null || layout.Worksheet != sheet)
                {
                    _spreadLayout = layout = new LayoutData(sheet, sheet.View.ZoomScale, double.MaxValue);
                }
                return layout;
            }
        }

        internal int RowViewportCount => _panes == null ? 0 : _panes.GetLength(0);

        internal int ColumnViewportCount => _panes == null ? 0 : _panes.GetLength(1);

        internal SpreadsheetPane GetPane(int paneRow, int paneColumn)
        {
            Pane[,] panes = _panes;
            if (panes == null || paneRow < 0 || paneColumn < 0 || paneRow >= panes.GetLength(0) || paneColumn >= panes.GetLength(1))
            {
                return null;
            }
            return panes[paneRow, paneColumn] as SpreadsheetPane;
        }

        /// <summary>
        /// The brush of the workbook's normal style fill; null when the normal style has no fill.
        /// </summary>
        internal Brush NormalStyleBrush
        {
            get
            {
                Fill fill = WorkbookInternal.Styles.NormalStyle.Fill;
                return fill.IsEmpty() || fill.IsNoFill() ? null : _sharedObjects.GetBrush(ref fill);
            }
        }

        #endregion

        #region dependency properties

        public static readonly DependencyProperty ShowHorizontalScroll_Property = DependencyProperty.Register(
            nameof(ShowHorizontalScroll), typeof(bool?), typeof(BelnoRex), new PropertyMetadata(null, OnLayoutPropertyChanged));

        public static readonly DependencyProperty ShowVerticalScroll_Property = DependencyProperty.Register(
            nameof(ShowVerticalScroll), typeof(bool?), typeof(BelnoRex), new PropertyMetadata(null, OnLayoutPropertyChanged));

        public static readonly DependencyProperty ShowSheetTabs_Property = DependencyProperty.Register(
            nameof(ShowSheetTabs), typeof(bool?), typeof(BelnoRex), new PropertyMetadata(null, OnLayoutPropertyChanged));

        public static readonly DependencyProperty MergedCellSelectionPolicy_Property = DependencyProperty.Register(
            nameof(MergedCellSelectionPolicy), typeof(MergedCellSelectionPolicy), typeof(BelnoRex),
            new PropertyMetadata(MergedCellSelectionPolicy.Default, (d, e) => ((BelnoRex)d).OnSettingChanged(e)));

        public static readonly DependencyProperty DragDropMode_Property = DependencyProperty.Register(
            nameof(DragDropMode), typeof(DragDropMode), typeof(BelnoRex),
            new PropertyMetadata(DragDropMode.Range, (d, e) => ((BelnoRex)d).OnSettingChanged(e)));

        public static readonly DependencyProperty AutoFitMode_Property = DependencyProperty.Register(
            nameof(AutoFitMode), typeof(AutoFitMode), typeof(BelnoRex),
            new PropertyMetadata(AutoFitMode.All, (d, e) => ((BelnoRex)d).OnSettingChanged(e)));

        public static readonly DependencyProperty HorizontalScrollMode_Property = DependencyProperty.Register(
            nameof(HorizontalScrollMode), typeof(HorizontalScrollMode), typeof(BelnoRex), new PropertyMetadata(HorizontalScrollMode.Default));

        public static readonly DependencyProperty HorizontalScrollBarSmallChange_Property = DependencyProperty.Register(
            nameof(HorizontalScrollBarSmallChange), typeof(int), typeof(BelnoRex), new PropertyMetadata(16, OnLayoutPropertyChanged));

        public static readonly DependencyProperty VerticalScrollMode_Property = DependencyProperty.Register(
            nameof(VerticalScrollMode), typeof(VerticalScrollMode), typeof(BelnoRex), new PropertyMetadata(VerticalScrollMode.Default));

        public static readonly DependencyProperty VerticalScrollBarSmallChange_Property = DependencyProperty.Register(
            nameof(VerticalScrollBarSmallChange), typeof(int), typeof(BelnoRex), new PropertyMetadata(16, OnLayoutPropertyChanged));

        public static readonly DependencyProperty SelectionStyle_Property = DependencyProperty.Register(
            nameof(SelectionStyle), typeof(SelectionStyle), typeof(BelnoRex),
            new PropertyMetadata(SelectionStyle.Default, (d, e) => ((BelnoRex)d).OnSettingChanged(e)));

        public static readonly DependencyProperty ActiveCellBackground_Property = DependencyProperty.Register(
            nameof(ActiveCellBackground), typeof(Brush), typeof(BelnoRex), new PropertyMetadata(null, OnViewPropertyChanged));

        public static readonly DependencyProperty SelectionBackground_Property = DependencyProperty.Register(
            nameof(SelectionBackground), typeof(Brush), typeof(BelnoRex),
            new PropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromArgb(0x33, 0x21, 0x73, 0x46)), OnViewPropertyChanged));

        public static readonly DependencyProperty HoverCellBackground_Property = DependencyProperty.Register(
            nameof(HoverCellBackground), typeof(Brush), typeof(BelnoRex), new PropertyMetadata(null, OnViewPropertyChanged));

        public static readonly DependencyProperty AllowUserZoom_Property = DependencyProperty.Register(
            nameof(AllowUserZoom), typeof(bool), typeof(BelnoRex),
            new PropertyMetadata(true, (d, e) => ((BelnoRex)d)._allowUserZoom = (bool)e.NewValue));

        public static readonly DependencyProperty DataValidationTemplate_Property = DependencyProperty.Register(
            nameof(DataValidationTemplate), typeof(ControlTemplate), typeof(BelnoRex), new PropertyMetadata(null, OnViewPropertyChanged));

        public static readonly DependencyProperty DataValidationStyle_Property = DependencyProperty.Register(
            nameof(DataValidationStyle), typeof(System.Windows.Style), typeof(BelnoRex), new PropertyMetadata(null, OnViewPropertyChanged));

        private static void OnLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BelnoRex)d).Invalidate(true, false);
        }

        private static void OnViewPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var spread = (BelnoRex)d;
            spread._selectionCellData = spread._activeCellData = null;
            spread.Invalidate(true, false);
        }

        /// <summary>
        /// Keeps the fields the painting code reads in step with their properties.
        /// </summary>
        private void OnSettingChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == SelectionStyle_Property)
            {
                _selectionStyle = (SelectionStyle)e.NewValue;
            }
            else if (e.Property == MergedCellSelectionPolicy_Property)
            {
                _mergedCellSelectionPolicy = (MergedCellSelectionPolicy)e.NewValue;
            }
            else if (e.Property == DragDropMode_Property)
            {
                _dragDropMode = (DragDropMode)e.NewValue;
            }
            else if (e.Property == AutoFitMode_Property)
            {
                _autoFitMode = (AutoFitMode)e.NewValue;
            }
            Invalidate(true, false);
        }

        public MergedCellSelectionPolicy MergedCellSelectionPolicy
        {
            get => (MergedCellSelectionPolicy)GetValue(MergedCellSelectionPolicy_Property);
            set => SetValue(MergedCellSelectionPolicy_Property, value);
        }

        public DragDropMode DragDropMode
        {
            get => (DragDropMode)GetValue(DragDropMode_Property);
            set => SetValue(DragDropMode_Property, value);
        }

        public AutoFitMode AutoFitMode
        {
            get => (AutoFitMode)GetValue(AutoFitMode_Property);
            set => SetValue(AutoFitMode_Property, value);
        }

        public HorizontalScrollMode HorizontalScrollMode
        {
            get => (HorizontalScrollMode)GetValue(HorizontalScrollMode_Property);
            set => SetValue(HorizontalScrollMode_Property, value);
        }

        public int HorizontalScrollBarSmallChange
        {
            get => (int)GetValue(HorizontalScrollBarSmallChange_Property);
            set => SetValue(HorizontalScrollBarSmallChange_Property, value);
        }

        public VerticalScrollMode VerticalScrollMode
        {
            get => (VerticalScrollMode)GetValue(VerticalScrollMode_Property);
            set => SetValue(VerticalScrollMode_Property, value);
        }

        public int VerticalScrollBarSmallChange
        {
            get => (int)GetValue(VerticalScrollBarSmallChange_Property);
            set => SetValue(VerticalScrollBarSmallChange_Property, value);
        }

        public SelectionStyle SelectionStyle
        {
            get => (SelectionStyle)GetValue(SelectionStyle_Property);
            set => SetValue(SelectionStyle_Property, value);
        }

        public Brush ActiveCellBackground
        {
            get => (Brush)GetValue(ActiveCellBackground_Property);
            set => SetValue(ActiveCellBackground_Property, value);
        }

        public Brush HoverCellBackground
        {
            get => (Brush)GetValue(HoverCellBackground_Property);
            set => SetValue(HoverCellBackground_Property, value);
        }

        public bool AllowUserZoom
        {
            get => (bool)GetValue(AllowUserZoom_Property);
            set => SetValue(AllowUserZoom_Property, value);
        }

        public ControlTemplate DataValidationTemplate
        {
            get => (ControlTemplate)GetValue(DataValidationTemplate_Property);
            set => SetValue(DataValidationTemplate_Property, value);
        }

        public System.Windows.Style DataValidationStyle
        {
            get => (System.Windows.Style)GetValue(DataValidationStyle_Property);
            set => SetValue(DataValidationStyle_Property, value);
        }

        #endregion

        #region routed events

        public static readonly RoutedEvent DataItemCreatedEvent = EventManager.RegisterRoutedEvent(
            nameof(DataItemCreated), RoutingStrategy.Bubble, typeof(DataItemCreatedEventHandler), typeof(BelnoRex));

        public static readonly RoutedEvent BeforeRightClickEvent = EventManager.RegisterRoutedEvent(
            nameof(BeforeRightClick), RoutingStrategy.Bubble, typeof(BeforeRightClickEventHandler), typeof(BelnoRex));

        public static readonly RoutedEvent EnterCellEvent = EventManager.RegisterRoutedEvent(
            nameof(EnterCell), RoutingStrategy.Bubble, typeof(EventHandler<EnterCellEventArgs>), typeof(BelnoRex));

        public static readonly RoutedEvent LeaveCellEvent = EventManager.RegisterRoutedEvent(
            nameof(LeaveCell), RoutingStrategy.Bubble, typeof(EventHandler<LeaveCellEventArgs>), typeof(BelnoRex));

        #endregion

        #region new data row

        internal bool IsNewRowSelected
        {
            get => _isNewRowSelected;
            set
            {
                if (_isNewRowSelected != value)
                {
                    _isNewRowSelected = value;
                    if (!value)
                    {
                        _newRowSelection = Reference.Empty;
                    }
                    InvalidateNewDataRowSelection();
                }
            }
        }

        /// <summary>
        /// The height of the new data row of a sheet at the current zoom.
        /// </summary>
        internal double GetNewRowHeight(Worksheet worksheet)
        {
            return Math.Round(worksheet.LayoutManager.GetRowHeight(-1) * worksheet.View.ZoomScale / 100d, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// The data typed into a column of the new data row of the active sheet; with create, an
        /// empty cell is made when there is none yet.
        /// </summary>
        internal CellData GetNewRowCellData(int column, bool create)
        {
            RowData data = _newRowData;
            CellData cellData = GetNewRowCellData(column, create, ref data, ActiveSheet);
            _newRowData = data;
            return cellData;
        }

        internal CellData GetNewRowCellData(int column, bool create, ref RowData newRowData, Worksheet worksheet)
        {
            CellData cellData = newRowData?[column];
            if (cellData == null && create)
            {
                if (newRowData == null)
                {
                    newRowData = new RowData(worksheet.ColumnCount);
                }
                cellData = LayoutData.CreateCellDataFromModelIndexes(worksheet, column, true);
                newRowData[column] = cellData;
            }
            return cellData;
        }

        /// <summary>
        /// Puts an edit into columns column..column2 of the new data row.
        /// </summary>
        internal void SetNewRowCellData(int column, int column2, EditingData data)
        {
            for (int c = column; c <= column2; c++)
            {
                if (data.Value != null || !string.IsNullOrEmpty(data.Formula))
                {
                    CellData cellData = GetNewRowCellData(c, true);
                    cellData.Value = data.Value;
                    cellData.Formula = data.Formula;
                }
                else if (_newRowData != null)
                {
                    _newRowData[c] = null;
                }
            }
            Invalidate(ActiveSheet, Viewport.NewRowIndex, column, Viewport.NewRowIndex, column2, false, ActionCategory.Data);
        }

        /// <summary>
        /// The data painted for an empty selected cell: the selection (or active cell) background
        /// over the normal style; null when the selection has no background.
        /// </summary>
        internal CellData GetSelectionData(bool isAnchor)
        {
            Brush brush = isAnchor ? ActiveCellBackground : SelectionBackground;
            if (brush == null)
            {
                return null;
            }
            ref CellData cached = ref isAnchor ? ref _activeCellData : ref _selectionCellData;
            if (cached == null)
            {
                Worksheet sheet = ActiveSheet;
                var data = new CellData();
                data.CellFormatInternal.Format = sheet.Workbook.Styles.NormalStyle;
                int zoom = sheet.View.ZoomScale;
                if (zoom != 100)
                {
                    data.CellFormatInternal.Format.ScaleFont(zoom / 100d);
                }
                data.OverrideBackground = brush;
                cached = data;
            }
            return cached;
        }

        /// <summary>
        /// Repaints the new data row's selection.
        /// </summary>
        internal void InvalidateNewDataRowSelection()
        {
            if (ControlsCreated && ActiveSheet != null && ActiveSheet.IsBindingData())
            {
                InvalidateSelections(false);
            }
        }

        /// <summary>
        /// Leaves the new data row when the sheet's selection moved onto real cells.
        /// </summary>
        internal void CheckNewDataRowSelectionChanged()
        {
            if (_isNewRowSelected && !ActiveSheet.IsBindingData())
            {
                IsNewRowSelected = false;
            }
        }

        #endregion

        #region invalidation

        /// <summary>
        /// Lays the panes out again (sizes of rows or columns changed).
        /// </summary>
        internal void InvalidateLayout()
        {
            if (PostponeUpdateView)
            {
                RequireUpdateLayout = true;
                return;
            }
            _spreadLayout = null;
            if (ControlsCreated)
            {
                ForEachPane(pane => pane.Refresh());
            }
            InvalidateMeasure();
            InvalidateArrange();
        }

        /// <summary>
        /// Repaints the selection of every pane and its headers; includeRanges also drops the
        /// cached selection cell data, so changed selection brushes show.
        /// </summary>
        internal void InvalidateSelections(bool includeRanges)
        {
            if (!ControlsCreated)
            {
                return;
            }
            if (includeRanges)
            {
                _selectionCellData = _activeCellData = null;
            }
            ForEachPane(pane =>
            {
                pane.Viewport.SelectionLayer?.Refresh();
                // Headers mark the selected rows and columns, so they follow the selection.
                pane._columnHeader?.HeaderSelectionLayer?.Refresh();
                pane._rowHeader?.HeaderSelectionLayer?.Refresh();
            });
        }

        /// <summary>
        /// Repaints the selection while a range is dragged, so the drop place shows.
        /// </summary>
        internal void InvalidateSelections4DragDrop()
        {
            InvalidateSelections(true);
        }

        /// <summary>
        /// Repaints where dragged columns (isColumn) or rows would be dropped: the headers' drop
        /// marks and the selection layers that draw the drop line.
        /// </summary>
        internal void InvalidateDragDropIndicator(bool isColumn)
        {
            if (!ControlsCreated)
            {
                return;
            }
            ForEachPane(pane =>
            {
                HeaderViewport header = isColumn ? pane._columnHeader : pane._rowHeader;
                header?.DragDropRowColumnLayer?.InvalidateMeasure();
                header?.DragDropRowColumnLayer?.InvalidateVisual();
                pane.Viewport.SelectionLayer?.InvalidateMeasure();
            });
        }

        /// <summary>
        /// Ends postponing: does the invalidation that was recorded meanwhile.
        /// </summary>
        internal void UpdateView(bool force)
        {
            PostponeUpdateView = false;
            if (force || RequiredUpdateView)
            {
                Invalidate(true, _postponeShowActiveSheet);
            }
            else if (RequireUpdateLayout)
            {
                RequireUpdateLayout = false;
                InvalidateLayout();
            }
        }

        private void ForEachPane(Action<SpreadsheetPane> action)
        {
            for (int r = 0; r < RowViewportCount; r++)
            {
                for (int c = 0; c < ColumnViewportCount; c++)
                {
                    SpreadsheetPane pane = GetPane(r, c);
                    if (pane != null)
                    {
                        action(pane);
                    }
                }
            }
        }

        /// <summary>
        /// Repaints after the workbook theme changed: cached brushes and cell data go.
        /// </summary>
        internal void OnThemeChanged()
        {
            UpdateThemeSettings();
            Invalidate(true, false);
        }

        private void UpdateThemeSettings()
        {
            _sharedObjects?.Clear();
            _selectionCellData = _activeCellData = null;
            _spreadLayout = null;
        }

        /// <summary>
        /// Occurs when a shape or chart is added, removed, moved, sized, changed, selected or
        /// unselected; the sender is the sheet it is on.
        /// </summary>
        public event EventHandler<GrapeCity.Spreadsheet.Drawing.ShapeEventArgs> ShapeChanged;

        internal void WpfUIManager_ShapeChanged(GrapeCity.Spreadsheet.Drawing.ShapeEventArgs e)
        {
            if (ControlsCreated)
            {
                ForEachPane(pane => pane.Viewport.ShapesLayer?.Refresh());
                // A removed object may have been the selected one, which hid the cell selection.
                if (e.Type == GrapeCity.Spreadsheet.Drawing.ShapeChangeType.Delete)
                {
                    InvalidateSelections(false);
                }
            }
            var drawing = e.Shape.Root.WorksheetDrawing;
            ShapeChanged?.Invoke(drawing == null ? null : drawing.Worksheet, e);
        }

        #endregion

        #region clipboard

        /// <summary>
        /// Shows that a range of a sheet is being copied (or cut): the workbook keeps the copied
        /// ranges and the selection layer draws their moving border from them, so no processing
        /// state is kept and other input goes on.
        /// </summary>
        internal void StartClipboardCopyingWorksheet(Worksheet worksheet, Reference range, bool cutting)
        {
            InvalidateSelections(false);
        }

        /// <summary>
        /// Ends copying; with clearClipboard the workbook set forgets the copied workbook too, so
        /// nothing is pasted from it any more.
        /// </summary>
        internal void StopClipboardCopyingWorksheet(bool clearClipboard)
        {
            WorkbookSet workbookSet = WorkbookInternal?.WorkbookSet;
            if (workbookSet == null)
            {
                return;
            }
            if (clearClipboard && workbookSet.CopyingWorkbook == WorkbookInternal)
            {
                workbookSet.CopyingWorkbook = null;
            }
            InvalidateSelections(false);
        }

        #endregion

        #region editing

        /// <summary>
        /// Stops editing as the range-dragging code asks: isCanceled drops the edit, releaseFocus
        /// leaves the keyboard focus where it is. forceExitEditingMode and addHistory are taken as
        /// given by the edit command, which always records the change.
        /// </summary>
        internal StopEditingResult StopCellEditing(bool forceExitEditingMode, bool releaseFocus, bool isCanceled, bool addHistory)
        {
            return StopCellEditing(moveActiveCell: false, cancel: isCanceled, changeSelections: false, arrayFormula: false,
                takeFocus: !releaseFocus, stopWithoutEditing: forceExitEditingMode && !IsEditing, triggerVolatileCells: true);
        }

        /// <summary>
        /// Gets whether a sheet tab is being renamed.
        /// </summary>
        internal bool IsSheetTabEditing => _tabStrip != null && _tabStrip.IsEditing;

        #endregion

        #region extensions

        /// <summary>
        /// Extensions that applications register for keys found in saved files.
        /// </summary>
        private static readonly Dictionary<Guid, Func<BelnoRex, object>> _extensionFactories = new Dictionary<Guid, Func<BelnoRex, object>>();

        /// <summary>
        /// Registers how to make the extension stored under key.
        /// </summary>
        internal static void RegisterExtension(Guid key, Func<BelnoRex, object> factory)
        {
            lock (_extensionFactories)
            {
                _extensionFactories[key] = factory;
            }
        }

        /// <summary>
        /// The extension registered for key, made for the control; null when none is registered.
        /// </summary>
        internal static object ResolveExtension(BelnoRex spread, Guid key)
        {
            Func<BelnoRex, object> factory;
            lock (_extensionFactories)
            {
                _extensionFactories.TryGetValue(key, out factory);
            }
            return factory?.Invoke(spread);
        }

        #endregion

        #region adorners

        /// <summary>
        /// A resizing guide line goes where its X, Y, Width and Height say.
        /// </summary>
        Rect GenericAdorner<ResizingLine>.IAdornerLayout.GetAdornerElementBounds(ResizingLine element)
        {
            return new Rect(element.X, element.Y, element.Width, element.Height);
        }

        #endregion
    }
}
