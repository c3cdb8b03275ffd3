using System;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// The outcome of stopping a cell edit.
    /// </summary>
    internal enum StopEditingResult
    {
        Normal,
        Cancel,
    }
}
