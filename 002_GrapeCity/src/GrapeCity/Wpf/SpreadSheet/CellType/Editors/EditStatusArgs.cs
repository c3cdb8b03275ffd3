using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Says whether the editor now inserts or overwrites.
    /// </summary>
    public class EditStatusArgs : EventArgs
    {
        private readonly bool _isInsertMode;

        public EditStatusArgs(bool isInsertMode)
        {
            _isInsertMode = isInsertMode;
        }

        public bool IsInsertMode
        {
            get { return _isInsertMode; }
        }
    }
}
