// Stands in for the spreadsheet engine, which can't be had: only the members the parts use.
using System.Collections.Generic;
using GrapeCity.Spreadsheet;

namespace GrapeCity.Spreadsheet.Commands
{
    /// <summary>
    /// Runs commands for a workbook set and keeps the undo and redo lists. A command that
    /// succeeds goes on the undo list and empties the redo list.
    /// </summary>
    public partial class CommandManager
    {
        private readonly Stack<Command> _undo = new Stack<Command>();
        private readonly Stack<Command> _redo = new Stack<Command>();

        public CommandManager(WorkbookSet workbookSet)
        {
            WorkbookSet = workbookSet;
        }

        protected WorkbookSet WorkbookSet { get; }

        /// <summary>
        /// Runs the command. A command made without a sheet works on the active sheet of the
        /// workbook. With notifyUI the set's UI manager is told of the result, so the view can
        /// follow it.
        /// </summary>
        public virtual CommandResult Execute(Command command, IWorkbook workbook = null, bool notifyUI = true)
        {
            Workbook book = workbook as Workbook;
            if (command.Worksheet == null && book != null)
            {
                command.Worksheet = book.ActiveSheet;
            }
            command.Worksheet?.Workbook?.KeepFormulaSheets();
            CommandResult result = command.Execute(false);
            if (result.Success && command.UndoSupport != UndoSupport.None)
            {
                _undo.Push(command.Clone());
                _redo.Clear();
            }
            if (notifyUI)
            {
                Notify(ref result);
            }
            return result;
        }

        /// <summary>Undoes the last command; fails when there is none.</summary>
        public CommandResult Undo()
        {
            if (_undo.Count == 0)
            {
                return new CommandResult(false, CommandActions.None, null, null);
            }
            Command command = _undo.Pop();
            command.Worksheet?.Workbook?.KeepFormulaSheets();
            CommandResult result = command.Undo();
            if (result.Success)
            {
                _redo.Push(command);
            }
            Notify(ref result);
            return result;
        }

        /// <summary>Runs the last undone command again; fails when there is none.</summary>
        public CommandResult Redo()
        {
            if (_redo.Count == 0)
            {
                return new CommandResult(false, CommandActions.None, null, null);
            }
            Command command = _redo.Pop();
            command.Worksheet?.Workbook?.KeepFormulaSheets();
            CommandResult result = command.Execute(true);
            if (result.Success)
            {
                _undo.Push(command);
            }
            Notify(ref result);
            return result;
        }

        /// <summary>Forgets every command, so nothing can be undone or redone.</summary>
        public void Clear()
        {
            _undo.Clear();
            _redo.Clear();
        }

        private void Notify(ref CommandResult result)
        {
            UI.UIManager uiManager = WorkbookSet == null ? null : WorkbookSet.UIManager;
            if (uiManager != null)
            {
                uiManager.ExecutedCommand(ref result);
            }
        }
    }
}
