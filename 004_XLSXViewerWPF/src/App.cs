using System.Windows;

namespace XLSX_Viewer_WPF
{
    public partial class App : Application
    {
        public App()
        {
            // The cell types of the opened file are made from their keys.
            GrapeCity.Wpf.SpreadSheet.CellType.BuiltinCellTypeBase.RegisterCellTypes();
        }
    }
}
