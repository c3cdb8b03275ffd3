using System.Windows.Input;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.Printing;

/// <summary>
/// Base of the bindings that change the active worksheet's view or page setup; they are available
/// whenever a worksheet is active. A change marks the designer window dirty.
/// </summary>
internal abstract class PageCommandBinding : SpreadSheetCommandBinding
{
    protected PageCommandBinding(RoutedCommand command)
    {
        this.Command = command;
    }

    protected Worksheet ActiveWorksheet
    {
        get { return this.Spread?.Workbook.ActiveSheet as Worksheet; }
    }

    protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = ActiveWorksheet != null;
    }

    protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        Worksheet worksheet = ActiveWorksheet;
        if (worksheet != null && Apply(worksheet, worksheet.PageSetup, e.Parameter))
        {
            // Gridlines and headings shown on the sheet follow the page options.
            this.Spread.InvalidateLayout();
            SelectionUtilities.ExecuteOnWindow(this.Spread);
        }
    }

    /// <summary>
    /// Applies the parameter; false when it was not understood and nothing changed.
    /// </summary>
    protected abstract bool Apply(Worksheet worksheet, IPageSetup pageSetup, object parameter);
}
