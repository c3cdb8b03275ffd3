using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet;
using GrapeCity.Wpf.SpreadSheet.UI.Commands;

/// <summary>
/// Handles one of the designer's commands by raising the spread's own built-in command on the
/// spread. Commands that change the workbook mark the designer window dirty.
/// </summary>
internal class SpreadBuiltInCommandBinding : SpreadSheetCommandBinding
{
    private readonly SpreadCommand builtInCommand;
    private readonly object parameter;
    private readonly bool changesWorkbook;

    public SpreadBuiltInCommandBinding(RoutedCommand designerCommand, SpreadCommand builtInCommand, object parameter, bool changesWorkbook)
    {
        this.Command = designerCommand;
        this.builtInCommand = builtInCommand;
        this.parameter = parameter;
        this.changesWorkbook = changesWorkbook;
    }

    protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        base.OnCanExecute(sender, e);
        e.CanExecute = e.CanExecute && this.Spread != null && builtInCommand.CanExecute(parameter, this.Spread);
    }

    protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        builtInCommand.Execute(parameter, this.Spread);
        if (changesWorkbook)
        {
            SelectionUtilities.ExecuteOnWindow(this.Spread);
        }
    }
}
