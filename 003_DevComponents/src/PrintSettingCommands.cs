using GrapeCity.Wpf.SpreadSheet.Design.Common;
using GrapeCity.Wpf.SpreadSheet.Design.Views;
using PaperSize = GrapeCity.Spreadsheet.Printing.PaperSize;
using GrapeCity.Spreadsheet;
using GrapeCity.Spreadsheet.IO.OpenXml;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using GrapeCity.Wpf.SpreadSheet.CellType;

/// <summary>
/// Represents the command which can set the margins.
/// </summary>
internal class ApplyPageMarginsCommand : SpreadSheetCommandBinding
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ApplyPageMarginsCommand" /> class.
    /// </summary>
    public ApplyPageMarginsCommand()
    {
        this.Command = DesignerCommands.SetHeaderFooterStyleCommand;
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

        var margins = e.Parameter as PageMarginItem;
        // The active sheet is cast to Worksheet directly, so a non-worksheet active sheet throws
        // here before the null check runs.
        var worksheet = (Worksheet)this.Spread.Workbook.ActiveSheet;
        if (worksheet != null && margins != null)
        {
            // Margins are rounded to two decimals of an inch; 72 pixels gives 0.75, and 70 pixels
            // gives 0.729..., stored as 0.73.
            worksheet.PageSetup.LeftMargin = System.Math.Round(UnitConverter.PixelsToInches(margins.Margins.Left), 2);
            worksheet.PageSetup.RightMargin = System.Math.Round(UnitConverter.PixelsToInches(margins.Margins.Right), 2);
            worksheet.PageSetup.TopMargin = System.Math.Round(UnitConverter.PixelsToInches(margins.Margins.Top), 2);
            worksheet.PageSetup.BottomMargin = System.Math.Round(UnitConverter.PixelsToInches(margins.Margins.Bottom), 2);
            worksheet.PageSetup.HeaderMargin = System.Math.Round(UnitConverter.PixelsToInches(margins.HeaderMargin), 2);
            worksheet.PageSetup.FooterMargin = System.Math.Round(UnitConverter.PixelsToInches(margins.FooterMargin), 2);

            // Refreshes the spread before the gallery is updated from the new margins.
            SelectionUtilities.ExecuteOnWindow(this.Spread);

            // The pixel values from the chosen item are reused as they are, not the rounded
            // inches, so the gallery can differ from the sheet by under 0.005 inch.
            Thickness newMargins = new Thickness(margins.Margins.Left, margins.Margins.Top, margins.Margins.Right, margins.Margins.Bottom);
            PageMarginItem.ApplyMargins(newMargins, margins.HeaderMargin, margins.FooterMargin);
        }
    }
}

/// <summary>
/// Represents the command which can set Page orientation.
/// </summary>
internal class PageOrientationCommand : SpreadSheetCommandBinding
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PageOrientationCommand" /> class.
    /// </summary>
    public PageOrientationCommand()
    {
        this.Command = DesignerCommands.SetPageOrientationCommand;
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

        var para = e.Parameter as PrintOrientationOption;
        // Matching is by display text against a freshly built option list, with the first entry
        // taken as portrait and the second as landscape.
        var itemPageOrientation = PrintOrientationOption.CreateOrientationOptions();

        // If the option list does not hold exactly two entries, the orientation is left unchanged.
        if (para != null && itemPageOrientation.Count == 2)
        {
            var pageSetup = ((Worksheet)this.Spread.Workbook.ActiveSheet).PageSetup;
            // string.Compare here is culture-sensitive and case-sensitive, so the parameter's
            // Content must match the option text exactly.
            if (string.Compare(itemPageOrientation[0].Content, para.Content) == 0)
            {                    
                pageSetup.Orientation = GrapeCity.Spreadsheet.Printing.PageOrientation.Portrait;
                SelectionUtilities.ExecuteOnWindow(this.Spread);
                // Returning stops the landscape check from also running after a portrait match.
                return;
            }
            
            if (string.Compare(itemPageOrientation[1].Content, para.Content) == 0)
            {
                pageSetup.Orientation = GrapeCity.Spreadsheet.Printing.PageOrientation.Landscape;
                SelectionUtilities.ExecuteOnWindow(this.Spread);
            }
        }
    }
}

/// <summary>
/// Represents the command which can set paper size. 
/// </summary>
internal class PaperSizeCommand : SpreadSheetCommandBinding
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PaperSizeCommand" /> class.
    /// </summary>
    public PaperSizeCommand()
    {
        this.Command = DesignerCommands.SetPaperSize;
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
        var para = e.Parameter as PaperSizeOption;

        if (para != null)
        {
            var pageSetup = ((Worksheet)this.Spread.Workbook.ActiveSheet).PageSetup;
            // The size is copied from the option as it is; a parameter of another type is ignored.
            pageSetup.PaperSize = para.PaperSize;
            SelectionUtilities.ExecuteOnWindow(this.Spread);
        }
    }
}

/// <summary>
/// This binding only enables the Print command while a spread is active; executing it does nothing.
/// </summary>
internal class EmptyCommand : SpreadSheetCommandBinding
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EmptyCommand" /> class.
    /// </summary>
    public EmptyCommand()
    {
        this.Command = DesignerCommands.Print;
    }

    protected override void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        var spread = SelectionUtilities.GetActiveSpreadSheet();
        e.CanExecute = spread != null;
    }

    protected override void OnExecuted(object sender, ExecutedRoutedEventArgs e)
    {
    }
}
