namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// Keys that move the focus out of an editor.
    /// </summary>
    [System.Flags]
    public enum ExitKey
    {
        None = 0,
        Left = 0x01,
        Right = 0x02,
        CtrlLeft = 0x04,
        CtrlRight = 0x08,
        Tab = 0x10,
        ShiftTab = 0x20,
        NextControl = 0x40,
        PreviousControl = 0x80,
        CharInput = 0x100,
    }
}
