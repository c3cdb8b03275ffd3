using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.UI;
using GrapeCity.Wpf.SpreadSheet.CellType;
using Size = System.Windows.Size;

namespace GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet
{
    /// <summary>
    /// Shows, when the control has a data validation template, an indicator beside the active cell
    /// if that cell is validated, and a red frame around it while its edit holds a value the
    /// validation refuses; and a red circle around each cell found invalid (Circle Invalid Data).
    /// Without a template, a list rule's items are offered by a drop-down button beside the active
    /// cell, and its rule's input message is shown below it.
    /// </summary>
    internal sealed class DataValidationLayer : UILayer
    {
        private readonly Control _indicator = new Control { Focusable = false };
        private readonly FilterButton _dropDown;
        private bool _indicatorHidden;
        private bool _isEditError;

        public DataValidationLayer(Viewport viewport) : base(viewport)
        {
            Children.Add(_indicator);
            _dropDown = new FilterButton(viewport.Spread, viewport.Worksheet, new DropDownCommand(this)) { Visibility = Visibility.Collapsed };
            Children.Add(_dropDown);
        }

        /// <summary>
        /// Hides the indicator; with the error state cleared too unless keepError.
        /// </summary>
        internal void HideActiveIndicator(bool keepError)
        {
            _indicatorHidden = true;
            if (!keepError)
            {
                _isEditError = false;
            }
            InvalidateMeasure();
            InvalidateVisual();
        }

        internal void ShowActiveIndicator()
        {
            _indicatorHidden = false;
            InvalidateMeasure();
            InvalidateVisual();
        }

        /// <summary>
        /// Marks whether the value being edited is refused; show brings the indicator back.
        /// </summary>
        internal void UpdateEditError(bool isError, bool show)
        {
            _isEditError = isError;
            if (show)
            {
                _indicatorHidden = false;
            }
            InvalidateMeasure();
            InvalidateVisual();
        }

        /// <summary>
        /// Moves the indicator to the active cell after the selection moved.
        /// </summary>
        internal void Sync()
        {
            InvalidateMeasure();
            InvalidateArrange();
            InvalidateVisual();
        }

        public override void Clear(int row, int column, int row2, int column2)
        {
        }

        public override void Draw(PaintingContext context, int row, int column, int row2, int column2, Size availableSize)
        {
            Sync();
        }

        internal override void Refresh()
        {
            Sync();
        }

        /// <summary>
        /// The bounds of the active cell in the viewport, or Rect.Empty when it is not shown or
        /// not validated, or the control has no data validation template.
        /// </summary>
        private Rect GetActiveCellBounds()
        {
            return Spread.DataValidationTemplate == null ? Rect.Empty : GetActiveCellBounds(out BuiltInDataValidation validation);
        }

        /// <summary>
        /// The bounds of the active cell in the viewport, or Rect.Empty when it is not shown or
        /// not validated; and its rule (also when it is not shown), or null.
        /// </summary>
        private Rect GetActiveCellBounds(out BuiltInDataValidation validation)
        {
            validation = null;
            BelnoRex spread = Spread;
            Worksheet sheet = Viewport.Worksheet;
            if (sheet == null || spread.IsNewRowSelected)
            {
                return Rect.Empty;
            }
            sheet.View.GetActiveCell(out int row, out int column);
            if (row < 0 || column < 0 || sheet.DataValidations == null || (validation = sheet.DataValidations[row, column] as BuiltInDataValidation) == null)
            {
                return Rect.Empty;
            }
            if (!spread.LayoutData.ConvertModelReferenceToViewReference(new Reference(row, column, row, column), out Reference viewRange))
            {
                return Rect.Empty;
            }
            Reference merged = Reference.Empty;
            if (Viewport.TryGetMergedCell(viewRange.Row, viewRange.Column, true, ref merged))
            {
                viewRange = merged;
            }
            return Viewport.GetRangeBounds(viewRange, true);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            BelnoRex spread = Spread;
            _indicator.Template = spread.DataValidationTemplate;
            _indicator.Style = spread.DataValidationStyle;
            _indicator.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            _dropDown.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return base.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Rect cell = GetActiveCellBounds();
            if (cell.IsEmpty || _indicatorHidden)
            {
                _indicator.Visibility = Visibility.Collapsed;
                _indicator.Arrange(new Rect(0, 0, 0, 0));
            }
            else
            {
                _indicator.Visibility = Visibility.Visible;
                Size size = _indicator.DesiredSize;
                _indicator.Arrange(new Rect(cell.Right, cell.Top, size.Width, size.Height > 0 ? size.Height : cell.Height));
            }
            ArrangeList();
            return finalSize;
        }

        /// <summary>
        /// Without a template: puts the drop-down beside the active cell when its rule is a list
        /// with an in-cell drop-down, and shows the rule's input message below the cell (the
        /// control's tooltip), or hides it when the active cell has no rule. A control showing
        /// only the print layout (a chart preview) shows neither, as it shows no selection.
        /// </summary>
        private void ArrangeList()
        {
            BelnoRex spread = Spread;
            BuiltInDataValidation validation = null;
            Rect cell = spread.DataValidationTemplate == null && spread.IsDisplaySelection ? GetActiveCellBounds(out validation) : Rect.Empty;
            if (!cell.IsEmpty && validation.Type == DataValidationType.List && validation.InCellDropdown)
            {
                _dropDown.Visibility = Visibility.Visible;
                Size size = _dropDown.DesiredSize;
                _dropDown.Arrange(new Rect(cell.Right, cell.Bottom - size.Height, size.Width, size.Height));
            }
            else
            {
                _dropDown.Visibility = Visibility.Collapsed;
                _dropDown.Arrange(new Rect(0, 0, 0, 0));
            }
            if (spread.DataValidationTemplate != null)
            {
                return;
            }
            if (validation == null)
            {
                spread.ShowTooltip(null, null, TooltipType.Others);
            }
            else if (!cell.IsEmpty)
            {
                Point at = Viewport.TranslatePoint(cell.BottomLeft, spread);
                spread.ShowTooltip(validation.InputTitle, validation.ShowInput ? validation.InputMessage : null, TooltipType.Others, at.X, at.Y);
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            DrawInvalidCells(dc);
            if (!_isEditError)
            {
                return;
            }
            Rect cell = GetActiveCellBounds();
            if (!cell.IsEmpty)
            {
                dc.DrawRectangle(null, new Pen(Brushes.Red, 2), cell);
            }
        }

        /// <summary>
        /// Circles the shown cells of the sheet's invalid cells (view positions; a hidden cell has
        /// a negative one).
        /// </summary>
        private void DrawInvalidCells(DrawingContext dc)
        {
            Worksheet sheet = Viewport.Worksheet;
            var uiData = sheet != null ? UI.WorksheetUIData.Get(Spread, sheet, false) : null;
            CellReference[] cells = uiData != null && uiData.HasInvalideCells ? uiData.InvalidCells : null;
            if (cells == null)
            {
                return;
            }
            var pen = new Pen(Brushes.Red, 1.5);
            foreach (CellReference cell in cells)
            {
                if (cell.Row < 0 || cell.Column < 0)
                {
                    continue;
                }
                Reference viewRange = new Reference(cell.Row, cell.Column, cell.Row, cell.Column);
                Reference merged = Reference.Empty;
                if (Viewport.TryGetMergedCell(cell.Row, cell.Column, true, ref merged))
                {
                    viewRange = merged;
                }
                Rect bounds = Viewport.GetRangeBounds(viewRange, true);
                if (!bounds.IsEmpty)
                {
                    bounds.Inflate(2, 2);
                    dc.DrawEllipse(null, pen, new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2), bounds.Width / 2, bounds.Height / 2);
                }
            }
        }

        /// <summary>
        /// Opens the items of the active cell's list below the drop-down; the chosen item goes
        /// into the cell as a typed entry does, through an undoable command; a refused one shows why.
        /// </summary>
        private sealed class DropDownCommand : ICommand
        {
            private readonly DataValidationLayer _layer;

            internal DropDownCommand(DataValidationLayer layer)
            {
                _layer = layer;
            }

            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }

            public bool CanExecute(object parameter)
            {
                return true;
            }

            public void Execute(object parameter)
            {
                BelnoRex spread = _layer.Spread;
                _layer.GetActiveCellBounds(out BuiltInDataValidation validation);
                if (validation == null)
                {
                    return;
                }
                var menu = new ContextMenu { PlacementTarget = _layer._dropDown, Placement = PlacementMode.Bottom };
                foreach (string item in validation.GetListItems())
                {
                    var menuItem = new MenuItem { Header = new TextBlock { Text = item } };
                    menuItem.Click += (s, e) =>
                    {
                        // The item goes in as the same text typed into the cell would: a number as a number, a date with its format.
                        Worksheet sheet = spread.ActiveSheet;
                        sheet.View.GetActiveCell(out int row, out int column);
                        CellTypeBase cellType = LayoutData.CreateCellDataFromModelIndexes(sheet, row, column, true)?.CellType ?? UniversalCellType.FromWorkbook(sheet.Workbook);
                        EditingData data = cellType.GetEditingValue(sheet, row, column, item);
                        var command = spread.CreateCellEditCommand(data);
                        if (command == null || ReferenceEquals(command, CellTypeBase.CancelCommand))
                        {
                            // Cancelled or retried on the refusal: the cell stays as it was, with nothing to undo.
                            return;
                        }
                        var result = spread.Workbook.WorkbookSet.CommandManager.Execute(command, spread.Workbook, true);
                        if (!result.Success && result.CustomData != null)
                        {
                            // A refused pick (a locked cell of a protected sheet) shows its reason, as a refused edit does.
                            BuiltInCommands.ShowRefusal(result.CustomData.ToString());
                        }
                    };
                    menu.Items.Add(menuItem);
                }
                menu.IsOpen = true;
            }
        }
    }
}
