// Stands in for the spreadsheet engine, which can't be had: the command and view members of a
// workbook set that the parts call (the core of WorkbookSet is in WorkbookSet.cs).
using GrapeCity.Spreadsheet.Commands;
using GrapeCity.Spreadsheet.UI;

namespace GrapeCity.Spreadsheet
{
    public partial class WorkbookSet
    {
        private CommandManager _commandManager;
        private UIManager _uiManager;

        /// <summary>Runs the set's commands and keeps their undo list; made by CreateCommandManager the first time.</summary>
        public CommandManager CommandManager
        {
            get { return _commandManager ?? (_commandManager = CreateCommandManager()); }
        }

        /// <summary>The view told about changes in the set; null when there is none.</summary>
        public UIManager UIManager
        {
            get { return _uiManager; }
            set
            {
                _uiManager = value;
                if (value != null)
                {
                    value.WorkbookSet = this;
                }
            }
        }

        protected virtual CommandManager CreateCommandManager()
        {
            return new CommandManager(this);
        }
    }
}
