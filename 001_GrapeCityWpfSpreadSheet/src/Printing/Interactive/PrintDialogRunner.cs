using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Printing.Interactive
{
    /// <summary>
    /// Asks the user for the printer and the pages before printing. The page range chosen in the
    /// dialog replaces the one of the settings.
    /// </summary>
    internal static class PrintDialogRunner
    {
        /// <summary>
        /// Shows the print dialog for a document of <paramref name="pageCount"/> pages. Returns
        /// the dialog when the user chose to print, null when cancelled.
        /// </summary>
        internal static PrintDialog Show(PrintSettings settings, int pageCount)
        {
            var dialog = new PrintDialog
            {
                UserPageRangeEnabled = true,
                MinPage = 1,
                MaxPage = (uint)System.Math.Max(1, pageCount),
            };
            if (settings.FromPage > 0 || settings.ToPage > 0)
            {
                dialog.PageRangeSelection = PageRangeSelection.UserPages;
                dialog.PageRange = new PageRange(System.Math.Max(1, settings.FromPage), settings.ToPage > 0 ? settings.ToPage : pageCount);
            }
            if (dialog.ShowDialog() != true)
            {
                return null;
            }
            if (dialog.PageRangeSelection == PageRangeSelection.UserPages)
            {
                settings.FromPage = dialog.PageRange.PageFrom;
                settings.ToPage = dialog.PageRange.PageTo;
            }
            else
            {
                settings.FromPage = -1;
                settings.ToPage = -1;
            }
            return dialog;
        }
    }
}
