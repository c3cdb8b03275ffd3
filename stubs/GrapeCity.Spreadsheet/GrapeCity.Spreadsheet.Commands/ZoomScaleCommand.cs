// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using GrapeCity.Spreadsheet;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>Sets a worksheet's zoom in percent; undo puts the previous zoom back.</summary>
    public sealed partial class ZoomScaleCommand : Command
    {
        private readonly int _zoom;
        private int _previous;

        public ZoomScaleCommand(Worksheet worksheet, int zoom)
            : base(worksheet)
        {
            _zoom = zoom;
        }

        protected override void SaveUndoStateCore()
        {
            _previous = Worksheet.View.ZoomScale;
        }

        protected override void ExecuteCore(ref CommandResult commandResult, bool redo)
        {
            Worksheet.View.ZoomScale = _zoom;
            LayoutChanged();
            commandResult = new CommandResult(true, CommandActions.None, Worksheet, null) { ActionCategory = UI.ActionCategory.InvalidateLayout };
        }

        public override CommandResult Undo(bool fireEvent = true)
        {
            Worksheet.View.ZoomScale = _previous;
            LayoutChanged();
            return new CommandResult(true, CommandActions.None, Worksheet, null);
        }

        /// <summary>The sheet is laid out again at the new scale.</summary>
        private void LayoutChanged()
        {
            Worksheet.WorkbookSet?.UIManager?.DataChanged(Worksheet, -1, -1, -1, -1, UI.ActionCategory.InvalidateLayout);
        }
    }
}
