// Stands in for the spreadsheet engine, which can't be had: the drawing, chart and printing
// members of a worksheet that the parts call (the core of Worksheet is in Worksheet.cs).
using System.Linq;
using GrapeCity.Spreadsheet.Charts;
using GrapeCity.Spreadsheet.Data;
using GrapeCity.Spreadsheet.Drawing;
using GrapeCity.Spreadsheet.Printing;

namespace GrapeCity.Spreadsheet
{
    public partial class Worksheet
    {
        private WorksheetDrawing _drawing;
        private PageSetup _pageSetup;
        private DataManager _dataManager;

        /// <summary>The sheet's drawing objects; the factory makes the drawing layer the first time it is asked for.</summary>
        public IShapes Shapes
        {
            get { return Drawing; }
        }

        /// <summary>The sheet's charts, in the order they were added.</summary>
        public IChartObjects ChartObjects
        {
            get { return Drawing; }
        }

        /// <summary>The picture shown behind the cells; null when there is none.</summary>
        public GrapeCity.Drawing.Image BackgroundImage { get; }

        public IPageSetup PageSetup
        {
            get { return _pageSetup ?? (_pageSetup = new PageSetup(Xl.PageSetup)); }
        }

        /// <summary>Binds the sheet to a data source.</summary>
        public DataManager DataManager
        {
            get { return _dataManager ?? (_dataManager = new DataManager(this)); }
        }

        /// <summary>Fits the rows or columns from first to last to their contents, as the view measures them.</summary>
        internal void AutoFit(bool isColumn, int first, int last)
        {
            if (isColumn)
            {
                AutoFitColumn(first, last, true);
            }
            else
            {
                AutoFitRow(first, last, true);
            }
        }

        /// <summary>
        /// Gradient fills given to blocks of cells while the workbook is open, the last given to a
        /// cell counting; a null effect took the gradient away. The file keeps only the gradient's
        /// first colour, as a solid fill.
        /// </summary>
        private readonly System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Reference, GradientFillEffect>> _gradients =
            new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Reference, GradientFillEffect>>();

        /// <summary>Gives a block of cells a gradient fill, or (null) takes theirs away.</summary>
        internal void SetGradient(Reference area, GradientFillEffect effect)
        {
            if (effect != null || _gradients.Any(g => g.Key.IsIntersected(area)))
            {
                _gradients.Add(new System.Collections.Generic.KeyValuePair<Reference, GradientFillEffect>(area, effect));
            }
        }

        /// <summary>A copy of the gradient fills given so far, for RestoreGradients.</summary>
        internal System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Reference, GradientFillEffect>> CopyGradients()
        {
            return new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Reference, GradientFillEffect>>(_gradients);
        }

        /// <summary>Gives the cells of the area the gradient fills a copy held for them; the cells outside it keep theirs.</summary>
        internal void RestoreGradients(Reference area, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Reference, GradientFillEffect>> gradients)
        {
            SetGradient(area, null);
            foreach (var gradient in gradients)
            {
                if (gradient.Key.IsIntersected(area))
                {
                    SetGradient(gradient.Key.IntersectWith(ref area), gradient.Value);
                }
            }
        }

        /// <summary>The gradient fill of a cell; null when it has none.</summary>
        internal GradientFillEffect GetGradient(int row, int column)
        {
            for (int i = _gradients.Count - 1; i >= 0; i--)
            {
                if (_gradients[i].Key.IsIntersected(row, column, row, column))
                {
                    return _gradients[i].Value;
                }
            }
            return null;
        }

        /// <summary>The sheet's conditional-format rules, in the order they were added.</summary>
        internal System.Collections.Generic.List<FormatCondition> FormatConditionList { get; } = new System.Collections.Generic.List<FormatCondition>();

        /// <summary>The sheet's validation rules; null when it has none.</summary>
        public DataValidations DataValidations
        {
            get { return Xl.DataValidations.Any() ? new DataValidations(this) : null; }
        }

        /// <summary>
        /// Hands the view the cells whose value breaks their validation rule, to circle them; the
        /// cells looked at are those of the rules within the sheet's used area (the cells beyond
        /// it are blank). False when the view cannot show them.
        /// </summary>
        public bool CircleInvalid()
        {
            var cells = new System.Collections.Generic.List<CellReference>();
            DataValidations validations = DataValidations;
            ClosedXML.Excel.IXLRange used = Xl.RangeUsed();
            if (validations != null && used != null)
            {
                foreach (ClosedXML.Excel.IXLDataValidation rule in Xl.DataValidations)
                {
                    foreach (ClosedXML.Excel.IXLRange range in rule.Ranges)
                    {
                        ClosedXML.Excel.IXLRangeAddress area = range.RangeAddress.Intersection(used.RangeAddress);
                        if (!area.IsValid)
                        {
                            continue;
                        }
                        for (int row = area.FirstAddress.RowNumber - 1; row < area.LastAddress.RowNumber; row++)
                        {
                            for (int column = area.FirstAddress.ColumnNumber - 1; column < area.LastAddress.ColumnNumber; column++)
                            {
                                if (!validations.Execute(row, column, Cells[row, column].Value ?? DataValidation.Null).IsValid)
                                {
                                    cells.Add(new CellReference(row, column));
                                }
                            }
                        }
                    }
                }
            }
            var ui = WorkbookSet?.UIManager;
            return ui != null && ui.InvalidCellsFound(this, cells.ToArray());
        }

        /// <summary>Takes the validation circles away.</summary>
        public bool ClearCircles()
        {
            var ui = WorkbookSet?.UIManager;
            return ui != null && ui.InvalidCellsFound(this, null);
        }

        /// <summary>True when the sheet is bound to a data source.</summary>
        public bool IsBindingData()
        {
            return _dataManager != null && _dataManager.DataSource != null;
        }

        /// <summary>
        /// Takes copies of the charts and the selection of the sheet this one was copied from.
        /// </summary>
        internal void CopyChartsAndSelection(Worksheet source)
        {
            Drawing.CopyCharts(source.Drawing);
            View.CopySelection(source.View);
        }

        /// <summary>The sheet's drawing layer; the factory makes it the first time it is asked for.</summary>
        public WorksheetDrawing Drawing
        {
            get { return _drawing ?? (_drawing = (Factory ?? Factory.Default).CreateWorksheetDrawing(this)); }
        }
    }
}
