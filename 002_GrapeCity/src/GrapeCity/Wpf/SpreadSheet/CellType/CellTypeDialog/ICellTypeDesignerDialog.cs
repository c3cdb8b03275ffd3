using System.Windows;

namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    /// <summary>
    /// A dialog that hosts an <see cref="ICellTypeDesignerDialogControl"/>. Making it visible opens
    /// it.
    /// </summary>
    public interface ICellTypeDesignerDialog
    {
        Visibility Visibility { get; set; }

        ICellTypeDesignerDialogControl DialogControl { get; set; }
    }
}
