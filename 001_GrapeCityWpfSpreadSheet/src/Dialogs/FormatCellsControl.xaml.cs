using System.Windows.Controls;

namespace GrapeCity.Wpf.SpreadSheet.Dialogs
{
    /// <summary>
    /// FormatCellsControl.xaml 的交互逻辑
    /// </summary>
    internal partial class FormatCellsControl : UserControl, IDialogControl
    {
    }
}
