using System;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// The long-running user action the control is in, if any.
    /// </summary>
    internal enum ProcessingAction
    {
        None,
        Editing,
        DragCellRange,
        Fill,
        Copy,
        Cut,
        ModifyTable,
        SheetTabEditing,
        EditingTabStrip,
    }
}
