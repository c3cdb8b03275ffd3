using System.Windows.Media;
using GrapeCity.Spreadsheet;
using GrapeCity.Wpf.SpreadSheet.CellType;
using GrapeCity.Wpf.SpreadSheet.UI;
using GrapeCity.Wpf.SpreadSheet.Views.Spreadsheet;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// What painting (or measuring) cells needs to know: the control, the sheet and, when painting
    /// a viewport, that viewport and its cell data. A context without a viewport measures at the
    /// sheet's zoom, or at 100% without a sheet.
    /// </summary>
    public sealed class PaintingContext
    {
        private readonly BelnoRex _spread;
        private readonly Worksheet _worksheet;
        private readonly Viewport _viewport;
        private StyleFormat _normalStyle;
        private bool _normalStyleLoaded;

        /// <summary>
        /// The sheet being edited while this paint runs (it may differ from the painted one when a
        /// formula picks references on another sheet); null when nothing is edited.
        /// </summary>
        internal Worksheet _editingWorksheet;

        internal PaintingContext(Viewport viewport)
            : this(viewport.Spread, viewport.Worksheet)
        {
            _viewport = viewport;
        }

        internal PaintingContext(BelnoRex spread, Worksheet worksheet)
        {
            _spread = spread;
            _worksheet = worksheet;
        }

        /// <summary>
        /// Gets the control that paints.
        /// </summary>
        public BelnoRex Spread => _spread;

        /// <summary>
        /// Gets the workbook of the control.
        /// </summary>
        public Workbook Workbook => _worksheet != null ? _worksheet.Workbook : _spread.WorkbookInternal;

        /// <summary>
        /// Gets the sheet that is painted; null when measuring without one.
        /// </summary>
        public Worksheet Worksheet => _worksheet;

        internal Viewport Viewport => _viewport;

        internal ViewportData ViewportData => _viewport?.ViewportData;

        /// <summary>
        /// Gets the zoom factor, 1 for 100%.
        /// </summary>
        public double ZoomScale => _worksheet == null ? 1d : _worksheet.View.ZoomScale / 100d;

        /// <summary>
        /// Gets the brush for the cell under the pointer, or null when hovering paints nothing.
        /// </summary>
        public Brush HoverCellBackground => _spread.HoverCellBackground;

        internal IBackgroundHoverManager HoverManager => _spread;

        /// <summary>
        /// The cell type used for cells that have none of their own.
        /// </summary>
        internal CellTypeBase DefaultCellType => UniversalCellType.FromWorkbook(Workbook);

        /// <summary>
        /// The workbook's normal style, read once per context. Returned by reference so the callers
        /// read its parts without copying the whole format.
        /// </summary>
        internal ref StyleFormat GetNormalStyleFormatRef()
        {
            if (!_normalStyleLoaded)
            {
                _normalStyle = Workbook.Styles.NormalStyle;
                _normalStyleLoaded = true;
            }
            return ref _normalStyle;
        }
    }
}
