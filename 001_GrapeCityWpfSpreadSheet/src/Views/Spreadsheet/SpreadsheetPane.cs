using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.UI;
using GrapeCity.Wpf.SpreadSheet.CellType;
using GrapeCity.Wpf.SpreadSheet.Controls;
using Size = System.Windows.Size;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// One pane of the active sheet: the cell viewport and, for the first pane row and column, the
    /// column and row headers (and their outline bars). The pane scrolls its viewports, starts
    /// and stops cell editing, and hands mouse presses to the element under the mouse that
    /// provides an interaction.
    /// </summary>
    internal sealed class SpreadsheetPane : Pane
    {
        internal HeaderViewport _columnHeader;
        internal HeaderViewport _rowHeader;
        private readonly System.Windows.Controls.Border _corner;
        private GrapeCity.Wpf.SpreadSheet.Controls.Outline _rowOutline;
        private GrapeCity.Wpf.SpreadSheet.Controls.Outline _columnOutline;
        private InteractionConsumer _consumer;
        private Point _pressPoint;

        internal SpreadsheetPane(BelnoRex spread, int paneRow, int paneColumn)
            : base(PaneType.Spreadsheet, spread)
        {
            PaneRow = paneRow;
            PaneColumn = paneColumn;
            Worksheet worksheet = spread.ActiveSheet;

            Viewport = new Viewport(spread, this, worksheet);
            Viewport.AddLayer(new GridLineLayer(Viewport));
            Viewport.AddLayer(new CellsContentLayer(Viewport));
            Viewport.AddLayer(new MergedCellsContentLayer(Viewport));
            Viewport.AddLayer(new HoverCellLayer(Viewport));
            Viewport.AddLayer(new BorderLayer(Viewport));
            Viewport.AddLayer(new TableLayer(Viewport));
            Viewport.AddLayer(new SelectionLayer(Viewport));
            Viewport.AddLayer(new FormulaSelectionLayer(Viewport));
            Viewport.AddLayer(new FilterLayer(Viewport));
            Viewport.AddLayer(new ShapesLayer(Viewport));
            Viewport.AddLayer(new DataValidationLayer(Viewport));
            Viewport.AddLayer(new EditingLayer(Viewport));
            Children.Add(Viewport);

            if (paneRow == 0)
            {
                var header = new ColumnHeaderViewport(spread, this, worksheet);
                header.AddLayer(new ColumnHeaderCellsContentLayer(header));
                header.AddLayer(new MergedCellsContentLayer(header));
                header.AddLayer(new GridLineLayer(header));
                header.AddLayer(new HeaderSelectionLayer(header));
                header.AddLayer(new HeaderResizerLayer(header, true, false));
                header.AddLayer(new DragDropRowColumnLayer(header));
                header.BorderThickness = new Thickness(0, 0, 0, 1);
                _columnHeader = header;
                Children.Add(header);
            }
            if (paneColumn == 0)
            {
                var header = new RowHeaderViewport(spread, this, worksheet);
                header.AddLayer(new CellsContentLayer(header));
                header.AddLayer(new MergedCellsContentLayer(header));
                header.AddLayer(new GridLineLayer(header));
                header.AddLayer(new HeaderSelectionLayer(header));
                header.AddLayer(new HeaderResizerLayer(header, false, false));
                header.AddLayer(new DragDropRowColumnLayer(header));
                header.BorderThickness = new Thickness(0, 0, 1, 0);
                _rowHeader = header;
                Children.Add(header);
            }
            if (_columnHeader != null && _rowHeader != null)
            {
                _corner = new System.Windows.Controls.Border
                {
                    Background = SystemColors.ControlBrush,
                    BorderBrush = SystemColors.ControlDarkBrush,
                    BorderThickness = new Thickness(0, 0, 1, 1),
                };
                Children.Add(_corner);
            }
            UpdateOutline();
        }

        /// <summary>
        /// The cell viewport of the pane.
        /// </summary>
        internal Viewport Viewport { get; }

        // A sheet that hides its headings (View tab, Headings) gives them no room.
        private double ColumnHeaderHeight => _columnHeader == null || !Viewport.Worksheet.View.DisplayHeadings ? 0 : Spread.LayoutData.GetRowLayoutModel(ViewportType.ColumnHeader).TotalSize;

        private double RowHeaderWidth => _rowHeader == null || !Viewport.Worksheet.View.DisplayHeadings ? 0 : Spread.LayoutData.GetColumnLayoutModel(ViewportType.RowHeader).TotalSize;

        /// <summary>
        /// The width of the outline bar left of the row header: a button for each level and one
        /// more; 0 without a bar.
        /// </summary>
        private double RowOutlineWidth => OutlineSize(_rowOutline, false);

        /// <summary>
        /// The height of the outline bar above the column header; 0 without a bar.
        /// </summary>
        private double ColumnOutlineHeight => OutlineSize(_columnOutline, true);

        private static double OutlineSize(GrapeCity.Wpf.SpreadSheet.Controls.Outline outline, bool horizontal)
        {
            if (outline == null)
            {
                return 0;
            }
            outline.GetOutlineButtonSize(horizontal, out _, out double size);
            return size;
        }

        /// <summary>
        /// Beside the row header the pane shows the outline bar of the rows, above the column
        /// header that of the columns (each with its level buttons by the headers' corner) while
        /// the sheet shows outlines and they have levels; a bar kept is drawn again.
        /// </summary>
        private void UpdateOutline()
        {
            Worksheet sheet = Spread.ActiveSheet;
            bool display = sheet != null && sheet.View.DisplayOutline;
            _rowOutline = UpdateOutline(_rowOutline, _rowHeader != null && display && sheet.LayoutManager.IsOutlineAvailable(true),
                () => new GrapeCity.Wpf.SpreadSheet.Controls.Outline(sheet.Outline, false, this, _columnHeader != null));
            _columnOutline = UpdateOutline(_columnOutline, _columnHeader != null && display && sheet.LayoutManager.IsOutlineAvailable(false),
                () => new GrapeCity.Wpf.SpreadSheet.Controls.Outline(sheet.ColumnOutline, true, this, _rowHeader != null));
        }

        private GrapeCity.Wpf.SpreadSheet.Controls.Outline UpdateOutline(GrapeCity.Wpf.SpreadSheet.Controls.Outline outline, bool show,
            Func<GrapeCity.Wpf.SpreadSheet.Controls.Outline> create)
        {
            if (show && outline == null)
            {
                outline = create();
                outline.IsEnabled = !Spread.IsEditing;
                Children.Add(outline);
            }
            else if (!show && outline != null)
            {
                Children.Remove(outline);
                outline = null;
            }
            else
            {
                outline?.Refresh();
            }
            return outline;
        }

        #region layout

        protected override Size MeasureOverride(Size availableSize)
        {
            double width = double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width;
            double height = double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height;
            double outlineWidth = Math.Min(RowOutlineWidth, width);
            double outlineHeight = Math.Min(ColumnOutlineHeight, height);
            double headerWidth = Math.Min(RowHeaderWidth, width - outlineWidth);
            double headerHeight = Math.Min(ColumnHeaderHeight, height - outlineHeight);
            double cellWidth = Math.Max(0, width - outlineWidth - headerWidth);
            double cellHeight = Math.Max(0, height - outlineHeight - headerHeight);
            Viewport.Measure(new Size(cellWidth, cellHeight));
            _columnHeader?.Measure(new Size(cellWidth, headerHeight));
            _rowHeader?.Measure(new Size(headerWidth, cellHeight));
            _corner?.Measure(new Size(headerWidth, headerHeight));
            if (_rowOutline != null)
            {
                _rowOutline.CornerSize = new Size(outlineWidth, headerHeight);
                _rowOutline.Measure(new Size(outlineWidth, height - outlineHeight));
            }
            if (_columnOutline != null)
            {
                _columnOutline.CornerSize = new Size(headerWidth, outlineHeight);
                _columnOutline.Measure(new Size(width - outlineWidth, outlineHeight));
            }
            return new Size(width, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double outlineWidth = Math.Min(RowOutlineWidth, finalSize.Width);
            double outlineHeight = Math.Min(ColumnOutlineHeight, finalSize.Height);
            double headerWidth = Math.Min(RowHeaderWidth, finalSize.Width - outlineWidth);
            double headerHeight = Math.Min(ColumnHeaderHeight, finalSize.Height - outlineHeight);
            double left = outlineWidth + headerWidth;
            double top = outlineHeight + headerHeight;
            double cellWidth = Math.Max(0, finalSize.Width - left);
            double cellHeight = Math.Max(0, finalSize.Height - top);
            Viewport.Arrange(new Rect(left, top, cellWidth, cellHeight));
            _columnHeader?.Arrange(new Rect(left, outlineHeight, cellWidth, headerHeight));
            _rowHeader?.Arrange(new Rect(outlineWidth, top, headerWidth, cellHeight));
            _corner?.Arrange(new Rect(outlineWidth, outlineHeight, headerWidth, headerHeight));
            _rowOutline?.Arrange(new Rect(0, outlineHeight, outlineWidth, finalSize.Height - outlineHeight));
            _columnOutline?.Arrange(new Rect(outlineWidth, 0, finalSize.Width - outlineWidth, outlineHeight));
            OnAfterArranged();
            return finalSize;
        }

        /// <summary>
        /// After the pane got its size the viewports know how much they show; a viewport whose
        /// range changed with the size draws again.
        /// </summary>
        internal override void OnAfterArranged()
        {
            if (Viewport.UpdateRowColumn(Viewport.RenderSize))
            {
                Viewport.Refresh();
            }
        }

        /// <summary>
        /// The height the pane wants out of the sheet's height: a frozen or split top pane is as
        /// high as its headers and the rows above the split; other panes take what they get.
        /// </summary>
        internal override double CalculatePaneHeight(double worksheetHeight)
        {
            var view = Spread.ActiveSheet.View;
            if (PaneRow == 0 && view.SplitRow > 0)
            {
                LayoutModel rows = Spread.LayoutData.GetRowLayoutModel(ViewportType.Cell);
                int index = rows.GetViewIndex(view.SplitRow);
                index = index < 0 ? ~index : index;
                return Math.Min(worksheetHeight, ColumnOutlineHeight + ColumnHeaderHeight + (index == 0 ? 0 : rows.GetDistance(0, index)));
            }
            return worksheetHeight;
        }

        internal override double CalculatePaneWidth(double worksheetWidth)
        {
            var view = Spread.ActiveSheet.View;
            if (PaneColumn == 0 && view.SplitColumn > 0)
            {
                LayoutModel columns = Spread.LayoutData.GetColumnLayoutModel(ViewportType.Cell);
                int index = columns.GetViewIndex(view.SplitColumn);
                index = index < 0 ? ~index : index;
                return Math.Min(worksheetWidth, RowOutlineWidth + RowHeaderWidth + (index == 0 ? 0 : columns.GetDistance(0, index)));
            }
            return worksheetWidth;
        }

        /// <summary>
        /// Draws the viewports again.
        /// </summary>
        internal override void Refresh()
        {
            Viewport.Refresh();
            _columnHeader?.Refresh();
            _rowHeader?.Refresh();
            UpdateOutline();
            InvalidateMeasure();
        }

        /// <summary>
        /// Repaints the view cells row..row2, column..column2 of every layer; -1 on an axis means
        /// the whole axis.
        /// </summary>
        internal void Invalidate(int row, int column, int row2, int column2, ActionCategory category)
        {
            Viewport viewport = Viewport;
            if (row < 0)
            {
                row = viewport.Row;
                row2 = viewport.Row2;
            }
            if (column < 0)
            {
                column = viewport.Column;
                column2 = viewport.Column2;
            }
            row = Math.Max(row, viewport.Row);
            row2 = Math.Min(row2, viewport.Row2);
            column = Math.Max(column, viewport.Column);
            column2 = Math.Min(column2, viewport.Column2);
            if (row > row2 || column > column2)
            {
                return;
            }
            // The cell data of the range is read again.
            viewport.Refresh();
            _columnHeader?.Refresh();
            _rowHeader?.Refresh();
        }

        #endregion

        #region scrolling

        /// <summary>
        /// Works out where the pane must start so that view index newViewIndex shows as the mode
        /// asks; returns false when the pane need not move.
        /// </summary>
        protected internal override bool Scroll(bool isHorizontal, ref int newViewIndex, ref double offset, ScrollMode scrollMode = ScrollMode.TopLeft)
        {
            LayoutData layoutData = Spread.LayoutData;
            LayoutModel model = isHorizontal ? layoutData.GetColumnLayoutModel(ViewportType.Cell) : layoutData.GetRowLayoutModel(ViewportType.Cell);
            int count = model.Count;
            if (count == 0)
            {
                return false;
            }
            int target = Math.Max(0, Math.Min(newViewIndex, count - 1));
            Viewport viewport = Viewport;
            int first = isHorizontal ? viewport.Column : Math.Max(viewport.Row, 0);
            int last = isHorizontal ? viewport.Column2 : Math.Min(viewport.Row2, count - 1);
            double length = isHorizontal ? viewport.ActualWidth : viewport.ActualHeight;
            switch (scrollMode)
            {
                case ScrollMode.TopLeft:
                    newViewIndex = target;
                    return true;
                case ScrollMode.Center:
                    double size = model.GetSize(target);
                    newViewIndex = size >= length ? target : Math.Max(0, model.FindIndexBackward(target, (length - size) / 2, true));
                    offset = 0;
                    return newViewIndex != first;
                default:
                    // Nearest, OneStep and TwoStep move only as far as needed to show the target.
                    if (target < first)
                    {
                        newViewIndex = target;
                    }
                    else if (target >= last && model.GetEndPostion(target) - model.GetStartPostion(first) > length)
                    {
                        int start = model.FindIndexBackward(target, length, true);
                        if (start < count - 1 && model.GetSize(start, target) > length)
                        {
                            start++;
                        }
                        newViewIndex = Math.Min(Math.Max(start, first + 1), target);
                    }
                    else
                    {
                        newViewIndex = first;
                        return false;
                    }
                    offset = 0;
                    return newViewIndex != first;
            }
        }

        #endregion

        #region editing

        /// <summary>
        /// Starts editing the active cell: the cell type's editor, or a text box holding the
        /// cell's editing text. Typed text replaces that text.
        /// </summary>
        internal override bool StartEditing(object parameter)
        {
            BelnoRex spread = Spread;
            Worksheet worksheet = spread.ActiveSheet;
            if (worksheet == null)
            {
                return false;
            }
            worksheet.View.GetActiveCell(out int row, out int column);
            // On the new data row the edited cell is the one a press or Tab moved its anchor to.
            if (spread.IsNewRowSelected)
            {
                column = spread._newRowAnchorColumn;
            }
            LayoutData layoutData = spread.LayoutData;
            int viewRow = spread.IsNewRowSelected ? Viewport.NewRowIndex : layoutData.GetRowLayoutModel(ViewportType.Cell).GetViewIndex(row);
            int viewColumn = layoutData.GetColumnLayoutModel(ViewportType.Cell).GetViewIndex(column);
            if (viewRow < 0 || viewColumn < 0)
            {
                return false;
            }

            var context = new PaintingContext(Viewport);
            CellData data = spread.IsNewRowSelected
                ? spread.GetNewRowCellData(column, false)
                : LayoutData.CreateCellDataFromModelIndexes(worksheet, row, column, true);
            CellTypeBase cellType = data?.CellType ?? context.DefaultCellType;
            FrameworkElement editor;
            try
            {
                editor = cellType.GetEditingElement(context, viewRow, viewColumn, data, parameter as EventArgs);
            }
            catch (System.ComponentModel.LicenseException e)
            {
                // A licensed editor (mask, combo box) the licence refuses: the refusal shows and
                // the cell is not edited.
                BuiltInCommands.ShowRefusal(e.Message);
                return false;
            }
            // A cell type's editor starts without the typed text; it is typed into it once focused.
            TextCompositionEventArgs typedText = parameter as TextCompositionEventArgs;
            if (editor == null)
            {
                typedText = null;
                var textBox = new TextBox
                {
                    BorderThickness = new Thickness(0),
                    Padding = new Thickness(1, 0, 1, 0),
                    AcceptsReturn = false,
                };
                string text = spread.GetEditingText(out _, out _);
                if (parameter is TextCompositionEventArgs typed)
                {
                    text = typed.Text;
                }
                textBox.Text = text;
                textBox.CaretIndex = text.Length;
                editor = textBox;
            }

            Viewport.EditingLayer.AttachEditingControl(editor, viewRow, viewColumn);
            spread.SetEditingControl(viewRow, viewColumn, cellType, editor);
            if (!(parameter is GcFormulaBar))
            {
                editor.Dispatcher.BeginInvoke(new Action(() =>
                {
                    editor.Focus();
                    if (typedText != null && Keyboard.FocusedElement != null)
                    {
                        TextCompositionManager.StartComposition(new TextComposition(InputManager.Current, Keyboard.FocusedElement, typedText.Text));
                    }
                }), System.Windows.Threading.DispatcherPriority.Input);
            }
            return true;
        }

        internal override StopEditingResult StopEditing(bool cancel, bool changeSelections, bool arrayFormula)
        {
            return StopEditingInternal(Spread, cancel, changeSelections, arrayFormula);
        }

        /// <summary>
        /// Ends the edit of the control, also when the edited sheet is not the active one: reads
        /// the editor's value, checks it and puts it into the cell with an undoable command.
        /// Returns Cancel when the value was refused and editing goes on.
        /// </summary>
        internal static StopEditingResult StopEditingInternal(BelnoRex spread, bool cancel, bool changeSelections, bool arrayFormula)
        {
            FrameworkElement editor = spread.EditingControl;
            Worksheet worksheet = spread.WorkingWorksheet ?? spread.ActiveSheet;
            if (editor == null || worksheet == null || cancel)
            {
                return StopEditingResult.Normal;
            }
            int row = spread.ModelEditingRow;
            int column = spread.ModelEditingColumn;
            CellTypeBase cellType = spread.EditingCellType ?? UniversalCellType.FromWorkbook(worksheet.Workbook);
            EditingData data = cellType.GetEditingValue(worksheet, row, column, editor);
            if (row < 0)
            {
                // The new data row keeps its values until the row is added, through an undoable edit.
                worksheet.WorkbookSet.CommandManager.Execute(new UI.Commands.NewDataRowCellEditCommand((UI.WpfWorksheet)worksheet, column, column, data), null, true);
                return StopEditingResult.Normal;
            }
            var command = CellTypeBase.GetEditingCommand(worksheet, row, column, arrayFormula, ref data);
            if (command == null)
            {
                return StopEditingResult.Normal;
            }
            if (ReferenceEquals(command, CellTypeBase.CancelCommand))
            {
                return StopEditingResult.Cancel;
            }
            var result = worksheet.WorkbookSet.CommandManager.Execute(command, null, true);
            if (!result.Success && result.CustomData != null)
            {
                // A refused edit (a locked cell of a protected sheet, a header repeating another
                // of its table) shows its reason, as a refused clearing does.
                BuiltInCommands.ShowRefusal(result.CustomData.ToString());
            }
            return StopEditingResult.Normal;
        }

        internal override bool InsideEditingArea(MouseEventArgs mouseEvent)
        {
            FrameworkElement editor = Spread.EditingControl;
            if (editor == null || !editor.IsVisible)
            {
                return false;
            }
            Point point = mouseEvent.GetPosition(editor);
            return point.X >= 0 && point.Y >= 0 && point.X <= editor.ActualWidth && point.Y <= editor.ActualHeight;
        }

        /// <summary>
        /// Turns the outline buttons of every pane on or off.
        /// </summary>
        internal static void SetOutlineEnable(bool enabled, BelnoRex spread)
        {
            if (!spread.ControlsCreated)
            {
                return;
            }
            for (int r = 0; r < spread.RowViewportCount; r++)
            {
                for (int c = 0; c < spread.ColumnViewportCount; c++)
                {
                    SpreadsheetPane pane = spread.GetPane(r, c);
                    if (pane != null)
                    {
                        foreach (UIElement child in pane.Children)
                        {
                            if (child is GrapeCity.Wpf.SpreadSheet.Controls.Outline outline)
                            {
                                outline.IsEnabled = enabled;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region state and input

        /// <summary>
        /// Called as the control takes the keyboard and as the selection is laid out. The pane keeps
        /// no state of its own for it: the control finds the active pane from the sheet's layout.
        /// </summary>
        internal void UpdateActivePaneState()
        {
        }

        internal override void RefreshVolatileCells()
        {
            Spread.WorkbookInternal.WorkbookSet.CalculationEngine.TriggerVolatileCells();
            Refresh();
        }

        /// <summary>
        /// Shapes are drawn by the shapes layer; a changed shape is drawn again there.
        /// </summary>
        internal void InvalidateDrawingObject(GrapeCity.Spreadsheet.Drawing.IShape shape)
        {
            Viewport.ShapesLayer?.Refresh();
        }

        protected internal override bool IsPreventCancellingAction()
        {
            return _consumer != null && _consumer.IsProcessing;
        }

        /// <summary>
        /// Ends a running mouse interaction without finishing it.
        /// </summary>
        internal void CancelProcessingConsumer()
        {
            InteractionConsumer consumer = _consumer;
            _consumer = null;
            Spread.AutoScrollManager.Stop();
            if (consumer != null)
            {
                consumer.CancelMouseProcessing();
                if (IsMouseCaptured)
                {
                    ReleaseMouseCapture();
                }
            }
        }

        internal override bool IsGrayArea(MouseEventArgs e)
        {
            Point point = e.GetPosition(Viewport);
            if (point.X < 0 || point.Y < 0)
            {
                return false;
            }
            Viewport.GetCellLocation(point, out int row, out int column);
            return row < 0 || column < 0;
        }

        internal override void ProcessPreviewKeyDown(KeyEventArgs e)
        {
            Viewport.ShapesLayer?.ProcessPreviewKeyDown(e);
        }

        internal override void ProcessPreviewKeyUp(KeyEventArgs e)
        {
            Viewport.ShapesLayer?.ProcessPreviewKeyUp(e);
        }

        /// <summary>
        /// A press on an element that provides an interaction starts it; the pane then keeps the
        /// mouse until release.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled)
            {
                return;
            }
            // The corner of the headers selects every cell.
            if (_corner != null && ReferenceEquals(e.OriginalSource, _corner))
            {
                if (!Spread.IsEditing || Spread.StopCellEditing() != StopEditingResult.Cancel)
                {
                    Spread.Focus();
                    BuiltInCommands.SelectAll.Execute(null, Spread);
                }
                e.Handled = true;
                return;
            }
            IConsumerProvider provider = FindProvider(e.OriginalSource as DependencyObject);
            if (provider == null || !provider.IsConsummerAvailable(e))
            {
                return;
            }
            // A double click on a cell edits it.
            if (e.ClickCount == 2 && provider is SelectionLayer && !Spread.IsEditing)
            {
                BuiltInCommands.EditActiveCell.Execute(e, Spread);
                e.Handled = true;
                return;
            }
            if (Spread.IsEditing && provider.ShouldStopEditing(Spread, e)
                && Spread.StopCellEditing() == StopEditingResult.Cancel)
            {
                e.Handled = true;
                return;
            }
            // A press on a cell or header takes the keyboard to the control; an edit that goes on
            // (a reference picked into a formula) keeps it in its editor.
            if (!Spread.IsEditing)
            {
                Spread.Focus();
            }
            InteractionConsumer consumer = provider.GetConsumer(e);
            if (consumer == null)
            {
                return;
            }
            consumer.ProcessMouseDown(e);
            // A press on the cells or a header ends the selection of shapes and charts.
            if (consumer.ShouldDeselectDrawingObjects())
            {
                Viewport.ShapesLayer?.DeselectAll();
            }
            if (consumer.ShouldFinishedByMouseDown(e))
            {
                consumer.OnFinishedByMouseDown(e);
                consumer.StartMouseProcessing(CreateInfo(consumer, e));
                consumer.FinishMouseProcessing(CreateInfo(consumer, e));
                e.Handled = true;
                return;
            }
            _consumer = consumer;
            _pressPoint = e.GetPosition(this);
            consumer.StartMouseProcessing(CreateInfo(consumer, e));
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            InteractionConsumer consumer = _consumer;
            if (consumer != null)
            {
                consumer.ProcessingMouse(CreateInfo(consumer, e));
                // Beyond the viewport's edge the pane keeps scrolling and the drag follows.
                Spread.AutoScrollManager.Update(this, e.GetPosition(Viewport), consumer.IsAllowHorizontalScroll, consumer.IsAllowVerticalScroll,
                    () =>
                    {
                        if (_consumer != null)
                        {
                            _consumer.ProcessingMouse(CreateInfo(_consumer, new MouseEventArgs(Mouse.PrimaryDevice, 0)));
                        }
                    });
                Cursor cursor = consumer.GetCursor();
                if (cursor != null)
                {
                    Mouse.OverrideCursor = cursor;
                }
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            InteractionConsumer consumer = _consumer;
            if (consumer != null)
            {
                _consumer = null;
                Spread.AutoScrollManager.Stop();
                var info = CreateInfo(consumer, e);
                consumer.FinishMouseProcessing(info);
                Mouse.OverrideCursor = null;
                ReleaseMouseCapture();
                if (info.TriggerVolatileCellsAfterFinished)
                {
                    RefreshVolatileCells();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// A right press on a cell or a header that lies outside the selection selects it as a
        /// left press does; the menu shows on release.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            if (e.Handled || _consumer != null)
            {
                return;
            }
            IConsumerProvider provider = FindProvider(e.OriginalSource as DependencyObject);
            if (provider == null && !ReferenceEquals(e.OriginalSource, _corner))
            {
                return;
            }
            if (Spread.IsEditing && (provider == null || provider.ShouldStopEditing(Spread, e))
                && Spread.StopCellEditing() == StopEditingResult.Cancel)
            {
                e.Handled = true;
                return;
            }
            if (!Spread.IsEditing)
            {
                Spread.Focus();
            }
            if ((provider is SelectionLayer || provider is HeaderViewport) && provider.IsAllowSelectionLayerHandleRightClick()
                && provider.IsConsummerAvailable(e) && !IsInSelection(e))
            {
                InteractionConsumer consumer = provider.GetConsumer(e);
                consumer.StartMouseProcessing(CreateInfo(consumer, e));
                consumer.FinishMouseProcessing(CreateInfo(consumer, e));
            }
            e.Handled = true;
        }

        /// <summary>
        /// After a right press on the cells or headers, the control's menu (the one the
        /// BeforeRightClick handlers leave) shows where the mouse is.
        /// </summary>
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            if (e.Handled || _consumer != null || Spread.IsEditing)
            {
                return;
            }
            IConsumerProvider provider = FindProvider(e.OriginalSource as DependencyObject);
            if ((provider == null && !ReferenceEquals(e.OriginalSource, _corner)) || (provider != null && !provider.IsAllowSelectionLayerHandleRightClick()))
            {
                return;
            }
            System.Windows.Controls.ContextMenu menu = Spread.OnBeforeRightClick(Spread.ContextMenu);
            if (menu != null)
            {
                // The menu's offsets are taken from the control.
                menu.PlacementTarget = Spread;
                Spread.OnContextMenu(e.GetPosition(Spread), menu);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Whether the cell under the mouse (or, on a header, its whole row or column) is selected.
        /// </summary>
        private bool IsInSelection(MouseEventArgs e)
        {
            Worksheet sheet = Spread.ActiveSheet;
            Viewport.GetCellLocation(e.GetPosition(Viewport), out int row, out int column);
            LayoutData layoutData = Spread.LayoutData;
            row = row < 0 ? -1 : layoutData.GetRowLayoutModel(ViewportType.Cell).GetModelIndex(row);
            column = column < 0 ? -1 : layoutData.GetColumnLayoutModel(ViewportType.Cell).GetModelIndex(column);
            foreach (Reference s in sheet.View.GetSelections(true))
            {
                bool rowIn = row < 0 ? s.Row <= 0 && (s.Row2 < 0 || s.Row2 >= sheet.RowCount - 1) : s.Row < 0 || (s.Row <= row && row <= s.Row2);
                bool columnIn = column < 0 ? s.Column <= 0 && (s.Column2 < 0 || s.Column2 >= sheet.ColumnCount - 1) : s.Column < 0 || (s.Column <= column && column <= s.Column2);
                if (rowIn && columnIn)
                {
                    return true;
                }
            }
            return false;
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            if (_consumer != null)
            {
                CancelProcessingConsumer();
                Mouse.OverrideCursor = null;
            }
        }

        private static IConsumerProvider FindProvider(DependencyObject element)
        {
            DependencyObject child = null;
            while (element != null)
            {
                if (element is IConsumerProvider provider)
                {
                    return provider;
                }
                // A press on a cell, or on the text a cell shows, selects through the selection
                // layer; shapes, editors and the other layers above keep theirs to themselves.
                if (element is Viewport viewport && viewport.SelectionLayer != null)
                {
                    return child == null || child is CellsContentLayer ? viewport.SelectionLayer : null;
                }
                if (element is SpreadsheetPane)
                {
                    return null;
                }
                child = element;
                element = VisualTreeHelper.GetParent(element);
            }
            return null;
        }

        /// <summary>
        /// The view cell under the mouse and the distance moved since the press.
        /// </summary>
        private ConsumerInfo CreateInfo(InteractionConsumer consumer, MouseEventArgs e)
        {
            Point inPane = e.GetPosition(this);
            Vector moved = inPane - _pressPoint;
            int viewRow = -1, viewColumn = -1;
            MousePositionOnCellPart part = MousePositionOnCellPart.TopLeft;
            if (consumer.IsRequiredCellPosition)
            {
                Point point = e.GetPosition(Viewport);
                Viewport.GetCellLocation(point, out int row, out int column);
                if (row >= 0)
                {
                    viewRow = row;
                }
                else if (column >= 0 && IsOnNewRow(point))
                {
                    viewRow = Viewport.NewRowIndex;
                }
                viewColumn = column < 0 ? -1 : column;
                if (row >= 0 && column >= 0)
                {
                    Rect cell = Viewport.GetRangeBounds(new Reference(row, column, row, column), false);
                    part = ConsumerInfo.GetPart(cell, point);
                }
            }
            return new ConsumerInfo(viewRow, viewColumn, part, moved);
        }

        /// <summary>
        /// Whether a point of the cell viewport lies on the bound sheet's new data row, shown above
        /// the first row (Row -1) or after the last (Row2 at the row count).
        /// </summary>
        private bool IsOnNewRow(Point point)
        {
            Viewport viewport = Viewport;
            if (viewport.Row != -1 && viewport.Row2 != Spread.LayoutData.GetRowLayoutModel(ViewportType.Cell).Count)
            {
                return false;
            }
            viewport.GetLayoutInfo(Viewport.NewRowIndex, Math.Max(viewport.Column, 0), out _, out double y, out _, out double height);
            return point.Y >= y && point.Y < y + height;
        }

        #endregion
    }
}
