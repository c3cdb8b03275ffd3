using System.Windows;

namespace XLSX_Viewer_WPF
{
    public partial class App : Application
    {
    }
}
