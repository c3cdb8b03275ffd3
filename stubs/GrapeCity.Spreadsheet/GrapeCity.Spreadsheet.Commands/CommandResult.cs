// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.UI;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>
    /// What running or undoing a command came to: whether it worked, what it did, on which sheet,
    /// and the ranges to select afterwards.
    /// </summary>
    public partial struct CommandResult
    {
        /// <summary>A plain success that asks nothing of the view.</summary>
        public static readonly CommandResult Succeed = new CommandResult(true, CommandActions.None, null, null);

        private readonly Reference[] _selections;
        private WorksheetReference[] _copyingRanges;

        public CommandResult(bool success, CommandActions commandAction, IWorksheet worksheet, Reference[] selections)
            : this(success, commandAction, worksheet, selections, CellReference.Empty)
        {
        }

        public CommandResult(bool success, CommandActions commandAction, IWorksheet worksheet, Reference[] selections, CellReference activeCell)
        {
            Success = success;
            CommandAction = commandAction;
            Worksheet = worksheet;
            _selections = selections;
            ActiveCell = activeCell;
            ActionCategory = ActionCategory.None;
            TriggerVolatileCells = false;
            _copyingRanges = null;
            IsCutting = false;
            CustomData = null;
        }

        public bool Success { get; }

        /// <summary>The ranges a copy or cut command marked for pasting; empty when it marked none.</summary>
        public WorksheetReference[] CopyingRanges
        {
            get { return _copyingRanges ?? new WorksheetReference[0]; }
        }

        /// <summary>Whether the marked ranges are cut (moved on paste) rather than copied.</summary>
        public bool IsCutting { get; set; }

        /// <summary>Anything more the command reports, such as the message of a refusal.</summary>
        public object CustomData { get; set; }

        public CommandActions CommandAction { get; }

        public IWorksheet Worksheet { get; }

        /// <summary>The cell to make active; empty means the top-left cell of the last selection.</summary>
        public CellReference ActiveCell { get; set; }

        /// <summary>What the command changed, so the view knows what to redraw.</summary>
        public ActionCategory ActionCategory { get; set; }

        /// <summary>Whether volatile cells (NOW, RAND, ...) are to be recalculated after the command.</summary>
        public bool TriggerVolatileCells { get; set; }

        public int SelectionLength
        {
            get { return _selections == null ? 0 : _selections.Length; }
        }

        public Reference GetSelection(int index)
        {
            return _selections[index];
        }
    }
}
