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
        protected Command()
            : this(null)
        {
        }

        protected Command(Worksheet worksheet)
        {
            Worksheet = worksheet;
            UndoSupport = UndoSupport.Full;
        }

        /// <summary>Whether the command manager keeps the command for undo.</summary>
        public UndoSupport UndoSupport { get; set; }

        /// <summary>The sheet the command works on; a command made without one works on the active sheet of the workbook it is run for.</summary>
        public Worksheet Worksheet { get; internal set; }

        /// <summary>The copy the command manager keeps on its undo list.</summary>
        public virtual Command Clone()
        {
            return (Command)MemberwiseClone();
        }

        /// <summary>
        /// Checks, without changing anything, whether the command can run now; when it can and
        /// keeps undo, it also saves what undo puts back.
        /// </summary>
        public CommandResult BeforeExecute()
        {
            CommandResult result = CanExecuteCore();
            if (result.Success && UndoSupport != UndoSupport.None)
            {
                SaveUndoStateCore();
            }
            return result;
        }

        /// <summary>Whether the command can run now; a refusal may carry its reason in CustomData.</summary>
        protected virtual CommandResult CanExecuteCore()
        {
            return new CommandResult(true, CommandActions.None, Worksheet, null);
        }

        /// <summary>Runs the command; on the first run (not a redo) the undo state is saved first.</summary>
        internal CommandResult Execute(bool redo)
        {
            CommandResult result = redo ? new CommandResult(true, CommandActions.None, Worksheet, null) : BeforeExecute();
            if (!result.Success)
            {
                return result;
            }
            ExecuteCore(ref result, redo);
            return result;
        }

        protected abstract void ExecuteCore(ref CommandResult commandResult, bool redo);

        /// <summary>Keeps what Undo puts back; a command that changes nothing keeps nothing.</summary>
        protected virtual void SaveUndoStateCore()
        {
        }

        /// <summary>Puts back what the command changed; a command that changes nothing has nothing to put back.</summary>
        public virtual CommandResult Undo(bool fireEvent = true)
        {
            return new CommandResult(true, CommandActions.None, Worksheet, null);
        }
    }
}
