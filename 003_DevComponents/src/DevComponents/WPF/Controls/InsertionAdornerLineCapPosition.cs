using System;
namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Which ends of the insertion line get a cap.
    /// </summary>
    [Flags]
    public enum InsertionAdornerLineCapPosition
    {
        None = 0,
        Start = 1,
        End = 2,
        Both = Start | End
    }
}
