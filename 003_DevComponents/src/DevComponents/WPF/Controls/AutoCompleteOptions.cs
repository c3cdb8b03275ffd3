using System;
namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Auto-complete behaviour of a text box.
    /// </summary>
    [Flags]
    public enum AutoCompleteOptions
    {
        Off = 0,
        None = Off,
        On = 1,
        FreeText = 2,
        DontConvertCase = 4
    }
}
