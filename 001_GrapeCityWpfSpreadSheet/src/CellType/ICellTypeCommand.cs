using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.CellType
{
    /// <summary>
    /// A command a cell type runs for a key it reserves (such as space toggling a check box). It is
    /// executed with a <see cref="CellTypeCommandParameter"/>.
    /// </summary>
    public interface ICellTypeCommand : ICommand
    {
    }
}
