/*
 * Opens a workbook from the application's base directory in the spreadsheet control when the
 * window is built, then protects the active sheet while leaving one range editable. Any failure is
 * reported in an error box.
 */
using GrapeCity.Spreadsheet.IO.OpenXml;
using System;
using System.IO;
using System.Windows;

namespace XLSX_Viewer_WPF
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            LoadEmbeddedExcelFile();
        }

        private void LoadEmbeddedExcelFile()
        {
            try
            {
                string embeddedFileName = "EventBudget.xlsx";
                string tempFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, embeddedFileName);

                spreadSheet1.OpenExcel(tempFilePath, ImportOptions.Default);

                var workbook = spreadSheet1.Workbook;
                var sheet = workbook.ActiveSheet;

                // Cells B4 to B10 are unlocked before protection is applied, so they stay editable
                // once the sheet is protected.
                sheet.Cells["B4:B10"].Locked = false;
                (sheet as GrapeCity.Spreadsheet.ISheet).Protect(null);
            }
            catch (Exception ex)
            {
                // A missing file or an import error ends up here.
                MessageBox.Show("Failed to load or protect Excel file:\n" + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

    }
}
