using System;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Tells an owner's parts that a value changed, such as the calendar's display date.
    /// </summary>
    internal class ChangeArgs : EventArgs
    {
    }
}
