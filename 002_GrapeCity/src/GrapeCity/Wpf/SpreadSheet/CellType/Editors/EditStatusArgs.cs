using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Sent when the editor switches between inserting and overwriting.
    /// </summary>
    public class EditStatusArgs : EventArgs
    {
    }
}
