// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using GrapeCity.Spreadsheet;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>
    /// A change to a workbook that the command manager runs, keeps for undo and runs again on redo.
    /// Before the first run the command saves what it needs to undo itself.
    /// </summary>
    public abstract partial class Command
    {
        protected Command(Worksheet worksheet)
        {
            Worksheet = worksheet;
        }

        /// <summary>The sheet the command works on; a command made without one works on the active sheet of the workbook it is run for.</summary>
        public Worksheet Worksheet { get; internal set; }

        /// <summary>The copy the command manager keeps on its undo list.</summary>
        public virtual Command Clone()
        {
            return (Command)MemberwiseClone();
        }

        /// <summary>Runs the command; on the first run (not a redo) the undo state is saved first.</summary>
        internal CommandResult Execute(bool redo)
        {
            if (!redo)
            {
                SaveUndoStateCore();
            }
            CommandResult result = default(CommandResult);
            ExecuteCore(ref result, redo);
            return result;
        }

        protected abstract void ExecuteCore(ref CommandResult commandResult, bool redo);

        /// <summary>Keeps what Undo puts back.</summary>
        protected abstract void SaveUndoStateCore();

        /// <summary>Puts back what the command changed.</summary>
        public abstract CommandResult Undo(bool fireEvent = true);
    }
}
