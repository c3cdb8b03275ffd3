using System.Collections.ObjectModel;

namespace GrapeCity.Wpf.SpreadSheet.CellType.Editors
{
    /// <summary>
    /// The character boxes of a character mask control, in display order.
    /// </summary>
    internal class CharBoxCollection : Collection<CellEditorBase>
    {
    }
}
