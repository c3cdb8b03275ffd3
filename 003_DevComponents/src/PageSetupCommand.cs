/*
 * Binds the designer's ShowPrintDialog command to a page setup dialog for the active spreadsheet,
 * enabled only while SelectionUtilities reports one. Executing maps the parameter to a starting
 * tab and shows the dialog. OnDialogClosed then handles the user's answer, copying the worksheet's
 * margins into PageMarginItem and returning focus.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GrapeCity.Wpf.SpreadSheet.Design.Views;
using GrapeCity.Wpf.SpreadSheet.Dialogs;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO.OpenXml;
using GrapeCity.Wpf.SpreadSheet.CellType;

internal class PageSetupCommand : SpreadSheetCommandBinding
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PageSetupCommand" /> class.
    /// </summary>
    public PageSetupCommand()
    {
        this.Command = DesignerCommands.ShowPrintDialog;
    }

    /// <summary>
    /// Determines if this instance can execute.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs" /> instance.</param>
    protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        var spread = SelectionUtilities.GetActiveSpreadSheet();
        e.CanExecute = spread != null;
    }

    /// <summary>
    /// Executes the specified sender.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs" /> instance.</param>
    protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        base.OnExecuted(sender, e);
        // The parameter must be non-null. Any text other than the three listed names keeps the
        // default Page tab.
        string para = e.Parameter.ToString();
        var spread = SelectionUtilities.GetActiveSpreadSheet();
        if (spread != null)
        {
            PageSetupTab pageType = PageSetupTab.Page;
            switch (para)
            {
                case "PageTabItem":
                    pageType = PageSetupTab.Page;
                    break;
                case "HeaderFooterTabItem":
                    pageType = PageSetupTab.HeaderFooter;
                    break;
                case "SheetTabItem":
                    pageType = PageSetupTab.Sheet;
                    break;
            }
            var dia = BuiltInDialogs.PageSetup(spread, pageType, false);
            // Closed is hooked before Show, so the dialog's result is read when the window closes,
            // not here.
            if (dia != null)
            {
                ((Window)dia).Closed += this.OnDialogClosed;
                dia.Show(double.NaN, double.NaN);
            }
        }
    }

    /// <summary>
    /// Raises the <see cref="E:DialogClosed" /> event.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
    void OnDialogClosed(object sender, System.EventArgs e)
    {
        var parentWindow = Window.GetWindow(this.Spread);
        // The handler is removed at once, so it runs once per dialog, even when there is no parent
        // window and the rest is skipped.
        var dialog = (IDialog)sender;
        ((Window)sender).Closed -= this.OnDialogClosed;

        if (parentWindow != null)
        {
            // A bool Value is used as is; any other Value counts as accepted when non-null. So
            // false or null skips the margin update.
            if (dialog.Value is bool result ? result : dialog.Value != null)
            {
                SelectionUtilities.ExecuteOnWindow(this.Spread);
                // The worksheet's margins are in inches. They are converted to pixels at 96 per
                // inch before ApplyMargins, which takes the header and footer margins separately.
                var pageSetup = ((Worksheet)this.Spread.Workbook.ActiveSheet).PageSetup;
                var margins = new Thickness(
                     UnitConverter.InchesToPixels(pageSetup.LeftMargin, 96),
                    UnitConverter.InchesToPixels(pageSetup.TopMargin, 96),
                     UnitConverter.InchesToPixels(pageSetup.RightMargin, 96),
                    UnitConverter.InchesToPixels(pageSetup.BottomMargin, 96));
                PageMarginItem.ApplyMargins(margins, UnitConverter.InchesToPixels(pageSetup.HeaderMargin, 96), UnitConverter.InchesToPixels(pageSetup.FooterMargin, 96));
            }

            // Runs whether or not the dialog was accepted.
            parentWindow.Activate();
            this.Spread.Focus();
        }
    }
}
