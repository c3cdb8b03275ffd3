/*
 * Drives a WPF dialog page that either inserts a new chart into the spreadsheet control's active
 * sheet or changes the type of an existing chart, showing live previews while the user picks. The
 * constructor builds an offscreen copy of the workbook, keeps only the relevant chart in it, and
 * preselects the category and subtype that match the starting chart type. Picking a subtype
 * rebuilds small preview copies, one per plot direction; combo choices fill a per-series grid
 * whose edits rebuild a single preview through chart commands. Execute then turns the selection
 * into one ChartCommand run on the real workbook. The _internalChanging flag must be set around
 * every programmatic selection change so the selection handlers do not re-enter.
 */
using GrapeCity.Drawing;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Charts;
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Spreadsheet.Drawing;
using GrapeCity.Spreadsheet.IO;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Wpf.SpreadSheet.Controls;
using GrapeCity.Wpf.SpreadSheet.UI;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// Interaction logic for InsertChart.xaml
    /// </summary>
    internal partial class InsertChart : System.Windows.Controls.UserControl, IDialogControl
    {
        /// <summary>
        /// Live spreadsheet control the dialog works on. Execute runs its commands against this
        /// control's workbook, and every preview takes its theme from it.
        /// </summary>
        private BelnoRex _spread;
        /// <summary>
        /// Offscreen working copy of the workbook that holds the chart being designed. Each preview
        /// shown to the user is a further copy of this one, so edits made to a preview do not reach
        /// it. It becomes null if building the starting combo preview fails.
        /// </summary>
        private BelnoRex _spreadPreview;
        /// <summary>
        /// Host window, set in AttachToDialogWindow. It is closed when building a preview throws,
        /// and its OK handler is reused for double-clicks on a preview.
        /// </summary>
        private ModelessWindow _designerDialog;
        /// <summary>
        /// In insert mode this is the chart that InitChart added to _spreadPreview, or the combo
        /// preset's chart. In change mode it is the caller's chart on the live sheet, which Execute
        /// passes to ChangeChartType.
        /// </summary>
        private IChart _activeChart;
        /// <summary>
        /// Set only by InitChart, so it stays false when the dialog opens on an existing chart. It
        /// chooses between AddChart and ChangeChartType in Execute, and it chooses the window
        /// title.
        /// </summary>
        private bool _isInsert;
        /// <summary>
        /// False until the first preview copy exists. While it is false, CreateSpreadPreview
        /// serializes the workbook through an OpenXML stream; afterwards it copies worksheets
        /// directly.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// Re-entrancy guard. It is set while code changes list selections, gallery picks or
        /// checkboxes itself, so the matching event handlers return early instead of rebuilding
        /// previews a second time.
        /// </summary>
        private bool _internalChanging;

        /// <summary>
        /// Negates a bool in both directions. It is used to enable the OK button only while the
        /// error note is hidden.
        /// </summary>
        private class InvertedBoolConverter : IValueConverter {
            public object Convert(
                object value, Type targetType, object parameter, CultureInfo culture)
            {
                return !(bool)value;
            }

            public object ConvertBack(
                object value, Type targetType, object parameter, CultureInfo culture)
            {
                return !(bool)value;
            }
        }

        /// <summary>
        /// Builds the preview workbook and preselects the UI for the given chart, or for chartType
        /// when chart is null. The combo category is enabled only for a new chart or for a chart
        /// that ChartSelectDataSource.IsChartEx rejects. Selecting a category index fires
        /// lsbCharts_SelectionChanged, which loads that category's subtypes. Selecting the subtype
        /// then fires ChartTypes_SelectionChanged, which builds the variant previews, so the
        /// selection steps at the end must come after _spreadPreview is ready.
        /// </summary>
        public InsertChart(BelnoRex spread, IChart chart = null, ChartType chartType = ChartType.ClusteredColumn)
        {
            InitializeComponent();
            this._spread = spread;
            CreateListBoxCharts(chart == null || !ChartSelectDataSource.IsChartEx(chart));
            _activeChart = chart;
            // isLoaded is still false here, so this first copy goes through an OpenXML round trip
            // of the whole workbook.
            _spreadPreview = CreateSpreadPreview(spread);
            bool isNewChart = _activeChart == null;
            bool previewFailed = false;
            if (isNewChart) {
                // Replaces every shape in the copy with one new chart built from the current
                // selection. A combo starts as a clustered column chart.
                InitChart(chartType);
                isLoaded = true;
                if (chartType == ChartType.Combo) {
                    // A new combo starts as the column-and-line preset. That preset needs at least
                    // two series; with fewer it returns null, the note appears instead, and the
                    // labels below are left unset.
                    _spreadPreview = CreateSpreadPreviewColumnLine();
                    if (_spreadPreview == null) {
                        ShowError(chartType, "");
                        previewFailed = true;
                    } else {
                        this.lsbChartTypesSub.Visibility = Visibility.Collapsed;
                        this.gridCombo.Visibility = Visibility.Visible;
                        this.lblOptions.Visibility = Visibility.Visible;
                        // The preset's chart becomes the active chart, so later combo edits and
                        // Execute read its series.
                        this._activeChart = _spreadPreview.Workbook.ActiveSheet.ChartObjects[0].Chart;
                    }
                }
            } else {
                // Edit mode: the copy holds every shape of the sheet. The loop runs from the last
                // index down, so deleting a shape never shifts one not yet visited. Every shape
                // except the chart frame whose name matches the edited chart is deleted, and that
                // chart is moved to the corner and stretched over the whole preview.
                int shapesCount = _spreadPreview.Workbook.ActiveSheet.Shapes.Count;
                IShapes shapes = _spreadPreview.Workbook.ActiveSheet.Shapes;
                string chartName = ((ChartObject)this._activeChart).Name;
                for (int i = shapesCount - 1; i >= 0; i--) {
                    if (shapes[i].Type == ShapeType.GraphicFrame) {
                        GraphicFrame frame = shapes[i] as GraphicFrame;
                        if (frame != null) {
                            ChartObject chartObject = frame.GraphicObject as ChartObject;
                            if (chartObject != null && chartObject.Name == chartName) {
                                chartObject.Left = 0;
                                chartObject.Top = 0;
                                chartObject.Width = _spreadPreview.Width;
                                chartObject.Height = _spreadPreview.Height;
                                // isLoaded is set inside the loop, so it becomes true only when
                                // the sheet has at least one shape.
                                isLoaded = true;
                                continue;
                            }
                        }
                    }
                    shapes[i].Delete();
                    isLoaded = true;
                }
                if (chartType == ChartType.Combo) {
                    this.lsbChartTypesSub.Visibility = Visibility.Collapsed;
                    this.gridCombo.Visibility = Visibility.Visible;
                    this.lblOptions.Visibility = Visibility.Visible;
                }
                // Only the edit path hosts the trimmed copy directly. Everywhere else,
                // SpreadPreview.Content is set by ShowPreviewControl.
                this.SpreadPreview.Content = _spreadPreview;
            }
            if (!previewFailed) {
                this.lblSeriesName.Content = this.resourceManager.GetString("Custom.SeriesName");
                this.lblChartType.Content = this.resourceManager.GetString("Custom.ChartType");
                this.lblSecondaryAxis.Content = this.resourceManager.GetString("Custom.SecondaryAxis");
            }
            // Maps the type to its category row. The indices follow the order of the names list in
            // CreateListBoxCharts; for example, any stock type selects row 6.
            switch (chartType) {
                case ChartType.Column3D:
                case ChartType.ClusteredColumn3D:
                case ChartType.StackedColumn3D:
                case ChartType.StackedColumn3D100:
                case ChartType.ClusteredColumn:
                case ChartType.StackedColumn:
                case ChartType.StackedColumn100:
                case ChartType.ConeColumn:
                case ChartType.ClusteredConeColumn:
                case ChartType.StackedConeColumn:
                case ChartType.StackedConeColumn100:
                case ChartType.CylinderColumn:
                case ChartType.ClusteredCylinderColumn:
                case ChartType.StackedCylinderColumn:
                case ChartType.StackedCylinderColumn100:
                case ChartType.PyramidColumn:
                case ChartType.ClusteredPyramidColumn:
                case ChartType.StackedPyramidColumn:
                case ChartType.StackedPyramidColumn100:
                    this.lsbCharts.SelectedIndex = 0;
                    break;
                case ChartType.Line3D:
                case ChartType.Line:
                case ChartType.LineWithMarkers:
                case ChartType.StackedLineWithMarkers:
                case ChartType.StackedLineWithMarkers100:
                case ChartType.StackedLine:
                case ChartType.StackedLine100:
                    this.lsbCharts.SelectedIndex = 1;
                    break;
                case ChartType.Pie3D:
                case ChartType.Pie3DExploded:
                case ChartType.BarOfPie:
                case ChartType.Doughnut:
                case ChartType.DoughnutExploded:
                case ChartType.Pie:
                case ChartType.PieExploded:
                case ChartType.PieOfPie:
                    this.lsbCharts.SelectedIndex = 2;
                    break;
                case ChartType.ClusteredBar3D:
                case ChartType.StackedBar3D:
                case ChartType.StackedBar3D100:
                case ChartType.ClusteredBar:
                case ChartType.StackedBar:
                case ChartType.StackedBar100:
                case ChartType.ClusteredConeBar:
                case ChartType.StackedConeBar:
                case ChartType.StackedConeBar100:
                case ChartType.ClusteredCylinderBar:
                case ChartType.StackedCylinderBar:
                case ChartType.StackedCylinderBar100:
                case ChartType.ClusteredPyramidBar:
                case ChartType.StackedPyramidBar:
                case ChartType.StackedPyramidBar100:
                    this.lsbCharts.SelectedIndex = 3;
                    break;
                case ChartType.Area:
                case ChartType.Area3D:
                case ChartType.StackedArea:
                case ChartType.StackedArea100:
                case ChartType.StackedArea3D:
                case ChartType.StackedArea3D100:
                    this.lsbCharts.SelectedIndex = 4;
                    break;
                case ChartType.XYScatter:
                case ChartType.Bubble:
                case ChartType.Bubble3D:
                case ChartType.XYScatterLines:
                case ChartType.XYScatterLinesNoMarkers:
                case ChartType.XYScatterSmooth:
                case ChartType.XYScatterSmoothNoMarkers:
                    this.lsbCharts.SelectedIndex = 5;
                    break;
                case ChartType.StockHLC:
                case ChartType.StockOHLC:
                case ChartType.StockVHLC:
                case ChartType.StockVOHLC:
                    this.lsbCharts.SelectedIndex = 6;
                    break;
                case ChartType.Surface3D:
                case ChartType.SurfaceTopView:
                case ChartType.SurfaceTopViewWireframe:
                case ChartType.SurfaceWireframe:
                    this.lsbCharts.SelectedIndex = 7;
                    break;
                case ChartType.Radar:
                case ChartType.RadarMarkers:
                case ChartType.RadarFilled:
                    this.lsbCharts.SelectedIndex = 8;
                    break;
                case ChartType.Treemap:
                    this.lsbCharts.SelectedIndex = 9;
                    break;
                case ChartType.Sunburst:
                    this.lsbCharts.SelectedIndex = 10;
                    break;
                case ChartType.Histogram:
                case ChartType.Pareto:
                    this.lsbCharts.SelectedIndex = 11;
                    break;
                case ChartType.BoxAndWhisker:
                    this.lsbCharts.SelectedIndex = 12;
                    break;
                case ChartType.Waterfall:
                    this.lsbCharts.SelectedIndex = 13;
                    break;
                case ChartType.Funnel:
                    this.lsbCharts.SelectedIndex = 14;
                    break;
                // Combo: the guard flag keeps ChartTypes_SelectionChanged from running while both
                // lists are set, so no variant previews are built. A new chart selects the first
                // combo subtype and an existing chart selects the last one. The grid is then
                // filled by ShowPreviewControl from a copy of _spreadPreview, which is skipped
                // when the preset failed and _spreadPreview is null.
                case ChartType.Combo:
                    this._internalChanging = true;
                    this.lsbCharts.SelectedIndex = lsbCharts.Items.Count - 1;
                    this.lsbChartTypes.SelectedIndex = (isNewChart ? 0 : (lsbChartTypes.Items.Count - 1));
                    if (_spreadPreview != null & _activeChart != null) {
                        ShowPreviewControl(CreateSpreadPreview(_spreadPreview));
                    }
                    this._internalChanging = false;
                    return;
                // Types not listed leave both lists with no selection.
                default:
                    return;
            }
            // Finds the subtype item whose Name equals the type's non-combo name; for example,
            // StackedConeBar100 gives "StackedBar3D100". When no item matches, or the name is
            // null, the first subtype is chosen.
            string typeName = ChartTypeToString(chartType, false);
            ItemCollection items = this.lsbChartTypes.Items;
            int selctedIndex = 0;
            for (int j = 0, c = items.Count; j < c; j++) {
                if (((ListBoxItem)items[j]).Name == typeName) {
                    selctedIndex = j;
                    break;
                }
            }
            // This selection fires ChartTypes_SelectionChanged, which builds the variant previews.
            this.lsbChartTypes.SelectedIndex = selctedIndex;
        }

        /// <summary>
        /// Rebuilds the active sheet of _spreadPreview around a single new chart of the given type
        /// (ClusteredColumn when the type is Combo). The chart fills the preview, uses the sheet's
        /// current selection as its data, and becomes _activeChart. Any exception closes the host
        /// window.
        /// </summary>
        private void InitChart(ChartType chartType)
        {
            try {
                // Calling this marks the dialog as inserting, whatever the constructor decided.
                _isInsert = true;
                // Clearing all shapes first makes the new chart ChartObjects[0], which the next
                // lines and every later preview copy rely on.
                _spreadPreview.Workbook.ActiveSheet.Shapes.Delete();
                IRange range = _spreadPreview.Workbook.ActiveSheet.Selection;
                // Re-selects the current selection range, so AddChart picks up that range as its
                // data source.
                _spreadPreview.Workbook.ActiveSheet.Cells[range.Row, range.Column, range.Row2, range.Column2].Select();
                var chartObject = _spreadPreview.Workbook.ActiveSheet.Shapes.AddChart(chartType == ChartType.Combo ? ChartType.ClusteredColumn : chartType, 0, 0, _spreadPreview.Width, _spreadPreview.Height, true);
                _activeChart = chartObject == null ? null : _spreadPreview.Workbook.ActiveSheet.ChartObjects[0].Chart;
            } catch (Exception) {
                _designerDialog?.Close();

            }
        }

        /// <summary>
        /// Copies every worksheet of the source into a new BelnoRex and selects the sheet with
        /// the source's active sheet name. The new control's default sheet is deleted first, so the
        /// copy has only the source's sheets.
        /// </summary>
        private BelnoRex CopyBelnoRex(BelnoRex sourceSpreaSheet)
        {
            BelnoRex targetBelnoRex = new BelnoRex();
            ((Worksheet)targetBelnoRex.Workbook.Worksheets[0]).Delete(true);
            int count = sourceSpreaSheet.Workbook.Worksheets.Count;
            Worksheet[] array = new Worksheet[count];
            for (int i = 0; i < count; i++) {
                array[i] = (Worksheet)sourceSpreaSheet.Workbook.Worksheets[i];
            }
            // Copies all source sheets in one call, inserted at index 0 of the emptied target
            // workbook.
            Worksheet.Copy(0, (Workbook)targetBelnoRex.Workbook, array);
            ((Worksheet)targetBelnoRex.Workbook.Worksheets[((Worksheet)sourceSpreaSheet.Workbook.ActiveSheet).Name]).Select();
            return targetBelnoRex;
        }

        /// <summary>
        /// Produces a read-only copy of the given control's workbook, 220 by 196 and without scroll
        /// bars, headers or tabs, for use as a preview. The first copy is saved into memory as an
        /// OpenXML workbook and reopened; later copies use CopyBelnoRex. On any exception the host
        /// window is closed and null is returned, so callers must check for null.
        /// </summary>
        private BelnoRex CreateSpreadPreview(BelnoRex belnoRex)
        {
            try {
                BelnoRex spreadPreview;
                if (!isLoaded) {
                    spreadPreview = new BelnoRex();
                    ExportContext exportContext = new ExportContext(null, null);
                    exportContext.Options |= ExportOptions.FIT_CHARTS_SIZE;
                    MemoryStream stream = new MemoryStream();
                    ((Workbook)belnoRex.Workbook).SaveAs(stream, FileFormat.OpenXMLWorkbook, null, exportContext);
                    // Rewinds the stream so that OpenExcel reads the saved bytes from the start.
                    stream.Seek(0, SeekOrigin.Begin);
                    spreadPreview.OpenExcel(stream);
                }else {
                    spreadPreview = CopyBelnoRex(belnoRex);
                }
                // Disables input and hides scrolling, sheet tabs, headers, footer and gridlines,
                // so only the chart area shows.
                spreadPreview.IsEnabled = false;
                spreadPreview.ShowHorizontalScroll = false;
                spreadPreview.ShowVerticalScroll = false;
                spreadPreview.HorizontalScrollable = false;
                spreadPreview.VerticalScrollable = false;
                spreadPreview.ShowSheetTabs = false;
                spreadPreview.ActiveSheet.ColumnFooter.Visible = false;
                spreadPreview.ActiveSheet.ColumnHeader.Visible = false;
                spreadPreview.ActiveSheet.RowHeader.Visible = false;
                spreadPreview.ActiveSheet.View.DisplayGridlines = false;
                // Scrolls to the first cell and removes freeze and split panes, because preview
                // charts are placed at (0, 0).
                spreadPreview.ActiveSheet.View.TopLeftCell = new CellReference(0, 0);
                spreadPreview.Height = 196;
                spreadPreview.Width = 220;
                spreadPreview.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                spreadPreview.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                spreadPreview.ViewMode = ViewMode.Print;
                spreadPreview.Workbook.ActiveSheet.View.ZoomScale = 100;
                spreadPreview.Workbook.ActiveSheet.View.FreezePanes = false;
                spreadPreview.Workbook.ActiveSheet.View.SplitRow = 0;
                spreadPreview.Workbook.ActiveSheet.View.SplitColumn = 0;
                // Uses the live workbook's theme so that preview colours match the chart that will
                // be inserted.
                spreadPreview.Workbook.Theme = _spread.Workbook.Theme;
                return spreadPreview;
            }catch (Exception) {
                _designerDialog?.Close();
                return null;
            }
        }

        /// <summary>
        /// Returns a preview copy whose first chart is switched to chartType. It returns null when
        /// the copy fails, when the type change throws, or when the chart does not keep the new
        /// type. When no working copy exists yet, it builds one from _spread, adds a chart of that
        /// type, and returns _spreadPreview itself rather than a copy.
        /// </summary>
        private BelnoRex CreateSpreadPreview(ChartType chartType)
        {
            try {
                if (_spreadPreview == null) {
                    _spreadPreview = CreateSpreadPreview(_spread);
                    InitChart(chartType);
                    return _spreadPreview;
                }
                BelnoRex spreadPreview = CreateSpreadPreview(_spreadPreview);
                IWorksheet sheet = spreadPreview.Workbook.ActiveSheet;
                sheet.ChartObjects[0].Chart.ChartType = chartType;
                // Reading the type back is the success test. A type the data can't be drawn as is
                // detected here and reported as null.
                if (sheet.ChartObjects[0].Chart.ChartType != chartType) {
                    return null;
                }
                return spreadPreview;
            } catch (Exception) {
                return null;
            }
        }

        private ResourceManager resourceManager => UI.ResourceManagers.InsertChart;
        private ResourceManager spreadContextMenuResourceManager => UI.ResourceManagers.SpreadContextMenu;

        #region IDialogControl

        public System.Windows.Input.ICommand Command { get; set; }
        public object Value { get; set; }

        /// <summary>
        /// There is no input to check, so this always accepts.
        /// </summary>
        public bool ValidateValue()
        {
            return true;
        }

        /// <summary>
        /// Applies the choice to the live workbook through its CommandManager and returns whether
        /// the command succeeded. Insert mode adds a chart, and change mode alters _activeChart. In
        /// both modes, a visible series grid means a combo, which is sent as per-series settings
        /// from GetSeriesTypeDatas. Otherwise, the selected variant preview supplies PlotBy and
        /// lsbChartTypes supplies the type.
        /// </summary>
        public bool Execute()
        {
            Worksheet worksheet = _spread.ActiveSheet;
            if (_isInsert) {
                // The new chart is centred on the active pane: the pane's middle minus 247 and
                // 152, about half of 495 and 305, clamped at 0. For example, a pane at X 0 and
                // 1000 wide gives left = 500 - 247 = 253. A pane 200 wide gives 100 - 247, which
                // is clamped to 0, so the chart starts at the pane's edge.
                worksheet.LayoutManager.GetActivePane(out int row, out int col);
                SpreadsheetViewEngine viewEngine = (SpreadsheetViewEngine)_spread.ViewEngine;
                System.Windows.Rect last = viewEngine.GetBound(_spread, _SpreadsheetAreas.Pane, -1, row, col);
                double left = Math.Max(0, last.X + last.Width / 2 - 247);
                double top = Math.Max(0, last.Y + last.Height / 2 - 152);
                Rectangle rectI = new Rectangle(left, top, left + 495, top + 305);
                if (lsbSeriesOption.IsVisible) {
                    ChartCommand.SeriesChartTypeData[] settings = GetSeriesTypeDatas();

                    ChartCommand chartCommand = ChartCommand.AddChart(settings, rectI);
                    CommandResult result = worksheet.WorkbookSet.CommandManager.Execute(chartCommand, worksheet.Workbook);
                    return result.Success;
                } else {
                    ListBoxItem item = (ListBoxItem)this.lsbChartTypesSub.SelectedItem;
                    // Each variant preview item holds its BelnoRex as Content. The row/column
                    // variant differs only in its chart's PlotBy, which is passed on here.
                    BelnoRex spreadSheet = (BelnoRex)item.Content;

                    var selectChart = (ChartObject)spreadSheet.Workbook.ActiveSheet.ChartObjects[0];
                    IChart chart = selectChart;

                    ChartCommand chartCommand = ChartCommand.AddChart(-1, GetSelectedChartType(), rectI, chart.PlotBy);
                    CommandResult result = worksheet.WorkbookSet.CommandManager.Execute(chartCommand, _spread.Workbook);
                    return result.Success;
                }
            } else {
                if (lsbSeriesOption.IsVisible) {
                    ChartCommand.SeriesChartTypeData[] settings = GetSeriesTypeDatas();

                    ChartCommand chartCommand = ChartCommand.ChangeChartType(this._activeChart, settings);
                    CommandResult result = worksheet.WorkbookSet.CommandManager.Execute(chartCommand, worksheet.Workbook);
                    return result.Success;
                } else {
                    // Change mode without the grid: a command is issued only if the type or the
                    // plot direction differs from the chart's. RowCol.Undefined is passed when
                    // only the type changed.
                    ChartType chartType = GetSelectedChartType();

                    ListBoxItem item = (ListBoxItem)this.lsbChartTypesSub.SelectedItem;
                    BelnoRex spreadSheet = (BelnoRex)item.Content;
                    var selectChart = (ChartObject)spreadSheet.Workbook.ActiveSheet.ChartObjects[0];
                    IChart chart = selectChart;
                    if (chartType != ChartType.Combo) {
                        RowCol plotBy = chart.PlotBy;
                        bool chartTypeChanged = chartType != _activeChart.ChartType;
                        bool plotByChanged = plotBy != _activeChart.PlotBy;
                        if (chartTypeChanged || plotByChanged) {
                            ChartCommand chartCommand = plotByChanged
                                ? ChartCommand.ChangeChartType(this._activeChart, chartType, plotBy)
                                : ChartCommand.ChangeChartType(this._activeChart, chartType, RowCol.Undefined);
                            CommandResult result = worksheet.WorkbookSet.CommandManager.Execute(chartCommand, worksheet.Workbook);
                            return result.Success;
                        }
                    }

                    // Nothing differs, or a combo subtype was picked while the grid is hidden, so
                    // the chart is left untouched and success is reported.
                    return true;
                }
            }
        }

        /// <summary>
        /// Builds one setting per row of the series grid, in row order, copying each row's series
        /// index, type and secondary-axis flag. Rows exist only for visible series, so SeriesIndex
        /// keeps the series' position in the chart rather than the row number. For example, with
        /// the second of three series hidden, the rows carry indices 0 and 2.
        /// </summary>
        private ChartCommand.SeriesChartTypeData[] GetSeriesTypeDatas()
        {
            int cnt = this.lsbSeriesOption.Items.Count;
            ChartCommand.SeriesChartTypeData[] settings = new ChartCommand.SeriesChartTypeData[cnt];
            for (int i = 0; i < cnt; i++) {
                SeriesOptions item = (SeriesOptions)this.lsbSeriesOption.Items[i];
                ChartCommand.SeriesChartTypeData data = new ChartCommand.SeriesChartTypeData();
                data.SeriesIndex = item.SeriesIndex;
                data.Type = item.Type;
                data.IsSecondaryAxis = item.IsSecondaryAxis;
                settings[i] = data;
            }
            return settings;
        }

        /// <summary>
        /// Reads the Name of the selected subtype item and maps it back to a ChartType. A
        /// ListBoxItem must be selected.
        /// </summary>
        private ChartType GetSelectedChartType()
        {
            string selectedChartName = (this.lsbChartTypes.SelectedItem as ListBoxItem).Name;
            return FromChartName(selectedChartName);
        }

        /// <summary>
        /// Maps a subtype item name to its ChartType. The names match those produced by
        /// ChartTypeToString, but the reverse mapping is not one-to-one. For example, "Column3D"
        /// yields Column3D even though cone, cylinder and pyramid columns also map to that name.
        /// </summary>
        private ChartType FromChartName(string name)
        {
            switch (name) {
                case "StackedColumn":
                    return ChartType.StackedColumn;

                case "StackedColumn100":
                    return ChartType.StackedColumn100;

                case "ClusteredColumn3D":
                    return ChartType.ClusteredColumn3D;

                case "StackedColumn3D":
                    return ChartType.StackedColumn3D;

                case "StackedColumn3D100":
                    return ChartType.StackedColumn3D100;

                case "Column3D":
                    return ChartType.Column3D;

                case "Line":
                    return ChartType.Line;

                case "StackedLine":
                    return ChartType.StackedLine;

                case "StackedLine100":
                    return ChartType.StackedLine100;

                case "LineWithMarkers":
                    return ChartType.LineWithMarkers;

                case "StackedLineWithMarkers":
                    return ChartType.StackedLineWithMarkers;

                case "StackedLineWithMarkers100":
                    return ChartType.StackedLineWithMarkers100;

                case "Pie":
                    return ChartType.Pie;

                case "Pie3D":
                    return ChartType.Pie3D;

                case "PieOfPie":
                    return ChartType.PieOfPie;

                case "BarOfPie":
                    return ChartType.BarOfPie;

                case "Doughnut":
                    return ChartType.Doughnut;

                case "ClusteredBar":
                    return ChartType.ClusteredBar;

                case "StackedBar":
                    return ChartType.StackedBar;

                case "StackedBar100":
                    return ChartType.StackedBar100;

                case "ClusteredBar3D":
                    return ChartType.ClusteredBar3D;

                case "StackedBar3D":
                    return ChartType.StackedBar3D;

                case "StackedBar3D100":
                    return ChartType.StackedBar3D100;

                case "Area":
                    return ChartType.Area;

                case "StackedArea":
                    return ChartType.StackedArea;

                case "StackedArea100":
                    return ChartType.StackedArea100;

                case "Area3D":
                    return ChartType.Area3D;

                case "StackedArea3D":
                    return ChartType.StackedArea3D;

                case "StackedArea3D100":
                    return ChartType.StackedArea3D100;

                case "Scatter":
                    return ChartType.XYScatter;

                case "ScatterWithSmoothLinesAndMarkers":
                    return ChartType.XYScatterSmooth;

                case "ScatterWithSmoothLines":
                    return ChartType.XYScatterSmoothNoMarkers;

                case "ScatterWithStraightLinesAndMarkers":
                    return ChartType.XYScatterLines;

                case "ScatterWithStraightLines":
                    return ChartType.XYScatterLinesNoMarkers;

                case "Bubble":
                    return ChartType.Bubble;

                case "Bubble3D":
                    return ChartType.Bubble3D;

                case "HighLowClose":
                    return ChartType.StockHLC;

                case "OpenHighLowClose":
                    return ChartType.StockOHLC;

                case "VolumeHighLowClose":
                    return ChartType.StockVHLC;

                case "VolumeOpenHighLowClose":
                    return ChartType.StockVOHLC;

                case "Surface3D":
                    return ChartType.Surface3D;

                case "Wireframe3DSurface":
                    return ChartType.SurfaceWireframe;

                case "Contour":
                    return ChartType.SurfaceTopView;

                case "WireframeContour":
                    return ChartType.SurfaceTopViewWireframe;

                case "Radar":
                    return ChartType.Radar;

                case "RadarWithMarkers":
                    return ChartType.RadarMarkers;

                case "FilledRadar":
                    return ChartType.RadarFilled;

                case "Treemap":
                    return ChartType.Treemap;

                case "Sunburst":
                    return ChartType.Sunburst;

                case "Histogram":
                    return ChartType.Histogram;
                case "Pareto":
                    return ChartType.Pareto;

                case "BoxAndWhisker":
                    return ChartType.BoxAndWhisker;

                case "Waterfall":
                    return ChartType.Waterfall;

                case "Funnel":
                    return ChartType.Funnel;

                case "ClusteredColumn":
                    return ChartType.ClusteredColumn;

                // Callers test for Combo to detect combo items, so any name not listed above, such
                // as "CustomCombination", is treated as a combo.
                default:
                    return ChartType.Combo;
            }
        }

        /// <summary>
        /// Converts a chart type to the subtype name used by the lists, or returns null when no
        /// name applies. With inCombo true, it gives the per-series gallery names, folding 3D and
        /// exploded variants onto their flat form; for example, StackedBar3D100 gives
        /// "StackedBar100". Stock, surface, bubble and Column3D get null in that mode. With inCombo
        /// false, it folds cone, cylinder and pyramid shapes onto the 3D box name; for example,
        /// ClusteredPyramidColumn gives "ClusteredColumn3D". Line3D and the exploded pies get null
        /// in that mode.
        /// </summary>
        private string ChartTypeToString(ChartType chartType, bool inCombo)
        {
            if (inCombo) {
                switch (chartType) {
                    case ChartType.StackedColumn3D:
                    case ChartType.StackedColumn:
                        return "StackedColumn";

                    case ChartType.StackedColumn3D100:
                    case ChartType.StackedColumn100:
                        return "StackedColumn100";

                    case ChartType.ClusteredColumn3D:
                    case ChartType.ClusteredColumn:
                        return "ClusteredColumn";

                    case ChartType.Line3D:
                    case ChartType.Line:
                        return "Line";

                    case ChartType.StackedLine:
                        return "StackedLine";

                    case ChartType.StackedLine100:
                        return "StackedLine100";

                    case ChartType.LineWithMarkers:
                        return "LineWithMarkers";

                    case ChartType.StackedLineWithMarkers:
                        return "StackedLineWithMarkers";

                    case ChartType.StackedLineWithMarkers100:
                        return "StackedLineWithMarkers100";

                    case ChartType.Pie3D:
                    case ChartType.Pie3DExploded:
                    case ChartType.Pie:
                    case ChartType.PieExploded:
                        return "Pie";

                    case ChartType.PieOfPie:
                        return "PieOfPie";

                    case ChartType.BarOfPie:
                        return "BarOfPie";

                    case ChartType.Doughnut:
                        return "Doughnut";

                    case ChartType.ClusteredBar3D:
                    case ChartType.ClusteredBar:
                        return "ClusteredBar";

                    case ChartType.StackedBar3D:
                    case ChartType.StackedBar:
                        return "StackedBar";

                    case ChartType.StackedBar3D100:
                    case ChartType.StackedBar100:
                        return "StackedBar100";

                    case ChartType.Area3D:
                    case ChartType.Area:
                        return "Area";

                    case ChartType.StackedArea3D:
                    case ChartType.StackedArea:
                        return "StackedArea";

                    case ChartType.StackedArea3D100:
                    case ChartType.StackedArea100:
                        return "StackedArea100";

                    case ChartType.Radar:
                        return "Radar";

                    case ChartType.RadarMarkers:
                        return "RadarWithMarkers";

                    case ChartType.RadarFilled:
                        return "FilledRadar";

                    case ChartType.XYScatter:
                        return "Scatter";

                    case ChartType.XYScatterSmooth:
                        return "ScatterWithSmoothLinesAndMarkers";

                    case ChartType.XYScatterSmoothNoMarkers:
                        return "ScatterWithSmoothLines";

                    case ChartType.XYScatterLines:
                        return "ScatterWithStraightLinesAndMarkers";

                    case ChartType.XYScatterLinesNoMarkers:
                        return "ScatterWithStraightLines";
                }
            } else {
                switch (chartType) {

                    case ChartType.Column3D:
                    case ChartType.ConeColumn:
                    case ChartType.CylinderColumn:
                    case ChartType.PyramidColumn:
                        return "Column3D";
                    case ChartType.ClusteredColumn3D:
                    case ChartType.ClusteredConeColumn:
                    case ChartType.ClusteredCylinderColumn:
                    case ChartType.ClusteredPyramidColumn:
                        return "ClusteredColumn3D";
                    case ChartType.StackedColumn3D:
                    case ChartType.StackedConeColumn:
                    case ChartType.StackedCylinderColumn:
                    case ChartType.StackedPyramidColumn:
                        return "StackedColumn3D";
                    case ChartType.StackedColumn3D100:
                    case ChartType.StackedConeColumn100:
                    case ChartType.StackedCylinderColumn100:
                    case ChartType.StackedPyramidColumn100:
                        return "StackedColumn3D100";

                    case ChartType.StackedColumn:
                        return "StackedColumn";

                    case ChartType.StackedColumn100:
                        return "StackedColumn100";

                    case ChartType.Line:
                        return "Line";

                    case ChartType.StackedLine:
                        return "StackedLine";

                    case ChartType.StackedLine100:
                        return "StackedLine100";

                    case ChartType.LineWithMarkers:
                        return "LineWithMarkers";

                    case ChartType.StackedLineWithMarkers:
                        return "StackedLineWithMarkers";

                    case ChartType.StackedLineWithMarkers100:
                        return "StackedLineWithMarkers100";

                    case ChartType.Pie:
                        return "Pie";

                    case ChartType.Pie3D:
                        return "Pie3D";

                    case ChartType.PieOfPie:
                        return "PieOfPie";

                    case ChartType.BarOfPie:
                        return "BarOfPie";

                    case ChartType.Doughnut:
                        return "Doughnut";

                    case ChartType.ClusteredBar3D:
                    case ChartType.ClusteredConeBar:
                    case ChartType.ClusteredCylinderBar:
                    case ChartType.ClusteredPyramidBar:
                        return "ClusteredBar3D";

                    case ChartType.StackedBar3D:
                    case ChartType.StackedConeBar:
                    case ChartType.StackedCylinderBar:
                    case ChartType.StackedPyramidBar:
                        return "StackedBar3D";

                    case ChartType.StackedBar3D100:
                    case ChartType.StackedConeBar100:
                    case ChartType.StackedCylinderBar100:
                    case ChartType.StackedPyramidBar100:
                        return "StackedBar3D100";

                    case ChartType.ClusteredBar:
                        return "ClusteredBar";

                    case ChartType.StackedBar:
                        return "StackedBar";

                    case ChartType.StackedBar100:
                        return "StackedBar100";

                    case ChartType.Area:
                        return "Area";

                    case ChartType.StackedArea:
                        return "StackedArea";

                    case ChartType.StackedArea100:
                        return "StackedArea100";

                    case ChartType.Area3D:
                        return "Area3D";

                    case ChartType.StackedArea3D:
                        return "StackedArea3D";

                    case ChartType.StackedArea3D100:
                        return "StackedArea3D100";

                    case ChartType.XYScatter:
                        return "Scatter";

                    case ChartType.XYScatterSmooth:
                        return "ScatterWithSmoothLinesAndMarkers";

                    case ChartType.XYScatterSmoothNoMarkers:
                        return "ScatterWithSmoothLines";

                    case ChartType.XYScatterLines:
                        return "ScatterWithStraightLinesAndMarkers";

                    case ChartType.XYScatterLinesNoMarkers:
                        return "ScatterWithStraightLines";

                    case ChartType.Bubble:
                        return "Bubble";

                    case ChartType.Bubble3D:
                        return "Bubble3D";

                    case ChartType.StockHLC:
                        return "HighLowClose";

                    case ChartType.StockOHLC:
                        return "OpenHighLowClose";

                    case ChartType.StockVHLC:
                        return "VolumeHighLowClose";

                    case ChartType.StockVOHLC:
                        return "VolumeOpenHighLowClose";

                    case ChartType.Surface3D:
                        return "Surface3D";

                    case ChartType.SurfaceWireframe:
                        return "Wireframe3DSurface";

                    case ChartType.SurfaceTopView:
                        return "Contour";

                    case ChartType.SurfaceTopViewWireframe:
                        return "WireframeContour";

                    case ChartType.Radar:
                        return "Radar";

                    case ChartType.RadarMarkers:
                        return "RadarWithMarkers";

                    case ChartType.RadarFilled:
                        return "FilledRadar";

                    case ChartType.Treemap:
                        return "Treemap";

                    case ChartType.Sunburst:
                        return "Sunburst";

                    case ChartType.Histogram:
                        return "Histogram";

                    case ChartType.Pareto:
                        return "Pareto";

                    case ChartType.BoxAndWhisker:
                        return "BoxAndWhisker";

                    case ChartType.Waterfall:
                        return "Waterfall";

                    case ChartType.Funnel:
                        return "Funnel";

                    case ChartType.ClusteredColumn:
                        return "ClusteredColumn";

                }
            }

            // Reached for any type that neither switch lists.
            return null;
        }

        public void OnClosing()
        {
        }

        public void OnShown()
        {
        }

        /// <summary>
        /// Called once the host window exists; the cast requires a ModelessWindow. This runs after
        /// the constructor, so _isInsert already decides between the insert title and the
        /// change-type title. The window gets a minimum size of 610 by 606.
        /// </summary>
        void IDialogControl.AttachToDialogWindow(DesignerDialogBase dialog)
        {
            _designerDialog = (ModelessWindow)dialog;
            dialog.Title = _isInsert ? resourceManager.GetString("Title") : resourceManager.GetString("ChangeChartType.Title");
            dialog.Width = dialog.MinWidth = 610;
            dialog.Height = dialog.MinHeight = 606;
            this.lblOptions.Content = resourceManager.GetString("Custom.Note");
            // OK is enabled exactly while the error note is hidden. ShowError shows the note and
            // so disables OK, and ClearError hides it and re-enables OK.
            BindingOperations.SetBinding(this._designerDialog.buttonOk, UIElement.IsEnabledProperty,
                new Binding("IsVisible") {
                    Source = txtNote,
                    Converter = new InvertedBoolConverter()
                }
            );
        }

        #endregion IDialogControl

        #region Event

        /// <summary>
        /// Loads the subtype items of the picked category from the resource named "Chart" + name +
        /// "s" (for example, "ChartColumns" for Column) and shows the category's description. The
        /// handler expects an added item, because it reads AddedItems[0].
        /// </summary>
        private void lsbCharts_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ListBoxChartItem listBoxChartItem = (ListBoxChartItem)e.AddedItems[0];
            this.lblChartDescriptions.Content = listBoxChartItem.Text;
            this.lsbChartTypes.ItemsSource = (System.Windows.Controls.ListBoxItem[])FindResource("Chart" + listBoxChartItem.Name + "s");
            // During construction the control is not yet visible, so the constructor chooses the
            // subtype itself instead of index 0.
            if (this.IsVisible) {
                this.lsbChartTypes.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Fills the category list with 16 fixed entries whose order defines the indices used by
        /// the constructor's switch. Icons come from resources named name + "Icon", and texts come
        /// from the resource manager.
        /// </summary>
        private void CreateListBoxCharts(bool enableCombo)
        {
            List<string> list = new List<string> {
                "Column",
                "Line",
                "Pie",
                "Bar",
                "Area",
                "XYScatter",
                "Stock",
                "Surface",
                "Radar",
                "Treemap",
                "Sunburst",
                "Histogram",
                "BoxAndWhisker",
                "Waterfall",
                "Funnel",
                "Combo"
            };
            List<ListBoxChartItem> list2 = new List<ListBoxChartItem>();
            {
                ListBoxChartItem lb;
                int num = 0;
                int count = list.Count - 1;
                for (; num <= count; num++) {
                    string text = list[num];
                    lb = new ListBoxChartItem(text);
                    lb.Icon = (Viewbox)FindResource(text + "Icon");
                    lb.Text = resourceManager.GetString(text);
                    // Surface stays in the list, which keeps index 7 for the rows after it, but it
                    // is collapsed so it can't be picked.
                    lb.Visibility = ((text != "Surface") ? Visibility.Visible : Visibility.Collapsed);
                    // Only the last entry, Combo, depends on enableCombo; every other entry is
                    // always enabled.
                    lb.Enabled = (num != count || enableCombo);
                    list2.Add(lb);
                }
            }
            this.lsbCharts.ItemsSource = list2;
        }

        /// <summary>
        /// Creates one grid row for each visible series of activeChart. Each row holds the series'
        /// name, type, index, legend colours and axis group, plus a gallery wired to
        /// cbbChartTypes_SelectedChartChanged. Hidden series get no row. An exception closes the
        /// host window and returns null.
        /// </summary>
        private List<SeriesOptions> CreateSeriesOptions(BelnoRex belnoRex, IChart activeChart)
        {
            try {
                List<SeriesOptions> seriesOptions = new List<SeriesOptions>();
                BelnoRex excelview = belnoRex;
                ISeriesCollection seriesCollection = activeChart.Series;
                string name;
                string def = "Series";
                for (int j = 0, n = seriesCollection.Count; j < n; j++) {
                    ISeries series = seriesCollection[j];
                    if (series.Visible) {
                        ChartType type = series.ChartType;
                        // The gallery starts on the combo name of the series type, which is null
                        // for types the combo gallery lacks.
                        ComboChartInsertGallery cbbChartTypes = new ComboChartInsertGallery(ChartTypeToString(type,true));
                        cbbChartTypes.SelectedChartChanged += cbbChartTypes_SelectedChartChanged;
                        SeriesOptions options = new SeriesOptions {
                            ComboChartGallery = cbbChartTypes
                        };
                        seriesOptions.Add(options);

                        // Unnamed series are labelled by their 1-based position; for example, the
                        // third series becomes "Series3".
                        name = (!string.IsNullOrEmpty(series.Name)) ? series.Name : (def + (j + 1).ToString());
                        options.SeriesName = name;
                        options.Type = type;
                        options.SeriesIndex = j;
                        (GrapeCity.Drawing.Brush fill, GrapeCity.Drawing.Pen line) = GrapeCity.Spreadsheet.UI.UIHelper.GetLegendEntryColor(series);
                        // Brushes are converted through the preview control's shared converter so
                        // that the row swatch matches the chart.
                        options.SeriesFillColor = excelview.SharedObjects.ShapeBrushConverter.ConvertCore(fill);
                        // The legend line pen is used only when it has a non-empty brush.
                        // Otherwise the row gets a 1-wide pen in the fill colour.
                        if (line?.Brush != null && line.Brush != GrapeCity.Drawing.Brush.Empty) {
                            options.SeriesLine = DrawingHelper.GetPen(excelview, line);
                        } else {
                            options.SeriesLine = new System.Windows.Media.Pen(options.SeriesFillColor, 1);
                        }
                        options.IsSecondaryAxis = series.AxisGroup == AxisGroup.Secondary;
                    }
                }
                return seriesOptions;
            } catch (Exception) {
                _designerDialog?.Close();
                return null;
            }
        }

        /// <summary>
        /// Builds the column-and-line preset from a copy of the working chart. The first half of
        /// the series, rounded up, stay clustered columns and the rest become lines, optionally on
        /// the secondary axis. For example, 5 series give 3 columns and 2 lines, and 2 series give
        /// one of each. Returns null when _activeChart has fewer than two series.
        /// </summary>
        private BelnoRex CreateSpreadPreviewColumnLine(bool isSecondaryAxis = false)
        {
            if (_activeChart.Series.Count < 2) {
                return null;
            }
            BelnoRex spreadPreview = CreateSpreadPreview(ChartType.ClusteredColumn);
            IChartObjects chartCollection = spreadPreview.Workbook.ActiveSheet.ChartObjects;
            IChart chart = chartCollection[0].Chart;
            int cntSerise = chart.Series.Count;
            // Ceiling on a double rounds the half up: 5 series give 5 / 2.0 = 2.5, which becomes
            // 3.
            int cntColumn = (int)Math.Ceiling((double)cntSerise / 2);
            List<ChartCommand.SeriesChartTypeData> settings = new List<ChartCommand.SeriesChartTypeData>();
            for (int i = 0; i < cntSerise; i++) {
                ChartCommand.SeriesChartTypeData data = new ChartCommand.SeriesChartTypeData();
                data.SeriesIndex = i;
                data.Type = (i < cntColumn ? ChartType.ClusteredColumn : ChartType.Line);
                data.IsSecondaryAxis = (i < cntColumn ? false : isSecondaryAxis);
                settings.Add(data);
            }

            ChartCommand chartCommand = ChartCommand.ChangeChartType(chart, settings.ToArray());
            var worksheet = (chart as ChartObject).WorksheetDrawing.Worksheet;
            // The command runs against the copy's workbook, and its result is not checked.
            worksheet.WorkbookSet.CommandManager.Execute(chartCommand, worksheet.Workbook);
            return spreadPreview;
        }

        /// <summary>
        /// Builds the stacked-area-and-column preset. The first half of the series, rounded down,
        /// become stacked areas and the rest stay clustered columns, all on the primary axis.
        /// Returns null when _activeChart has fewer than two series.
        /// </summary>
        private BelnoRex CreateSpreadPreviewAreaColumn()
        {
            if (_activeChart.Series.Count < 2) {
                return null;
            }
            BelnoRex spreadPreview = CreateSpreadPreview(ChartType.ClusteredColumn);
            IChartObjects chartCollection = spreadPreview.Workbook.ActiveSheet.ChartObjects;
            IChart chart = chartCollection[0].Chart;
            int cntSerise = chart.Series.Count;
            // Integer division rounds down, so with 3 series only index 0 becomes an area and the
            // other two stay columns.
            int cntColumn = cntSerise / 2;
            List<ChartCommand.SeriesChartTypeData> settings = new List<ChartCommand.SeriesChartTypeData>();
            for (int i = 0; i < cntSerise; i++) {
                ChartCommand.SeriesChartTypeData data = new ChartCommand.SeriesChartTypeData();
                data.SeriesIndex = i;
                data.Type = (i < cntColumn ? ChartType.StackedArea : ChartType.ClusteredColumn);
                data.IsSecondaryAxis = false;
                settings.Add(data);
            }

            ChartCommand chartCommand = ChartCommand.ChangeChartType(chart, settings.ToArray());
            var worksheet = (chart as ChartObject).WorksheetDrawing.Worksheet;
            worksheet.WorkbookSet.CommandManager.Execute(chartCommand, worksheet.Workbook);
            return spreadPreview;
        }

        /// <summary>
        /// Shows a note explaining why the pick can't be previewed, and hides the variant list.
        /// Stock types use a note keyed by the picked item name ("Charts." + selected + ".Note"),
        /// surface types share one note, and every other type gets the custom combination note.
        /// Showing the note disables OK through the binding set in AttachToDialogWindow.
        /// </summary>
        private void ShowError(ChartType chartType, string selected)
        {
            if (chartType == ChartType.StockHLC || chartType == ChartType.StockOHLC || chartType == ChartType.StockVHLC ||
                    chartType == ChartType.StockVOHLC) {
                txtNote.Text = resourceManager.GetString("Charts." + selected + ".Note");
            } else if (chartType == ChartType.Surface3D || chartType == ChartType.SurfaceTopView ||
                    chartType == ChartType.SurfaceTopViewWireframe || chartType == ChartType.SurfaceWireframe) {
                txtNote.Text = resourceManager.GetString("Charts.Surface.Note");
            } else {
                txtNote.Text = resourceManager.GetString("Charts.CustomCombination.Note");
            }
            this.lsbChartTypesSub.Visibility = Visibility.Collapsed;
            this.txtNote.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the note again, which re-enables OK.
        /// </summary>
        private void ClearError()
        {
            txtNote.Text = null;
            this.txtNote.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Applies the given per-series settings to a fresh copy of _spreadPreview, so each change
        /// starts from the working copy rather than from an earlier preview. On success it hosts
        /// that copy and writes each setting back to the row at the same position. On failure
        /// nothing is shown or changed, and false is returned.
        /// </summary>
        private bool UpdateSpreadPreviewCombo(ChartCommand.SeriesChartTypeData[] comboSettings)
        {
            BelnoRex spreadPreview = CreateSpreadPreview(_spreadPreview);
            IChart chart = spreadPreview.Workbook.ActiveSheet.ChartObjects[0].Chart;
            ChartCommand chartCommand = ChartCommand.ChangeChartType(chart, comboSettings);
            var worksheet = (chart as ChartObject).WorksheetDrawing.Worksheet;
            if (worksheet.WorkbookSet.CommandManager.Execute(chartCommand, worksheet.Workbook).Success) {
                ShowPreviewControl(spreadPreview);
                int cnt = lsbSeriesOption.Items.Count;
                for (int i = 0; i < cnt; i++) {
                    SeriesOptions options = (SeriesOptions)this.lsbSeriesOption.Items[i];
                    // Rows and settings are paired by position, not by SeriesIndex, so
                    // comboSettings must come from GetSeriesTypeDatas in row order.
                    ChartCommand.SeriesChartTypeData data = comboSettings[i];
                    options.Type = data.Type;
                    options.IsSecondaryAxis = data.IsSecondaryAxis;
                    // Setting the gallery raises SelectedChartChanged; callers hold
                    // _internalChanging, so that handler returns early.
                    options.ComboChartGallery.SelectedChart = ChartTypeToString(data.Type, true);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the previews when the user picks a subtype, and is ignored while
        /// _internalChanging is set or when nothing was added. Combo preset items build one combo
        /// preview and fill the series grid. CustomCombination only hides the variant list and
        /// keeps the current grid. Every other type builds a list of up to two variant previews,
        /// one per plot direction, and selects the first.
        /// </summary>
        private void ChartTypes_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count < 1 || _internalChanging) {
                return;
            }
            _internalChanging = true;
            ListBoxItem listBoxItem = (ListBoxItem)e.AddedItems[0];
            // Clearing the source drops the previous variant previews before new ones are built.
            this.lsbChartTypesSub.ItemsSource = null;
            this.lsbChartTypesSub.Visibility = Visibility.Visible;
            this.lblChartDescriptions.Content = resourceManager.GetString("Charts." + listBoxItem.Name);
            // Read from the list, which already holds the new item; preset names map to Combo.
            ChartType chartType = GetSelectedChartType();
            if (listBoxItem.Name != "CustomCombination") {
                // CustomCombination keeps any note already shown, since its branch leaves the grid
                // as it was.
                ClearError();
            }
            switch (listBoxItem.Name) {
                case "ClusteredColumnLine":
                case "ClusteredColumnLineOnSecondaryAxis":
                case "StackedAreaClusteredColumn":
                case "CustomCombination":
                    this.lsbChartTypesSub.Visibility = Visibility.Collapsed;
                    if (listBoxItem.Name != "CustomCombination") {
                        BelnoRex spreadPreview;
                        // In insert mode, the working copy gets a fresh clustered column chart
                        // before the preset is built from it. In change mode, the preset starts
                        // from the copy of the edited chart.
                        if (_isInsert && _spreadPreview != null) {
                            InitChart(ChartType.ClusteredColumn);
                        }
                        spreadPreview = (listBoxItem.Name == "ClusteredColumnLine" || listBoxItem.Name == "ClusteredColumnLineOnSecondaryAxis")
                            ? CreateSpreadPreviewColumnLine(listBoxItem.Name == "ClusteredColumnLineOnSecondaryAxis") : CreateSpreadPreviewAreaColumn();
                        if (spreadPreview == null) {
                            ShowError(chartType, listBoxItem.Name);
                        } else {
                            this.gridCombo.Visibility = Visibility.Visible;
                            this.lblOptions.Visibility = Visibility.Visible;
                            // Clearing the grid source makes ShowPreviewControl rebuild the rows
                            // from the preset's series.
                            lsbSeriesOption.ItemsSource = null;
                            ShowPreviewControl(spreadPreview);
                        }
                    }
                    break;
                default: {
                        this.gridCombo.Visibility = Visibility.Collapsed;
                        this.lblOptions.Visibility = Visibility.Collapsed;

                        // Combo and surface types skip this block and leave the variant list
                        // empty.
                        if (chartType != ChartType.Combo && chartType != ChartType.Surface3D && chartType != ChartType.SurfaceTopView
                            && chartType != ChartType.SurfaceTopViewWireframe && chartType != ChartType.SurfaceWireframe
                            && lsbChartTypesSub.Visibility != Visibility.Collapsed) {
                            List<ListBoxItem> listBoxItems = new List<ListBoxItem>();
                            // In insert mode, the working chart is recreated as the picked type,
                            // so every copy below starts from it.
                            if (_isInsert && _spreadPreview != null) {
                                InitChart(chartType);
                            }
                            BelnoRex spreadPreview1 = null;
                            // The first variant is a copy switched to the picked type; a null
                            // chart or a failed switch shows the note instead. Break leaves the
                            // switch, so the guard flag is still cleared at the end.
                            if (_activeChart == null || (spreadPreview1 = CreateSpreadPreview(chartType)) == null) {
                                ShowError(chartType, listBoxItem.Name);
                                break;
                            }
                            ListBoxItem newItem = new ListBoxItem();
                            newItem.Content = spreadPreview1;
                            newItem.MouseDoubleClick += Item_MouseDoubleClick;
                            listBoxItems.Add(newItem);
                            IChart chart = spreadPreview1.Workbook.ActiveSheet.ChartObjects[0].Chart;
                            // Pie and bar-of-pie types, like surface, Treemap, Sunburst,
                            // Histogram, Pareto, BoxAndWhisker, Waterfall and Funnel, offer no
                            // second plot direction.
                            bool isBarBubblePie = chartType == ChartType.Pie || chartType == ChartType.Pie3D || chartType == ChartType.Pie3DExploded
                                       || chartType == ChartType.PieExploded || chartType == ChartType.PieOfPie || chartType == ChartType.BarOfPie;
                            bool canPlot = !isBarBubblePie && chartType != ChartType.SurfaceWireframe && chartType != ChartType.SurfaceTopView
                                        && chartType != ChartType.SurfaceTopViewWireframe && chartType != ChartType.Surface3D
                                        && chartType != ChartType.Treemap && chartType != ChartType.Sunburst && chartType != ChartType.BoxAndWhisker
                                        && chartType != ChartType.Histogram && chartType != ChartType.Pareto && chartType != ChartType.Waterfall
                                        && chartType != ChartType.Funnel;
                            bool isStocks = chartType == ChartType.StockHLC || chartType == ChartType.StockOHLC || chartType == ChartType.StockVHLC
                                        || chartType == ChartType.StockVOHLC;
                            bool isAreaChart = chartType == ChartType.Area || chartType == ChartType.Area3D || chartType == ChartType.StackedArea
                                        || chartType == ChartType.StackedArea100 || chartType == ChartType.StackedArea3D || chartType == ChartType.StackedArea3D100;
                            bool isStackedChart = chartType == ChartType.StackedColumn3D100 || chartType == ChartType.StackedColumn100
                                        || chartType == ChartType.StackedBar3D100 || chartType == ChartType.StackedBar100;
                            bool isXY = chartType == ChartType.XYScatter || chartType == ChartType.XYScatterLines || chartType == ChartType.XYScatterLinesNoMarkers
                                        || chartType == ChartType.XYScatterSmooth || chartType == ChartType.XYScatterSmoothNoMarkers || chartType == ChartType.Bubble
                                        || chartType == ChartType.Bubble3D;
                            bool isRadar = chartType == ChartType.Radar || chartType == ChartType.RadarFilled || chartType == ChartType.RadarMarkers;
                            bool isLine = chartType == ChartType.Line || chartType == ChartType.Line3D || chartType == ChartType.LineWithMarkers
                                        || chartType == ChartType.StackedLineWithMarkers || chartType == ChartType.StackedLineWithMarkers100
                                        || chartType == ChartType.StackedLine || chartType == ChartType.StackedLine100;
                            if (canPlot) {
                                // A swapped variant is offered for several series unless the type
                                // is a stock type. For a single series, it is offered when the
                                // type is outside the stock, 100% stacked, area, XY, radar, line
                                // and doughnut groups, or when the type is 100% stacked and the
                                // series has more than two points.
                                if (chart.Series.Count == 1 && ((!isStocks && !isStackedChart && !isAreaChart && !isXY && !isRadar && !isLine
                                            && chartType != ChartType.Doughnut) || (isStackedChart && chart.Series[0].Points.Count > 2))
                                        || (chart.Series.Count > 1 && !isStocks)) {
                                    RowCol plotBy = chart.PlotBy;
                                    // Undefined leaves no direction to swap, so only one variant
                                    // is shown.
                                    if (plotBy != RowCol.Undefined) {
                                        BelnoRex spreadPreview2 = CreateSpreadPreview(chartType);
                                        if (spreadPreview2 == null) {
                                            ShowError(chartType, listBoxItem.Name);
                                            break;
                                        }
                                        // Column becomes Row, and anything else becomes Column.
                                        // The second variant is kept only if its chart accepted
                                        // the new direction.
                                        RowCol newPlotBy = plotBy == RowCol.Column ? RowCol.Row : RowCol.Column;
                                        spreadPreview2.Workbook.ActiveSheet.ChartObjects[0].Chart.PlotBy = newPlotBy;
                                        if (spreadPreview2.Workbook.ActiveSheet.ChartObjects[0].Chart.PlotBy == newPlotBy) {
                                            ListBoxItem newItem2 = new ListBoxItem();
                                            newItem2.Content = spreadPreview2;
                                            newItem2.MouseDoubleClick += Item_MouseDoubleClick;
                                            listBoxItems.Add(newItem2);
                                        }
                                    }
                                }
                            }
                            // The first variant is preselected; Execute reads it when OK is
                            // pressed.
                            this.lsbChartTypesSub.ItemsSource = listBoxItems;
                            lsbChartTypesSub.SelectedIndex = 0;
                        }
                    }
                    break;
            }
            _internalChanging = false;
        }

        /// <summary>
        /// Double-clicking a variant acts like pressing OK in the host window.
        /// </summary>
        private void Item_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _designerDialog.buttonOk_Click(null, null);
        }

        /// <summary>
        /// Hosts the given preview. When the grid has no rows source, it fills the series grid from
        /// the preview's first chart. It then places that chart at the corner, sizes the chart and
        /// the control to the SpreadPreview area, and shows the combo grid. Callers that want fresh
        /// rows set ItemsSource to null first; UpdateSpreadPreviewCombo keeps the rows and updates
        /// them itself.
        /// </summary>
        private void ShowPreviewControl(BelnoRex belnoRex1)
        {
            IChartObjects chartObjects = belnoRex1.Workbook.ActiveSheet.ChartObjects;
            ListBox listBoxChartTypesSub = lsbSeriesOption;
            if (listBoxChartTypesSub.ItemsSource == null)
                listBoxChartTypesSub.ItemsSource = CreateSeriesOptions(belnoRex1, chartObjects[0].Chart);
            chartObjects[0].Left = 0;
            chartObjects[0].Top = 0;
            chartObjects[0].Width = belnoRex1.Width = SpreadPreview.Width;
            chartObjects[0].Height = belnoRex1.Height = SpreadPreview.Height;
            SpreadPreview.Content = belnoRex1;
            this.gridCombo.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Handles a per-series type change in the combo grid. It finds the row by the gallery's
        /// series index and rebuilds the settings with UIHelper.UpdateComboChartData. It then tries
        /// the preview with the row's axis, and once more with the opposite axis. If both fail, it
        /// shows an error and sets the gallery back to the row's stored type; the rows change only
        /// when a preview succeeds.
        /// </summary>
        private void cbbChartTypes_SelectedChartChanged(object sender, RoutedEventArgs e)
        {
            if (!_internalChanging) {
                _internalChanging = true;

                ComboChartInsertGallery chartGallery = e.OriginalSource as ComboChartInsertGallery;
                int seriesIndex = ((SeriesOptions)chartGallery.DataContext).SeriesIndex;
                ChartType chartType = FromChartName(chartGallery.SelectedChart);

                // Each row carries a distinct series index, so exactly one row matches.
                SeriesOptions options = this.lsbSeriesOption.Items.Cast<SeriesOptions>().Where(m => m.SeriesIndex == seriesIndex).First();
                this.lsbSeriesOption.SelectedItem = options;
                ChartCommand.SeriesChartTypeData[] settings = GetSeriesTypeDatas();
                // The series is looked up in _activeChart by the row's index; in change mode, that
                // chart is on the live sheet.
                GrapeCity.Spreadsheet.UI.UIHelper.UpdateComboChartData(settings, _activeChart.Series[options.SeriesIndex], chartType, options.IsSecondaryAxis);
                // Selecting subtype row 3 happens under the guard, so ChartTypes_SelectionChanged
                // does not rebuild previews; the description is therefore set by hand below.
                this.lsbChartTypes.SelectedIndex = 3;
                ListBoxItem item = (ListBoxItem)this.lsbChartTypes.Items[3];
                this.lblChartDescriptions.Content = resourceManager.GetString("Charts." + item.Name);

                if (!UpdateSpreadPreviewCombo(settings)) {
                    settings = GetSeriesTypeDatas();
                    GrapeCity.Spreadsheet.UI.UIHelper.UpdateComboChartData(settings, _activeChart.Series[options.SeriesIndex], chartType, !options.IsSecondaryAxis);
                    if (!UpdateSpreadPreviewCombo(settings)) {
                        MessageBox.Show(resourceManager.GetString("ChangeChartTypeError"), resourceManager.GetString("ChangeChartTypeErrorCaption"));
                        // Restoring the gallery raises this event again, which the guard turns
                        // away.
                        chartGallery.SelectedChart = ChartTypeToString(options.Type,true);
                    }
                }

                _internalChanging = false;
            }
        }

        #endregion Event

        /// <summary>
        /// Sets a tooltip on the subtype item under the mouse, taken from the same description
        /// resources as lblChartDescriptions. Items without a generated container are skipped, and
        /// the first hit ends the search.
        /// </summary>
        private void lsbChartTypes_MouseMove(object sender, MouseEventArgs e)
        {
            for (int i = 0; i < this.lsbChartTypes.Items.Count; i++) {
                ListBoxItem child = this.lsbChartTypes.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (child != null) {
                    if (VisualTreeHelper.GetDescendantBounds(child).Contains(e.GetPosition(child))) {
                        child.ToolTip = resourceManager.GetString("Charts." + child.Name);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles a series' secondary-axis checkbox. It finds the row by series name, selects the
        /// last subtype item under the guard, and rebuilds the combo preview with the new axis. If
        /// two series share a name, the first matching row is used. On failure it shows an error
        /// and sets the checkbox back, and the guard keeps that reset from re-entering this
        /// handler.
        /// </summary>
        private void IsSecondaryAxisCheckedChange(object sender, RoutedEventArgs e)
        {
            if (_internalChanging) {
                return;
            }

            _internalChanging = true;
            CheckBox checkBox = sender as CheckBox;
            SeriesOptions options = this.lsbSeriesOption.Items.Cast<SeriesOptions>().Where(m => m.SeriesName == ((SeriesOptions)checkBox.DataContext).SeriesName).First();
            this.lsbSeriesOption.SelectedItem = options;
            this.lsbChartTypes.SelectedIndex = this.lsbChartTypes.Items.Count - 1;
            // An indeterminate checkbox counts as unchecked.
            bool useSecondaryAxis = checkBox.IsChecked.HasValue && checkBox.IsChecked.Value;
            ChartCommand.SeriesChartTypeData[] settings = GetSeriesTypeDatas();
            GrapeCity.Spreadsheet.UI.UIHelper.UpdateComboChartData(settings, _activeChart.Series[options.SeriesIndex], options.Type, useSecondaryAxis);

            if (!UpdateSpreadPreviewCombo(settings)) {
                MessageBox.Show(resourceManager.GetString("ChangeChartTypeError"), resourceManager.GetString("ChangeChartTypeErrorCaption"));
                checkBox.IsChecked = !useSecondaryAxis;
            }

            _internalChanging = false;
        }
    }
}
