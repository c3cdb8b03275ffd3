using System;

namespace GrapeCity.Wpf.SpreadSheet
{
    /// <summary>
    /// Which header edges fit their size to the content on a double click.
    /// </summary>
    public enum AutoFitMode
    {
        None,
        Column,
        Row,
        All,
    }
}
