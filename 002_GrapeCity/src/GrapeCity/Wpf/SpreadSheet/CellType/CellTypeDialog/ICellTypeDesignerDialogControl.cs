using System.Windows.Input;

namespace GrapeCity.Wpf.SpreadSheet.CellType.CellTypeDialog
{
    /// <summary>
    /// The content of a cell type designer dialog. When OK is pressed and
    /// <see cref="ICellTypeValidateSupportControl.ValidateValue"/> passes, the dialog runs
    /// <see cref="Command"/> (when it is a routed command) with <see cref="ICellTypeValidateSupportControl.Value"/>
    /// as parameter.
    /// </summary>
    public interface ICellTypeDesignerDialogControl : ICellTypeValidateSupportControl
    {
        ICommand Command { get; set; }
    }
}
